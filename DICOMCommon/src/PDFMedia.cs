/*
 * File media for a PDF with the default comment "Attached PDF". ToDICOM inserts the PDF, then runs
 * the common UID and comment handling.
 */
using minoVel;

namespace DICOMCommon
{
    public class PDFMedia : FileMedia
    {
        public PDFMedia(string filePath, string ext, bool useUnicode)
            : base(filePath, ext,"Attached PDF", useUnicode)
        {
            _Type = MediaTypes.PDF;
        }
        public override void ToDICOM(DCXOBJ output)
        {
            DICOMFileWriter.InsertPDF(output, _Path);
            base.ToDICOM(output);
        }
    }
}
