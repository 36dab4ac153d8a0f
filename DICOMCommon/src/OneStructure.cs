/*
 * Holds a path and an XmlDocument side by side, exactly as passed to the constructor; both fields
 * stay public and writable.
 */
namespace DICOMCommon
{
    public class OneStructure
    {
        public string PathToFile;
        public System.Xml.XmlDocument LoadedStructure;
        public OneStructure(string pPathToFile, System.Xml.XmlDocument pLoadedStructure)
        {
            PathToFile = pPathToFile;
            LoadedStructure = pLoadedStructure;
        }
    }
}
