/*
 * Holds one text annotation: its text, the units its bounding box is measured in, the box's
 * horizontal justification, and its top-left and bottom-right corners. The values come either from
 * a DICOM object, read element by element, or from text and corners supplied by the caller.
 * GetMyDICOM writes the same five values back into a new object, and DrawMyText hands the text and
 * both corners to the inherited Draw.
 */
using System.Drawing;
using minoVel;
using DICOMCommon;

namespace DICOMViewerDAL
{
    public class TextAnnotation : BasicAnnotation
    {
        private string _UnformattedTextValue = null;
        private string _BoundingBoxAnnotationUnits = null;
        private System.Drawing.PointF _BoundingBoxTopLeftHandCorner;
        private System.Drawing.PointF _BoundingBoxBottomRightHandCorner;
        private string _BoundingBoxTextHorizontalJustification = null;

        /// <summary>
        /// Reads each field from an existing annotation object. A corner whose element is absent
        /// keeps the default PointF value of (0,0), and the three string fields take whatever
        /// GetElementValueAsString returns.
        /// </summary>
        public TextAnnotation(DCXOBJ obj)
        {
            _UnformattedTextValue = DCXFunctions.GetElementValueAsString(obj, (uint)(DICOM_TAGS_ENUM.UnformattedTextValue), false);
            _BoundingBoxAnnotationUnits = DCXFunctions.GetElementValueAsString(obj, (uint)(DICOM_TAGS_ENUM.BoundingBoxAnnotationUnits), false);
            _BoundingBoxTextHorizontalJustification = DCXFunctions.GetElementValueAsString(obj, (uint)(DICOM_TAGS_ENUM.BoundingBoxTextHorizontalJustification), false);

            DCXELM e = obj.GetElement((int)(DICOM_TAGS_ENUM.BoundingBoxTopLeftHandCorner));
            if (e != null)
            {
                _BoundingBoxTopLeftHandCorner = DCXFunctions.GetPointFromValueArray(e);
            }
            e = obj.GetElement((int)(DICOM_TAGS_ENUM.BoundingBoxBottomRightHandCorner));
            if (e != null)
            {
                _BoundingBoxBottomRightHandCorner = DCXFunctions.GetPointFromValueArray(e);
            }
        }

        /// <summary>
        /// Builds an annotation from caller input, fixing the units to PIXEL and the justification
        /// to LEFT, so the given corners are recorded as PIXEL values.
        /// </summary>
        public TextAnnotation(string text, PointF TopLeftCorner, PointF BottomRightCorner)
        {
            _UnformattedTextValue = text;
            _BoundingBoxTopLeftHandCorner = TopLeftCorner;
            _BoundingBoxBottomRightHandCorner = BottomRightCorner;
            _BoundingBoxAnnotationUnits = "PIXEL";
            _BoundingBoxTextHorizontalJustification = "LEFT";
        }

        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ obj = new DCXOBJ();

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.UnformattedTextValue, false, _UnformattedTextValue);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.BoundingBoxAnnotationUnits, false, _BoundingBoxAnnotationUnits);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.BoundingBoxTextHorizontalJustification, false, _BoundingBoxTextHorizontalJustification);
            // Each corner is wrapped in a one-element array because GetStringForValueArray takes
            // an array of points.
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.BoundingBoxTopLeftHandCorner, false, GetStringForValueArray(new PointF[] { _BoundingBoxTopLeftHandCorner }));
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.BoundingBoxBottomRightHandCorner, false, GetStringForValueArray(new PointF[] { _BoundingBoxBottomRightHandCorner }));

            return obj;
        }

        public void DrawMyText(Graphics g, DisplayedArea da)
        {
            PointF[] points = new PointF[2];
            points[0] = _BoundingBoxTopLeftHandCorner;
            points[1] = _BoundingBoxBottomRightHandCorner;
            // Passes the stored units together with the type string TEXT and the text, so Draw
            // gets the units the annotation was read or built with.
            Draw(g, _BoundingBoxAnnotationUnits, "TEXT", false, da, points, _UnformattedTextValue);                        
        }
    }
}
