using System.Drawing;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     Display state of the image in the viewer: shift, zoom, flips, rotation and window.</summary>
    public class DisplayParameters
    {
        /// <summary>
        ///     Shift of the image center from the box center, in pixels.</summary>
        public int ShiftX = 0;
        public int ShiftY = 0;

        /// <summary>
        ///     Zoom on top of the relation that fits the image in the box (1 = no zoom).</summary>
        public float Zoom = 1;

        /// <summary>
        ///     Rotation in degrees clockwise: 0, 90, 180 or 270.</summary>
        public int Rotate = 0;

        public bool FittedToScreen = false;
        public bool OneToOne = false;
        public bool FlipHorizontally = false;
        public bool FlipVertically = false;

        public double WindowCenter = 0;
        public double WindowWidth = 0;
        public double InitialWindowCenter = 0;
        public double InitialWindowWidth = 0;

        /// <summary>
        ///     Rotates a point around the center clockwise (the direction the image is rotated).</summary>
        /// <param name="Pt">
        ///     Point to rotate.</param>
        /// <param name="Center">
        ///     Center of the rotation.</param>
        /// <param name="Angle">
        ///     Angle in degrees: 0, 90, 180 or 270.</param>
        public static Point RotatePoint(Point Pt, Point Center, int Angle)
        {
            int dx = Pt.X - Center.X;
            int dy = Pt.Y - Center.Y;
            switch (((Angle % 360) + 360) % 360)
            {
                case 90:
                    return new Point(Center.X - dy, Center.Y + dx);
                case 180:
                    return new Point(Center.X - dx, Center.Y - dy);
                case 270:
                    return new Point(Center.X + dy, Center.Y - dx);
                default:
                    return Pt;
            }
        }

        /// <summary>
        ///     Maps a point as shown (flipped, then rotated around the center) back to the point on the image:
        ///     the rotation is undone first, then the flips.</summary>
        /// <param name="Center">
        ///     Center of the flips and the rotation.</param>
        /// <param name="Pt">
        ///     Point as shown.</param>
        public static Point AdjustPoint(Point Center, Point Pt, bool FlipHorizontally, bool FlipVertically, int Rotate)
        {
            Point res = RotatePoint(Pt, Center, 360 - Rotate);
            if (FlipVertically)
            {
                res.Y = 2 * Center.Y - res.Y;
            }
            if (FlipHorizontally)
            {
                res.X = 2 * Center.X - res.X;
            }
            return res;
        }
    }
}
