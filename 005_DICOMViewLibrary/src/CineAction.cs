namespace DICOMViewLibrary
{
    public enum CineAction
    {
        Next,
        Previous
    }
}
