/*
 * Holds the visible region of an image as two corner points, together with its size mode, pixel
 * aspect ratio and an optional referenced series. An instance is built either from a DICOM item,
 * which the constructor releases when it is done, or from two corners plus default mode and ratio.
 * GetMyDrawingInfo turns the corners into a start point with a width and height. GetMyDICOM writes
 * the mode, ratio and corners into a new item, but not the referenced series.
 */
using System.Runtime.InteropServices;
using minoVel;
using System.Windows.Forms;
using System.Drawing;

namespace DICOMViewerDAL
{
    public class DisplayedArea
    {
        /// <summary>
        /// The mode and ratio are kept as the strings that were read and are written back
        /// unchanged.
        /// </summary>
        private string _PresentationSizeMode;
        private PointF _DisplayedAreaTopLeftHandCorner;
        private PointF _DisplayedAreaBottomRightHandCorner;
        private string _PresentationPixelAspectRatio;

        public ReferencedImagesSeries ReferencedImages
        {
            get
            {
                return (_ReferencedImages);
            }
            set
            {
                _ReferencedImages = value;
            }
        }
        private ReferencedImagesSeries _ReferencedImages = null;

        /// <summary>
        /// If a corner element is missing, that corner keeps PointF's default of (0,0). If there is
        /// no referenced image sequence, ReferencedImages stays null.
        /// </summary>
        public DisplayedArea(DCXOBJ Obj)
        {
            _PresentationPixelAspectRatio = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.PresentationPixelAspectRatio);
            _PresentationSizeMode = DICOMCommon.DCXFunctions.GetElementValueAsString(Obj, (uint)DICOM_TAGS_ENUM.PresentationSizeMode);

            DCXELM myElm;
            myElm = Obj.GetElement((int)DICOM_TAGS_ENUM.DisplayedAreaTopLeftHandCorner);
            if(myElm != null) _DisplayedAreaTopLeftHandCorner = DICOMCommon.DCXFunctions.GetPointFromValueArray(myElm);

            myElm = Obj.GetElement((int)DICOM_TAGS_ENUM.DisplayedAreaBottomRightHandCorner);
            if (myElm != null) _DisplayedAreaBottomRightHandCorner = DICOMCommon.DCXFunctions.GetPointFromValueArray(myElm);

            myElm = Obj.GetElement((int)DICOM_TAGS_ENUM.ReferencedImageSequence);
            if (myElm != null)
            {
                _ReferencedImages = new ReferencedImagesSeries(Obj);
            }

            // This call releases the item that was passed in, so the caller must not use it after
            // constructing.
            if (Obj != null && Marshal.IsComObject(Obj)) Marshal.ReleaseComObject(Obj);
        }

        public DisplayedArea(PointF TopLeftCorner, PointF BottomRightCorner)
        {
            _DisplayedAreaTopLeftHandCorner = TopLeftCorner;
            _DisplayedAreaBottomRightHandCorner = BottomRightCorner;
            // The backslash separates the two values, so "1\1" gives a 1:1 ratio.
            _PresentationPixelAspectRatio = "1\\1";
            _PresentationSizeMode = "SCALE TO FIT";
        }

        public DisplayedAreaDrawingInfo GetMyDrawingInfo()
        {
            DisplayedAreaDrawingInfo retVal = new DisplayedAreaDrawingInfo();
            retVal.StartPoint = _DisplayedAreaTopLeftHandCorner;
            // For example, corners at (10,20) and (110,220) give a width of 100 and a height of
            // 200. If the bottom-right corner lies above or left of the top-left one, the width or
            // height comes out negative.
            retVal.Width = _DisplayedAreaBottomRightHandCorner.X - _DisplayedAreaTopLeftHandCorner.X;
            retVal.Height = _DisplayedAreaBottomRightHandCorner.Y - _DisplayedAreaTopLeftHandCorner.Y;

            return (retVal);
        }

        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ retVal = new DCXOBJ();
            DCXELM myElm = new DCXELM();
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.PresentationPixelAspectRatio, false, _PresentationPixelAspectRatio);
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.PresentationSizeMode, false, _PresentationSizeMode);

            // Each corner is written as a value array that holds only that single point.
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.DisplayedAreaTopLeftHandCorner, false,
                BasicAnnotation.GetStringForValueArray(new PointF[] { _DisplayedAreaTopLeftHandCorner }));
            DICOMCommon.DCXFunctions.InsertElement(retVal, DICOM_TAGS_ENUM.DisplayedAreaBottomRightHandCorner, false,
                BasicAnnotation.GetStringForValueArray(new PointF[] { _DisplayedAreaBottomRightHandCorner }));

            return (retVal);
        }
    }
}
