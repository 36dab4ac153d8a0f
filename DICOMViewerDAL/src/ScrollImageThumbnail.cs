namespace DICOMViewerDAL
{
    /// <summary>
    /// Moves the thumbnail selection one image forward (Next true) or back (Next false).
    /// </summary>
    public delegate void ScrollImageThumbnail(bool Next);
}
