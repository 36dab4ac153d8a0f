/*
 * Report built from text rather than from a file. MyFormat, set before writing, chooses between a
 * basic text SR object built up front and an empty object that ToDICOM fills with a PDF report. No
 * comment is ever set, so the base adds no image comment.
 */
using System.IO;
using minoVel;


namespace DICOMCommon
{
    public class TextReportMedia : BaseMedia
    {
        private ReportFormat _MyFormat;
        private string _ReportText;
        private string _ReportTitle;

        public ReportFormat MyFormat { get { return _MyFormat; } set { _MyFormat = value; } }
        public string ReportText { get { return _ReportText; } set { _ReportText = value; } }
        public string ReportTitle { get { return _ReportTitle; } set { _ReportTitle = value; } }
       
        public TextReportMedia(string reportText, bool useUnicode)
        {
            _UseUnicode = useUnicode;
            _Type = MediaTypes.TextReport;
            _ReportText = reportText;
        }

        public override void ToDICOM(DCXOBJ output)
        {
            if (this._MyFormat == ReportFormat.PDF)
            {
                // OutputPath is still the series folder here; it becomes the file name only after
                // saving.
                DICOMFileWriter.CreatePDFReport(output, _ReportTitle, _ReportText, this.OutputPath);
            }
            base.ToDICOM(output);
        }        
       
        public override DCXOBJ CreateOutputDICOM()
        {
            if (this._MyFormat == ReportFormat.PDF)
            {
                return new DCXOBJ();
            }
            else
                return DICOMFileWriter.CreateSRReport(_ReportText, _ReportTitle);
        }

        /// <summary>
        /// Outside DICOMDIR and local archive modes the names are fixed: every PDF report in a
        /// folder is REPORT.dcm and every SR is BasicTextSR.dcm. A second report in the same folder
        /// therefore hits the overwrite check.
        /// </summary>
        public override string BuildFileName(int instanceNum, bool createDICOMDIR, bool useLocalArchive)
        {
            string fileName = this.OutputPath + Path.DirectorySeparatorChar;

            if (createDICOMDIR)
                fileName = fileName + "REPORT";
            else
                if (useLocalArchive)
                    fileName = fileName + this.SOPInstanceUID + ".dcm";
                else
                    fileName = fileName + (this._MyFormat == ReportFormat.PDF ? "REPORT.dcm" : "BasicTextSR.dcm");
            
            return  fileName;
        }
    }
}
