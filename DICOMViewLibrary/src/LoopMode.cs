/*
 * Two looping modes; Repeat is an alias sharing StartOver's value.
 */
namespace DICOMViewLibrary
{
    public enum LoopMode
    {
        StartOver,
        ReverseOrder,
        Repeat = StartOver
    }
}
