namespace DrawingToolsLibrary
{
    /// <summary>
    /// A container of shapes.
    /// </summary>
    public interface IContainer
    {
        void AddChild(IShape child);
        void RemoveChild(IShape child);
        void ClearAll();
    }
}
