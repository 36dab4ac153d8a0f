/*
 * Media backed by a file on disk. It keeps the file's path and extension and sets the default
 * comment equal to the given one, so an unchanged comment is not written. Output file names come
 * from the source file name, the SOPInstanceUID or an instance number.
 */
using System.IO;
using minoVel;
namespace DICOMCommon
{
    public class FileMedia : BaseMedia
    {
        protected string _Path = "";
        protected string _Extension = "";
        public string Extension { get { return _Extension; } set { _Extension = value; } }
        public string Path { get { return _Path; } set { _Path = value; } }

        public FileMedia(string filePath, string ext, string comment, bool useUnicode)
        {
            _Path = filePath;
            _Extension = ext;
            _Comment = comment;
            _DefaultComment = comment;
            _UseUnicode = useUnicode;
        }

        public override DCXOBJ CreateOutputDICOM()
        {
            return new DCXOBJ(); 
        }

        /// <summary>
        /// With OutputPath "out", instance 7 in DICOMDIR mode gives out, a separator and IMG00007,
        /// with no extension. Local archive mode gives &lt;SOPInstanceUID&gt;.dcm. Otherwise
        /// scan.jpg becomes scan.jpg.dcm, keeping the source extension.
        /// </summary>
        public override string BuildFileName(int instanceNum, bool createDICOMDIR, bool useLocalArchive)
        {
            FileInfo fileinfo = new FileInfo(_Path);
            string fileName = this.OutputPath + System.IO.Path.DirectorySeparatorChar;

            if (createDICOMDIR)
                fileName = fileName + "IMG" + instanceNum.ToString("00000");
            else
                if (useLocalArchive)
                    fileName = fileName + this.SOPInstanceUID + ".dcm";
                else
                    fileName = fileName + fileinfo.Name + ".dcm";
            
            return fileName;
        }
    }
}
