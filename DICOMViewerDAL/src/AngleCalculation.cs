/*
 * Measures the angle at a middle vertex between the arms to two other points, in whole degrees
 * from 0 to 180. The one- and two-point overloads return fixed values instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DICOMViewerDAL
{
    public class AngleCalculation : ICalculation
    {
        public ImageFile Source { get; set; }
        public CalculationType MyType { get; set; }
        //All calculations are available, so the calculator as a whole is available
        public bool IsAvailable { get { return true; } }

        public AngleCalculation()
        {
            MyType = CalculationType.Angle;
        }
        public virtual double Calculate(PointF imagePoint)
        {
            //Not valid for angle calculation
            return 0.0f;
        }
        public double Calculate(PointF pnt1, PointF pnt2)
        {
            //Not valid for angle calculation
            return -1.0;
        }
        public double Calculate(PointF pnt1, PointF pnt2, PointF pnt3)
        {
            double x2 = pnt2.X;
            double y2 = pnt2.Y;

            double x1 = pnt1.X;
            double y1 = pnt1.Y;

            double x3 = pnt3.X;
            double y3 = pnt3.Y;

            double v1x = x1 - x2;
            double v1y = y1 - y2;
            double v3x = x3 - x2;
            double v3y = y3 - y2;

            // pnt2 is the vertex. Atan2 takes x before y, so headings are measured from the Y
            // axis, which leaves their difference unchanged. The difference is converted to
            // degrees and rounded. For example, vertex (0,0) with (1,0) and (0,1) gives π/2 − 0,
            // which is 90.
            double angle = Math.Abs(Math.Round((Math.Atan2(v1x, v1y) - Math.Atan2(v3x, v3y)) * 57.29577951308232, 0));

            // Folds reflex results back into range, so 270 becomes 90.
            return angle > 180 ? 360 - angle : angle;
        }

    public bool LoadCurrentDICOMObject()
        {
            return true;
        }

    }
}
