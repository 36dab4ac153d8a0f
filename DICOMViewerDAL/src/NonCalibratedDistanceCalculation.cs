using System;
using System.Drawing;

namespace DICOMViewerDAL
{
    public class NonCalibratedDistanceCalculation : ICalculation
    {
        public ImageFile Source { get; set; }
        public CalculationType MyType { get; set; }
        /// <summary>
        /// Offered only when neither calibrated distance is, so that the viewer, which keeps one
        /// distance function per image, measures in mm whenever the image allows it.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return !(new CalibratedDistanceCalculation() { Source = Source }).IsAvailable &&
                       !(new US2DDistanceCalculation() { Source = Source }).IsAvailable;
            }
        }

        public NonCalibratedDistanceCalculation()
        {
            MyType = CalculationType.NonCalibratedDistance;
        }
        public double Calculate(PointF imagePoint)
        {
            //Not valid for distance calculation
            return 0.0f;
        }
        /// <summary>
        /// Distance in image pixels.
        /// </summary>
        public double Calculate(PointF pnt1, PointF pnt2)
        {
            double dx = pnt2.X - pnt1.X;
            double dy = pnt2.Y - pnt1.Y;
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
