/*
 * Two step directions; Forward and Backward are aliases equal to Next and Previous.
 */
namespace DICOMViewLibrary
{
    public enum CineAction
    {
        Next,
        Previous,
        Forward = Next,
        Backward = Previous
    }
}
