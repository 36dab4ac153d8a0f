using System;
using minoVel;
using System.Runtime.InteropServices;

namespace DICOMCommon
{
    public class BaseMedia : IDicomizable
    {
        internal const int SeriesInstanceUIDTag = 0x0020000E;
        internal const int SOPInstanceUIDTag = 0x00080018;
        internal const int SOPClassUIDTag = 0x00080016;
        private const int ImageCommentsTag = 0x00204000;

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

        public virtual void ToDICOM(DCXOBJ output)
        {
            this.SeriesInstanceUID  = DCXFunctions.GetElementValueAsString(output, SeriesInstanceUIDTag, false);
            this.SOPInstanceUID = DCXFunctions.GetElementValueAsString(output, SOPInstanceUIDTag, false);
            this.SOPClassUID = DCXFunctions.GetElementValueAsString(output, SOPClassUIDTag, false);

            if ((_Comment != null) && (_Comment.Trim() != this.DefaultComment))
                DCXFunctions.InsertElement(output, (DICOM_TAGS_ENUM)ImageCommentsTag, this._UseUnicode, this._Comment);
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
