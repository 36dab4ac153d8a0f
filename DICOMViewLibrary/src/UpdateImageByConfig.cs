/*
 * Parameterless callback type with no return value; its effect depends on the attached handler.
 */
namespace DICOMViewLibrary
{
    public delegate void UpdateImageByConfig();
}
