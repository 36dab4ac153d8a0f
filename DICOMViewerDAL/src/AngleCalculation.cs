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
            double Dx21 = pnt2.X;
            double Dy21 = pnt2.Y;

            double x1 = pnt1.X;
            double y1 = pnt1.Y;

            double Dx31 = pnt3.X;
            double Dy31 = pnt3.Y;

            double Img_vx = x1 - Dx21;
            double Img_vy = y1 - Dy21;
            double Verr_x = Dx31 - Dx21;
            double Verr_y = Dy31 - Dy21;

            double dAngle1 = Math.Abs(Math.Round((Math.Atan2(Img_vx, Img_vy) - Math.Atan2(Verr_x, Verr_y)) * 57.29577951308232, 0));

            return dAngle1 > 180 ? 360 - dAngle1 : dAngle1;
        }

    public bool LoadCurrentDICOMObject()
        {
            return true;
        }

    }
}
