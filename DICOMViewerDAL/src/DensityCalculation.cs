/*
 * Base for calculations that read raw pixel values from an image's file. LoadCurrentDICOMObject
 * opens Source.FilePath, notes whether the pixel data is OB (bytes) or OW (16-bit words), and
 * copies Rows × Columns values into the matching array. GetPixelData then reads one value from
 * that array by image coordinate, so loading must come first. The base class reports IsAvailable
 * as false and every Calculate returns 0, so loading proceeds only in a derived class that
 * overrides IsAvailable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using minoVel;

namespace DICOMViewerDAL
{
    public class DensityCalculation:ICalculation
    {
        public ImageFile Source { get; set; }
        public CalculationType MyType { get; set ; }
        public virtual bool IsAvailable { get { return false; } }

        public virtual double Calculate(PointF imagePoint) { return 0; }
        public virtual double Calculate(PointF pnt1, PointF pnt2) { return 0; }
        public virtual double Calculate(PointF pnt1, PointF pnt2, PointF pnt3) { return 0; }

        protected Random _random = new Random();
        protected string PixelDataType = "";
        protected Int16[] pixelsOW = null;
        protected byte[] pixelsOB = null;
        protected int bitsStored = 0;
        protected int highBit = 0;
        protected int pixelRepresentation = 0;

        public bool LoadCurrentDICOMObject()
        {
            if(!IsAvailable) return false;

            bool result = true;            

            DCXOBJ obj = new DCXOBJ();
            obj.openFile(Source.FilePath);
            DCXELM e = obj.GetElement((int)(DICOM_TAGS_ENUM.PixelData));

            if(e.ValueRepresentation==VR_CODE.VR_CODE_OB) PixelDataType="OB";
            if(e.ValueRepresentation==VR_CODE.VR_CODE_OW) PixelDataType="OW";
            // The element length in bytes is kept so the copy can later be checked against it and
            // stay inside the pixel buffer.
            long pixelDataLength = e.Length;

            int bitsAllocated = 0;

            e = obj.GetElement((int)(DICOM_TAGS_ENUM.BitsAllocated));
            if(e!=null && e.Value!=null)
            {
                bitsAllocated = Convert.ToInt32(e.Value);
            }

            bitsStored = 0;
            e = obj.GetElement((int)(DICOM_TAGS_ENUM.BitsStored));
            if (e != null && e.Value != null)
            {
                bitsStored = Convert.ToInt32(e.Value);
            }
            highBit = 0;
            e = obj.GetElement((int)(DICOM_TAGS_ENUM.HighBit));
            if (e != null && e.Value != null) 
            {
                highBit = Convert.ToInt32(e.Value); 
            }
            pixelRepresentation = 0;
            e = obj.GetElement((int)(DICOM_TAGS_ENUM.PixelRepresentation));
            if (e != null && e.Value != null)
            {
                pixelRepresentation = Convert.ToInt32(e.Value);
            }

            try
            {
                UInt32 pixelDataRef = obj.GetPixelDataRef();
                // The product is taken as long so large sizes don't overflow int; for example, 512
                // rows by 512 columns gives 262,144 pixels.
                long pixelCount = (long)Source.Rows * Source.Columns;

                // Counts above int.MaxValue are refused because the arrays below are copied with
                // an int length.
                if (pixelCount < 0 || pixelCount > int.MaxValue)
                {
                    result = false;
                }
                else if (PixelDataType == "OW")
                {
                    // Each OW value takes two bytes, so 262,144 pixels need at least 524,288 bytes
                    // of pixel data or the load returns false.
                    if (pixelCount * sizeof(Int16) > pixelDataLength)
                    {
                        result = false;
                    }
                    else
                    {
                        pixelsOW = new Int16[pixelCount];
                        System.Runtime.InteropServices.Marshal.Copy(new IntPtr(pixelDataRef), pixelsOW, 0, pixelsOW.Length);
                    }
                }
                else if (PixelDataType == "OB")
                {
                    // OB stores one byte per pixel, so the pixel count is compared with the byte
                    // length directly.
                    if (pixelCount > pixelDataLength)
                    {
                        result = false;
                    }
                    else
                    {
                        pixelsOB = new byte[pixelCount];
                        System.Runtime.InteropServices.Marshal.Copy(new IntPtr(pixelDataRef), pixelsOB, 0, pixelsOB.Length);
                    }
                }
            }
            catch (Exception) { result = false; }

            // The pixel values have already been copied into managed arrays, so the COM object can
            // be released here.
            if (obj != null && Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);

            return result;
        }

        protected double GetPixelData(PointF imagePoint)
        {
            // A point outside the image has no pixel value.
            if (imagePoint.X < 0 || imagePoint.Y < 0 || imagePoint.X >= Source.Columns || imagePoint.Y >= Source.Rows)
                return double.NaN;
            // The index is row-major, and both coordinates are truncated toward zero: with 512
            // columns, the point (10.7, 3.2) maps to 10 + 512 × 3 = 1546.
            int index = (int)imagePoint.X + Source.Columns * (int)imagePoint.Y;
            if (PixelDataType == "OW")
            {
                return StoredValue((UInt16)pixelsOW[index]);
            }
            else if (PixelDataType == "OB")
            {
                return StoredValue(pixelsOB[index]);
            }
            else return 0;
        }

        /// <summary>
        /// The value held in bits HighBit - BitsStored + 1 to HighBit of the pixel, signed (two's
        /// complement) when PixelRepresentation is 1 (PS3.5 8.1.1). A pixel without a usable bit
        /// layout is returned as it is.
        /// </summary>
        private double StoredValue(int pixel)
        {
            if (bitsStored <= 0 || highBit < bitsStored - 1 || highBit > 15)
                return pixel;
            int value = pixel << (31 - highBit);
            return pixelRepresentation == 1 ? value >> (32 - bitsStored) : (int)((uint)value >> (32 - bitsStored));
        }
    }
}
