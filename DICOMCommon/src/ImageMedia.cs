/*
 * Image file media that opens the file once when constructed to record its size as strings. Its
 * ToDICOM inserts the picture before the common UID and comment handling, and its conversion
 * format is set from outside before writing.
 */
using System;
using System.Drawing;
using System.IO;
using minoVel;
namespace DICOMCommon
{
    public class ImageMedia : FileMedia
    {
        private string _Columns;
        private string _Rows;
        private ConversionFormat _ConversionFormat;

        public string Columns { get { return _Columns; } set { _Columns = value; } }
        public string Rows { get { return _Rows; } set { _Rows = value; } }

        public ConversionFormat MyConversionFormat { get { return _ConversionFormat; } set { _ConversionFormat = value; } }

        public ImageMedia(string filePath, string ext, string comment, bool useUnicode)
            : base(filePath, ext, comment, useUnicode)
        {

            _Type = MediaTypes.Image; 

            try
            {
                // Image.FromStream with both flags false skips embedded colour management and
                // image data validation. Any failure, such as a missing or unreadable file, lands
                // in the catch and leaves Columns and Rows as "0".
                using (FileStream fileStr = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (Image img = Image.FromStream(fileStr, false, false))
                    {
                        // A positive PhysicalDimension width is used, otherwise the pixel Width;
                        // Rows makes the same choice from the height.
                        if (img.PhysicalDimension.Width > 0)
                            _Columns = img.PhysicalDimension.Width.ToString();
                        else
                            _Columns = img.Width.ToString();

                        if (img.PhysicalDimension.Height > 0)
                            _Rows = img.PhysicalDimension.Height.ToString();
                        else
                            _Rows = img.Height.ToString();
                    }
                }
            }
            catch (Exception)
            {
                _Columns = "0";
                _Rows = "0";
            }
        }

        public override void ToDICOM(DCXOBJ output)
        {          
            DICOMFileWriter.InsertOneImage(output, _Path);
            base.ToDICOM(output);
        }
    }
}
