using System;
using System.Drawing;

namespace DICOMViewerDAL
{
    public class CalibratedDistanceCalculation : ICalculation
    {
        public ImageFile Source { get; set; }
        public CalculationType MyType { get; set; }
        //Available when the image has its pixel spacing
        public bool IsAvailable { get { return Source != null && Source.PixelSpacingX > 0 && Source.PixelSpacingY > 0; } }

        public CalibratedDistanceCalculation()
        {
            MyType = CalculationType.CalibratedDistance;
        }
        public double Calculate(PointF imagePoint)
        {
            //Not valid for distance calculation
            return 0.0f;
        }
        /// <summary>
        /// Distance in mm: the column step is scaled by the spacing between columns (PixelSpacingX)
        /// and the row step by the spacing between rows (PixelSpacingY).
        /// </summary>
        public double Calculate(PointF pnt1, PointF pnt2)
        {
            double dx = (pnt2.X - pnt1.X) * Source.PixelSpacingX;
            double dy = (pnt2.Y - pnt1.Y) * Source.PixelSpacingY;
            return Math.Sqrt(dx * dx + dy * dy);
        }
        public double Calculate(PointF pnt1, PointF pnt2, PointF pnt3)
        {
            //Not valid for distance calculation
            return -1.0;
        }

        public bool LoadCurrentDICOMObject()
        {
            return true;
        }
    }
}
