/*
 * Picks a media wrapper for a file from its extension, taken upper-cased and without the dot.
 * DCXFunctions decides image and video types, any extension containing PDF becomes a PDF document,
 * and everything else yields null.
 */
using System;
using System.Linq;
using System.IO;

namespace DICOMCommon
{
    public static class MediaFactory
    {
        public static BaseMedia CreateFromFile(string filename, bool UseUnicode)
        {
            // Example: report.Pdf gives PDF, so case in the file name does not matter.
            string ext = new System.IO.FileInfo(filename).Extension.Replace(".", "").ToUpper();

            if (DCXFunctions.IsFileImage(ext)) //image
            {
                return new ImageMedia(filename, ext, "Attached Image", UseUnicode);
            }
            else if (DCXFunctions.IsFileVideo(ext)) //video
            {
                return new VideoMedia(filename, ext, UseUnicode);
            }
            else if (ext.Contains("PDF"))//pdf
            {
                return new PDFMedia(filename, ext, UseUnicode);
            }
            else
            {
                return null;
            }
        }
    }
}
