/*
 * Callback type that receives one ImageActions value to carry out.
 */
namespace DICOMViewLibrary
{
    public delegate void ExecuteImageAction(ImageActions pAction);
}
