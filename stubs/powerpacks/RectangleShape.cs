// Stands in for Microsoft.VisualBasic.PowerPacks.RectangleShape: a rectangle in the container; the mouse hits its whole area.
using System.Drawing;

namespace Microsoft.VisualBasic.PowerPacks
{
    public class RectangleShape : Shape
    {
        private int _left, _top, _width = 75, _height = 50;

        public int Left { get { return _left; } set { _left = value; Invalidate(); } }
        public int Top { get { return _top; } set { _top = value; Invalidate(); } }
        public int Width { get { return _width; } set { _width = value; Invalidate(); } }
        public int Height { get { return _height; } set { _height = value; Invalidate(); } }

        internal override Point Origin
        {
            get { return new Point(_left, _top); }
        }

        /// <summary>
        /// Only the border is drawn: unlike PowerPacks RectangleShape, this stub has no fill, back
        /// colour or rounded corners.
        /// </summary>
        internal override void Draw(Graphics g)
        {
            using (Pen pen = CreateBorderPen())
                g.DrawRectangle(pen, _left, _top, _width - 1, _height - 1);
        }

        internal override bool HitTest(Point p)
        {
            return new Rectangle(_left, _top, _width, _height).Contains(p);
        }
    }
}
