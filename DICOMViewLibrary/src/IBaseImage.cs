/*
 * Contract for an image source: LoadFile opens a file together with its SOP instance UID and
 * presentation modules, and GetFrameBitmap then yields a bitmap per frame. Window, LUT and
 * named-property members let callers adjust display where an implementation supports them, and
 * CleanMemory releases what the image holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DICOMViewerDAL;

namespace DICOMViewLibrary
{
    public interface IBaseImage
    {
        int Width
        {
            get;
            set;
        }

        int Height
        {
            get;
            set;
        }

        bool IsLUT
        {
            get;
            set;
        }

        List<DICOMPresentationModule> DICOMPresentationModules
        {
            get;
        }

        void LoadFile(string imgPath, String SOPInstanceUID, List<DICOMPresentationModule> resModule);
        void InitImage();

        bool IsImageLoaded();

        Bitmap GetFrameBitmap(int FrameNum);

        void SetWindow(double WC, double WW);

        void SelectLUT(int LUTIndex);

        bool IsGSPSSelected();

        string GetGSPSFilePath();



        /// <summary>
        /// Reports the current window centre and width through out parameters, the counterpart of
        /// SetWindow.
        /// </summary>
        void GetWindow(out double wc, out double ww);

        void CleanMemory();

        bool SetProperty(string PropertyName, string PropertyValue);
        string GetProperty(string PropertyName);
        string[] GetLUTS();
    }
}
