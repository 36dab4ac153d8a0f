namespace DrawingToolsLibrary
{
    /// <summary>
    /// The part of a line measurement that is being moved.
    /// </summary>
    public enum SelectedLinePart
    {
        Start,
        Middle,
        End
    }

    /// <summary>
    /// The part of an angle measurement that is being moved.
    /// </summary>
    public enum SelectedAnglePart
    {
        StartPoint,
        PeakPoint,
        EndPoint,
        AllShapes
    }
}
