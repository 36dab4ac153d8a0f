using System;
using System.Drawing;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    public class US2DDistanceCalculation : ICalculation
    {
        public ImageFile Source { get; set; }
        public CalculationType MyType { get; set; }
        //Available when the image has a 2D ultrasound region
        public bool IsAvailable { get { return Source != null && Source.USRegionsList != null && Source.USRegionsList.Exists(r => r.IsTwoD); } }

        public US2DDistanceCalculation()
        {
            MyType = CalculationType.US2DDistance;
        }
        public double Calculate(PointF imagePoint)
        {
            //Not valid for distance calculation
            return 0.0f;
        }
        /// <summary>
        /// Distance in mm between the physical positions of the two points, taken from the 2D region
        /// that holds both of them; -1 when no 2D region holds both.
        /// </summary>
        public double Calculate(PointF pnt1, PointF pnt2)
        {
            IUSRegion region = Source.USRegionsList.Find(r => r.IsTwoD && IsInRegion(r, pnt1) && IsInRegion(r, pnt2));
            if (region == null)
                return -1.0;
            PointF c1 = region.CalculateCalibratedPoint(pnt1.X, pnt1.Y);
            PointF c2 = region.CalculateCalibratedPoint(pnt2.X, pnt2.Y);
            double dx = c2.X - c1.X;
            double dy = c2.Y - c1.Y;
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

        //The region's right and bottom edges are its last pixel column and row, so they count as inside
        private static bool IsInRegion(IUSRegion region, PointF pnt)
        {
            RectangleF r = region.RegionLocationValue;
            return pnt.X >= r.Left && pnt.X <= r.Right && pnt.Y >= r.Top && pnt.Y <= r.Bottom;
        }
    }
}
