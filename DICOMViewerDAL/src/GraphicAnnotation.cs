/*
 * Holds one graphic object of a presentation state: the units of its points, its type, whether it
 * is filled, and its points. The values come either from a graphic object item, read element by
 * element, or from a type and points supplied by the caller in PIXEL units. GetMyDICOM writes them
 * back into a new item, and DrawMyGraphic hands them to the inherited Draw.
 */
using System.Drawing;
using minoVel;
using DICOMCommon;

namespace DICOMViewerDAL
{
    public class GraphicAnnotation : BasicAnnotation
    {
        private string _GraphicAnnotationUnits = null;
        private string _GraphicType = null;
        private bool _GraphicFilled = false;
        private PointF[] _GraphicData = new PointF[0];

        /// <summary>
        /// The graphic data holds the points as x\y pairs of floats.
        /// </summary>
        public GraphicAnnotation(DCXOBJ obj)
        {
            _GraphicAnnotationUnits = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.GraphicAnnotationUnits, false);
            _GraphicType = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.GraphicType, false);
            _GraphicFilled = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.GraphicFilled, false) == "Y";

            DCXELM e = obj.GetElement((int)DICOM_TAGS_ENUM.GraphicData);
            float[] values = e != null ? e.ValueArray as float[] : null;
            if (values != null)
            {
                _GraphicData = new PointF[values.Length / 2];
                for (int i = 0; i < _GraphicData.Length; i++)
                    _GraphicData[i] = new PointF(values[2 * i], values[2 * i + 1]);
            }
        }

        public GraphicAnnotation(GraphicObjectType type, PointF[] points)
        {
            _GraphicAnnotationUnits = "PIXEL";
            _GraphicType = type.ToString().ToUpperInvariant();
            _GraphicData = points;
        }

        public DCXOBJ GetMyDICOM()
        {
            DCXOBJ obj = new DCXOBJ();

            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.GraphicAnnotationUnits, false, _GraphicAnnotationUnits);
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.GraphicDimensions, false, "2");
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.NumberOfGraphicPoints, false, _GraphicData.Length.ToString());
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.GraphicData, false, GetStringForValueArray(_GraphicData));
            DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.GraphicType, false, _GraphicType);
            // Graphic Filled belongs only to closed graphics: circles, ellipses, and polylines or
            // interpolated curves that end where they start.
            if (_GraphicType == "CIRCLE" || _GraphicType == "ELLIPSE" || (_GraphicData.Length > 1 && _GraphicData[0] == _GraphicData[_GraphicData.Length - 1]))
                DCXFunctions.InsertElement(obj, DICOM_TAGS_ENUM.GraphicFilled, false, _GraphicFilled ? "Y" : "N");

            return obj;
        }

        public void DrawMyGraphic(Graphics g, DisplayedArea da)
        {
            Draw(g, _GraphicAnnotationUnits, _GraphicType, _GraphicFilled, da, _GraphicData, null);
        }
    }
}
