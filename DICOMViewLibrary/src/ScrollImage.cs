/*
 * Callback that steps through images; Next is true for forward steps.
 */
namespace DICOMViewLibrary
{
    public delegate void ScrollImage(bool Next);
}
