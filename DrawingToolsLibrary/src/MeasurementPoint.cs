/*
 * Keeps one point in two forms: RealPoint, a position in the drawing container, and AbsolutePoint,
 * the same point relative to the image's StartPoint and adjusted for the current flips and
 * rotation. Moves and rescaling change AbsolutePoint and then rebuild RealPoint from it.
 */
using System;
using System.Linq;

namespace DrawingToolsLibrary
{
    public class MeasurementPoint
    {
        protected DICOMViewLibrary.ImageManipulator _ImageManipulator;

        //Real point is point on main image as x,y (for builiding @ shapes)
        public System.Drawing.Point RealPoint;
        //AbsolutePoint point to main image as x,y as + / - from center

        public System.Drawing.Point AbsolutePoint;

        public MeasurementPoint(System.Drawing.Point position, DICOMViewLibrary.ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
            RealPoint = position;
            if (_ImageManipulator != null)
            {
                // StartPoint is subtracted first: a click at (250, 180) with StartPoint (50, 30)
                // gives (200, 150) before the flip and rotation adjustment. Without a manipulator
                // AbsolutePoint stays (0, 0).
                AbsolutePoint = new System.Drawing.Point(position.X - _ImageManipulator.StartPoint.X, position.Y - _ImageManipulator.StartPoint.Y);
                AbsolutePoint = DICOMViewLibrary.DisplayParameters.AdjustPoint(_ImageManipulator.CenterPoint, AbsolutePoint, 
                            _ImageManipulator.CurrentDisplayParameters.FlipHorizontally, 
                            _ImageManipulator.CurrentDisplayParameters.FlipVertically, 
                            _ImageManipulator.CurrentDisplayParameters.Rotate);
            }
        }

        public MeasurementPoint(double X, double Y, DICOMViewLibrary.ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
            // Coordinates are rounded to whole pixels; here RealPoint only adds StartPoint, with
            // no flip or rotation, and stays (0, 0) without a manipulator.
            AbsolutePoint = new System.Drawing.Point((int)Math.Round(X,0), (int)Math.Round(Y, 0));
            if (_ImageManipulator != null)
            {
                RealPoint = new System.Drawing.Point((int)Math.Round(X, 0) + _ImageManipulator.StartPoint.X,
                                                     (int)Math.Round(Y, 0) + _ImageManipulator.StartPoint.Y);
            }
        }

        public void UpdatePoints(double XShift, double YShift)
        {
            // Each shift is rounded on its own (Math.Round takes halves to even), so (10, 20)
            // shifted by (2.6, -1.4) becomes (13, 19).
            AbsolutePoint.X += (int)Math.Round(XShift, 0);
            AbsolutePoint.Y += (int)Math.Round(YShift, 0);
            SetRealPointByAbsolute();
        }

        public void ResetScale(double Factor)
        {
            // Scales about the origin of AbsolutePoint: (10, 20) with factor 1.5 becomes (15, 30).
            AbsolutePoint.X = (int)Math.Round(AbsolutePoint.X * Factor, 0);
            AbsolutePoint.Y = (int)Math.Round(AbsolutePoint.Y * Factor, 0);

            SetRealPointByAbsolute();
        }

        /// <summary>
        /// Reads the manipulator's display parameters, centre and StartPoint, so it needs a
        /// manipulator.
        /// </summary>
        public void SetRealPointByAbsolute()
        {
            System.Drawing.Point adjPoint = AbsolutePoint;

            if (_ImageManipulator.CurrentDisplayParameters.FlipHorizontally)
            {
                // Mirrors X about the centre, equal to 2C - X: with centre 100, X 30 becomes 170.
                // Flips are applied before rotation.
                adjPoint.X = (AbsolutePoint.X + (_ImageManipulator.CenterPoint.X - AbsolutePoint.X) * 2);
            }
            if (_ImageManipulator.CurrentDisplayParameters.FlipVertically)
            {
                adjPoint.Y = (AbsolutePoint.Y + (_ImageManipulator.CenterPoint.Y - AbsolutePoint.Y) * 2);
            }
            if (_ImageManipulator.CurrentDisplayParameters.Rotate != 0)
            {
                adjPoint = DICOMViewLibrary.DisplayParameters.RotatePoint(adjPoint, _ImageManipulator.CenterPoint, _ImageManipulator.CurrentDisplayParameters.Rotate);
            }

            RealPoint.X = adjPoint.X + _ImageManipulator.StartPoint.X;
            RealPoint.Y = adjPoint.Y + _ImageManipulator.StartPoint.Y;
        }
    }
}
