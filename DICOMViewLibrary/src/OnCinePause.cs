/*
 * Callback type that passes a cine pause state as one flag.
 */
namespace DICOMViewLibrary
{
    public delegate void OnCinePause(bool Paused);
}
