// Stands in for Microsoft.VisualBasic.PowerPacks.Shape: the base of the shapes a ShapeContainer draws.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    public abstract class Shape
    {
        private Color _borderColor = SystemColors.WindowText;
        private int _borderWidth = 1;
        private DashStyle _borderStyle = DashStyle.Solid;
        private bool _visible = true;

        /// <summary>
        /// Only these five mouse events are raised here; PowerPacks shapes also raise Click,
        /// DoubleClick, MouseClick and keyboard events.
        /// </summary>
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;

        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public Cursor Cursor { get; set; } = Cursors.Default;

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = value; Invalidate(); }
        }

        public DashStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Invalidate(); }
        }

        /// <summary>
        /// The container holding the shape.
        /// </summary>
        internal ShapeContainer Parent { get; set; }

        /// <summary>
        /// The top-left corner of the shape; mouse event coordinates are relative to it.
        /// </summary>
        internal abstract Point Origin { get; }

        internal abstract void Draw(Graphics g);

        internal abstract bool HitTest(Point p);

        /// <summary>
        /// Protected here, and it repaints the whole container; PowerPacks exposes Invalidate
        /// publicly on each shape.
        /// </summary>
        protected void Invalidate()
        {
            if (Parent != null)
                Parent.Invalidate();
        }

        protected Pen CreateBorderPen()
        {
            Pen pen = new Pen(_borderColor, _borderWidth);
            pen.DashStyle = _borderStyle;
            return pen;
        }

        internal void OnMouseDown(MouseEventArgs e) { MouseDown?.Invoke(this, e); }
        internal void OnMouseMove(MouseEventArgs e) { MouseMove?.Invoke(this, e); }
        internal void OnMouseUp(MouseEventArgs e) { MouseUp?.Invoke(this, e); }
        internal void OnMouseEnter(EventArgs e) { MouseEnter?.Invoke(this, e); }
        internal void OnMouseLeave(EventArgs e) { MouseLeave?.Invoke(this, e); }
    }
}
