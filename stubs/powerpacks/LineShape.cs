// Stands in for Microsoft.VisualBasic.PowerPacks.LineShape: a line from (X1, Y1) to (X2, Y2) in the container.
using System;
using System.Drawing;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class LineShape : Shape
    {
        private int _x1, _y1, _x2, _y2;

        public int X1 { get { return _x1; } set { _x1 = value; Invalidate(); } }
        public int Y1 { get { return _y1; } set { _y1 = value; Invalidate(); } }
        public int X2 { get { return _x2; } set { _x2 = value; Invalidate(); } }
        public int Y2 { get { return _y2; } set { _y2 = value; Invalidate(); } }

        internal override Point Origin
        {
            get { return new Point(Math.Min(_x1, _x2), Math.Min(_y1, _y2)); }
        }

        internal override void Draw(Graphics g)
        {
            using (Pen pen = CreateBorderPen())
                g.DrawLine(pen, _x1, _y1, _x2, _y2);
        }

        /// <summary>
        /// The point is on the line when its distance to the segment is within half the line width (at least 2 pixels).
        /// </summary>
        internal override bool HitTest(Point p)
        {
            double dx = _x2 - _x1, dy = _y2 - _y1;
            double len2 = dx * dx + dy * dy;
            double t = (len2 == 0) ? 0 : Math.Max(0, Math.Min(1, ((p.X - _x1) * dx + (p.Y - _y1) * dy) / len2));
            double ex = p.X - (_x1 + t * dx), ey = p.Y - (_y1 + t * dy);
            return Math.Sqrt(ex * ex + ey * ey) <= Math.Max(BorderWidth / 2.0, 2);
        }
    }
}
