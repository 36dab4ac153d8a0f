/*
 * Wraps one toolkit image object. LoadFile opens the file and renders frame 0. GetFrameBitmap
 * returns that cached bitmap or renders another frame. SetWindow changes the toolkit's window and
 * marks the cache stale, so the next request renders again. Each render goes through a temporary
 * bitmap file and then has the presentation states drawn on it, and CleanMemory releases both the
 * toolkit object and the cached bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using DICOMViewerDAL;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     DICOM image rendered by the toolkit's image class (DCXIMG): rescale, window, MONOCHROME1/2, colour, multi-frame;
    ///     no VOI LUTs. Without a loaded file it shows nothing and ignores the calls.</summary>
    public class DCXImage : IBaseImage
    {
        #region IBaseImage Members

        private minoVel.DCXIMGClass _InitImg = null;

        private List<DICOMPresentationModule> _DICOMPresentationModules = null;

        /// <summary>
        /// Frame the cached bitmap shows; -1 means it matches no frame and must be rendered again.
        /// </summary>
        private int _LastExtractedFrameNum = -1;

        private int _ImgWidth = 0;

        private int _ImgHeight = 0;

        /// <summary>
        /// The cached bitmap is owned here: it is disposed at the next render and by CleanMemory,
        /// so callers must not keep it past that.
        /// </summary>
        private Bitmap bitmap = null;

        private String _SOPInstanceUID;

        private bool _IsBlackWhite = true;

        /// <summary>
        ///     Gets or sets if the image is grey (MONOCHROME1/2): only then the window is applied.</summary>
        public bool IsBlackWhite
        {
            get { return _IsBlackWhite; }
            set { _IsBlackWhite = value; }
        }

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
            // The size comes from the rendered frame; assigned values are ignored.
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
                return false;
            }
            set
            {

            }
        }

        public void LoadFile(string imgPath, String SOPInstanceUID, List<DICOMPresentationModule> resModule)
        {
            minoVel.DCXIMGClass img = new minoVel.DCXIMGClass();
            img.LoadFile(imgPath);
            _InitImg = img;

            _DICOMPresentationModules = resModule;
            _SOPInstanceUID = SOPInstanceUID;
            _LastExtractedFrameNum = -1;
            // Frame 0 is rendered at once, and its bitmap gives the image size.
            bitmap = ExtractFrameImage(0);

            _ImgWidth = bitmap.Width;
            _ImgHeight = bitmap.Height;
        }

        public void InitImage()
        {
            // Only drops the reference; releasing the toolkit object and the bitmap is done by
            // CleanMemory.
            _InitImg = null;
        }

        public bool IsImageLoaded()
        {
            return (_InitImg != null);
        }

        public bool IsGSPSSelected()
        {
            return (_DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0);
        }

        public string GetGSPSFilePath()
        {
            return _DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0 ? _DICOMPresentationModules[0].FilePath : "";
        }

        public Bitmap GetFrameBitmap(int FrameNum)
        {
            // A render happens when another frame is asked for or after SetWindow reset the frame
            // number; otherwise the same bitmap instance is returned.
            if (_LastExtractedFrameNum != FrameNum || bitmap == null)
            {
                return ExtractFrameImage(FrameNum);
            }
            else
            {
                return bitmap;
            }
        }

        /// <summary>
        ///     Renders the frame with the current window (saved by the toolkit as a bitmap file) and draws the presentation
        ///     states on it; null when there is no image or the frame cannot be rendered.</summary>
        private Bitmap ExtractFrameImage(int FrameNum)
        {
            if (_InitImg == null)
            {
                return null;
            }

            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            // Marked stale before rendering, so a failed render leaves no frame number pointing at
            // a disposed bitmap.
            _LastExtractedFrameNum = -1;

            string bmpPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".bmp");
            try
            {
                _InitImg.SaveBitmap(FrameNum, bmpPath);
                // The bytes are copied into memory so the bitmap does not hold the temporary file
                // open and the file can be deleted in the finally block.
                bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(bmpPath)), false);
            }
            catch (COMException)
            {
                // Only toolkit (COM) errors turn into null; the finally block still removes the
                // temporary file.
                return null;
            }
            finally
            {
                File.Delete(bmpPath);
            }

            _LastExtractedFrameNum = FrameNum;

            if (_DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0)
            {
                // Drawn from the last module to the first, so the first one ends up on top.
                for (int i = _DICOMPresentationModules.Count - 1; i >= 0; i--)
                {
                    // Frame numbers passed to the presentation states start at 1, as DICOM frame
                    // numbers do.
                    _DICOMPresentationModules[i].DrawOnBitmap(bitmap, _SOPInstanceUID, FrameNum + 1);
                }
            }

            return bitmap;
        }

        public void SetWindow(double WC, double WW)
        {
            if (_InitImg != null && _IsBlackWhite)
            {
                double wc, ww;
                _InitImg.GetWindow(out wc, out ww);
                // Setting the same window again keeps the cached bitmap.
                if (wc != WC || ww != WW)
                {
                    _InitImg.SetWindow(WC, WW);
                    _LastExtractedFrameNum = -1;
                }
            }
        }

        public void GetWindow(out double wc, out double ww)
        {
            // Both stay 0 when no image is loaded.
            ww = 0;
            wc = 0;
            if (_InitImg != null)
            {
                _InitImg.GetWindow(out wc, out ww);
            }
        }

        public void CleanMemory()
        {
            if (_InitImg != null)
            {
                if (Marshal.IsComObject(_InitImg)) Marshal.ReleaseComObject(_InitImg);
                _InitImg = null;
            }

            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
        }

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
