using System.Collections.Generic;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// A figure made of one or more shapes.
    /// </summary>
    public interface IFigureBase
    {
        List<IShape> Shapes { get; }
        void Delete(IContainer fromContainer);
        void SetVisibility(bool Visible);
    }
}
