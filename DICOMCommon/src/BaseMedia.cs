/*
 * Base for one source item (image, PDF, video or text report) that becomes a DICOM file. A
 * subclass creates the output object, ToDICOM fills it and records its UIDs, and BuildFileName
 * then names the file, which can depend on the SOPInstanceUID that ToDICOM captured.
 */
using System;
using minoVel;
using System.Runtime.InteropServices;

namespace DICOMCommon
{
    public class BaseMedia : IDicomizable
    {
        protected MediaTypes _Type;
        protected bool _Converted = false;
        protected string _Comment;
        protected string _DefaultComment;
        
        protected bool _UseUnicode = false;

        private string _FileOutputPath;
        public string OutputPath { get{ return _FileOutputPath; } set { _FileOutputPath = value;  } }

        public MediaTypes Type { get { return _Type; } set { _Type = value; } }
        public bool Converted { get { return _Converted; } set { _Converted = value; } }

        public string Comment { get { return _Comment; } set { _Comment = value; } }
        public string DefaultComment { get { return _DefaultComment; } set { _DefaultComment = value; } }

        public string SOPClassUID { get; set; }
        public string SOPInstanceUID { get; set; }
        public string SeriesInstanceUID { get; set; }

        public BaseMedia()
        {      
            
        }       

        /// <summary>
        /// The three UIDs are read back from output, not created here, so they hold whatever
        /// earlier steps put there. The comment is inserted only when it is non-null and, once
        /// trimmed, differs from DefaultComment; for example, "Attached PDF " is skipped when the
        /// default is "Attached PDF".
        /// </summary>
        public virtual void ToDICOM(DCXOBJ output)
        {
            this.SeriesInstanceUID  = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SeriesInstanceUID, false);
            this.SOPInstanceUID = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SOPInstanceUID, false);
            this.SOPClassUID = DCXFunctions.GetElementValueAsString(output, (int)DICOM_TAGS_ENUM.SOPClassUID, false);

            if ((_Comment != null) && (_Comment.Trim() != this.DefaultComment))
                DCXFunctions.InsertElement(output, DICOM_TAGS_ENUM.ImageComments, this._UseUnicode, this._Comment);
        }

        public virtual DCXOBJ CreateOutputDICOM()
        {
           return null; 
        }

        public virtual string BuildFileName(int instanceNum, bool createDICOMDIR, bool useLocalArchive)
        {
            return "";
        }
    }
}
