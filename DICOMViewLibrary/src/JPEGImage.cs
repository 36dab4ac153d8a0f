/*
 * Implements IBaseImage for files whose frames are stored encapsulated and decoded as image
 * streams: LoadFile opens the file with a DCXOBJ and decodes frame 0 to fix Width and Height, and
 * GetFrameBitmap decodes other frames on demand, reusing the cached bitmap when the same frame is
 * asked again. Each decoded frame has the presentation modules drawn onto it. Window, LUT and
 * property members do nothing or return empty values. LoadFile must come before frame requests,
 * since extraction returns null while no object is open, and CleanMemory releases both the DCXOBJ
 * and the cached bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Timers;
using System.Drawing;
using System.Runtime.InteropServices;
using DICOMViewerDAL;

namespace DICOMViewLibrary
{
    public class JPEGImage : IBaseImage
    {
        #region IBaseImage Members
        
        private minoVel.DCXOBJ _InitImg = null;

        private List<DICOMPresentationModule> _DICOMPresentationModules = null;

        /// <summary>
        /// Starts at -1 so no frame counts as cached; LoadFile sets it to 0 by decoding the first
        /// frame.
        /// </summary>
        private int _LastExtractedFrameNum = -1;

        private int _ImgWidth = 0;

        private int _ImgHeight = 0;

        /// <summary>
        /// The one cached frame; each new extraction disposes it before replacing it, so a bitmap
        /// returned earlier becomes unusable once a different frame is requested.
        /// </summary>
        private Bitmap bitmap = null;

        private String _SOPInstanceUID;

        public List<DICOMPresentationModule> DICOMPresentationModules
        {
            get { return _DICOMPresentationModules; }
        }

        public int Width
        {
            get
            {
                return _ImgWidth;
            }
            // Writes are ignored; the size always comes from the frame decoded in LoadFile.
            set
            {
                
            }
        }

        public int Height
        {
            get
            {
                return _ImgHeight;
            }
            set
            {

            }
        }

        public bool IsLUT
        {
            get
            {
                // No LUT support, so this always reads false and writes are ignored.
                return false;
            }
            set
            {

            }
        }

        public void LoadFile(string imgPath, String SOPInstanceUID, List<DICOMPresentationModule> resModule)
        {
            _InitImg = new minoVel.DCXOBJ();

            _InitImg.openFile(imgPath);

            _DICOMPresentationModules = resModule;
            _SOPInstanceUID = SOPInstanceUID;
            // Decoding frame 0 here caches it and records it as the last frame, so Width and
            // Height reflect the first frame.
            bitmap = ExtractFrameImage(0);

            _ImgWidth = bitmap.Width;
            _ImgHeight = bitmap.Height;
        }

        public void InitImage()
        {
            // Only drops the reference, making IsImageLoaded false; CleanMemory is what also
            // releases the object and the bitmap.
            _InitImg = null;
        }

        public bool IsImageLoaded()
        {
            return (_InitImg != null);
        }

        public bool IsGSPSSelected()
        {
            // GSPS counts as selected when at least one presentation module was supplied;
            // GetGSPSFilePath returns the first module's path, or an empty string when there is
            // none.
            return (_DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0);
        }

        public string GetGSPSFilePath()
        {
            return _DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0 ? _DICOMPresentationModules[0].FilePath : "";
        }

        /// <summary>
        /// After LoadFile, GetFrameBitmap(0) returns the cached bitmap, while GetFrameBitmap(2)
        /// decodes frame 2 and disposes the frame-0 bitmap.
        /// </summary>
        public Bitmap GetFrameBitmap(int FrameNum)
        {
            if (_LastExtractedFrameNum != FrameNum)
            {
                return ExtractFrameImage(FrameNum);
            }
            else
            {
                return bitmap;
            }
        }

        private unsafe Bitmap ExtractFrameImage(int FrameNum)
        {
            if (_InitImg == null)
            {
                return null;
            }

            // The byte length is fetched first so the buffer can be sized; the buffer is then
            // pinned so the object can write into it by address.
            int length = _InitImg.GetEncapsulatedFrameLength(FrameNum);

            // define the array to have the encapsulated frame data
            byte[] frame = new byte[length];

            // store temporarily the frame data
            fixed (byte* framePtr = frame)
            {
                // get the frame data from the external library indicating the address where the data 
                // should be stored
                _InitImg.GetEncapsulatedFrameData(FrameNum, (UInt64)framePtr, length);
            }

            // add the jpeg stream data to the memory stream
            MemoryStream istrImage = new MemoryStream(frame);

            // add the stream to the bitmap, does not use color correction
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
            // The stream is left open because a GDI+ Bitmap built from a stream needs that stream
            // for its whole lifetime.
            bitmap = new Bitmap(istrImage, false);

            _LastExtractedFrameNum = FrameNum;

            if(_DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0)
            {
                // Modules are drawn from last to first, so module 0 ends up on top; frame numbers
                // are passed 1-based.
                for(int i = _DICOMPresentationModules.Count - 1; i >= 0; i--)
                {
                    _DICOMPresentationModules[i].DrawOnBitmap(bitmap, _SOPInstanceUID, FrameNum + 1);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Scales the stored frame to fit inside toDraw while keeping its aspect ratio, and centres
        /// it on a black fill. For a 400x200 frame drawn into 300x300, the scales are 0.75 and 1.5,
        /// the smaller gives 300x150, and the frame is drawn at (0,75). Its own bitmap and stream
        /// are disposed, while toDraw stays with the caller.
        /// </summary>
        public static void DrawImageFromMemory(ImageFile imgInfo, ref Bitmap toDraw)
        {
            MemoryStream istrImage = new MemoryStream(imgInfo.FrameImage);
            Bitmap bitmap = new Bitmap(istrImage, false);

            // compute the new image sizes
            float fWscale = 1;
            float fHscale = 1;
            fWscale = (float)toDraw.Width / (float)bitmap.Width;
            fHscale = (float)toDraw.Height / (float)bitmap.Height;
            float scale = Math.Min(fWscale, fHscale);

            int w = (int)(bitmap.Width * scale);
            int h = (int)(bitmap.Height * scale);

            using (Graphics g = Graphics.FromImage(toDraw))
            {
                g.FillRectangle(Brushes.Black, new Rectangle(0, 0, toDraw.Width, toDraw.Height));
                g.DrawImage(bitmap, new Rectangle((toDraw.Width - w) / 2, (toDraw.Height - h) / 2, w, h),
                        0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
            }
            bitmap.Dispose();
            istrImage.Dispose();
        }


        /// <summary>
        /// Windowing is not supported: SetWindow ignores its input and GetWindow reports zero for
        /// both values.
        /// </summary>
        public void SetWindow(double WC, double WW)
        {

        }

        public void GetWindow(out double wc, out double ww)
        {
            ww = 0;
            wc = 0;
        }

        public void CleanMemory()
        {
            if (_InitImg != null)
            {
                // The release call runs only when the object is a COM wrapper; the reference is
                // cleared either way.
                if (Marshal.IsComObject(_InitImg)) Marshal.ReleaseComObject(_InitImg);
                _InitImg = null;
            }

            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
        }

        /// <summary>
        /// No named properties or LUTs: SetProperty returns false, GetProperty an empty string,
        /// GetLUTS null, and SelectLUT does nothing.
        /// </summary>
        public bool SetProperty(string PropertyName, string PropertyValue)
        {
            return false;
        }

        public string GetProperty(string PropertyName)
        {
            return "";
        }

        public string[] GetLUTS()
        {
            return null;
        }

        public void SelectLUT(int LUTIndex)
        {

        }

        #endregion
    }
}
