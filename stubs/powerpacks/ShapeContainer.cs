// Stands in for Microsoft.VisualBasic.PowerPacks.ShapeContainer and ShapeCollection: a control covering its parent that paints its shapes over the parent's picture and hit-tests the mouse per shape.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    /// <summary>
    /// Holds the shapes drawn over its parent. It paints the parent's background and picture under the shapes;
    /// mouse events over an enabled, visible shape go to that shape (relative to the shape's origin), others to the parent.
    /// </summary>
    public class ShapeContainer : UserControl
    {
        private readonly ShapeCollection _shapes;
        private Shape _hovered;
        private Shape _captured;
        private bool _paintingParent;

        public ShapeContainer()
        {
            _shapes = new ShapeCollection(this);
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        public ShapeCollection Shapes
        {
            get { return _shapes; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                // repaint when the parent's picture changes; keep controls added to the parent (labels) above the shapes
                Parent.Paint += (s, pe) => { if (!_paintingParent && s == Parent) Invalidate(); };
                Parent.ControlAdded += (s, ce) => { if (s == Parent) SendToBack(); };
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Parent == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            _paintingParent = true;
            System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
            e.Graphics.TranslateTransform(-Left, -Top);
            Rectangle clip = e.ClipRectangle;
            clip.Offset(Left, Top);
            using (PaintEventArgs pe = new PaintEventArgs(e.Graphics, clip))
            {
                InvokePaintBackground(Parent, pe);
                InvokePaint(Parent, pe);
            }
            e.Graphics.Restore(state);
            _paintingParent = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            for (int i = _shapes.Count - 1; i >= 0; i--)
            {
                if (_shapes[i].Visible)
                    _shapes[i].Draw(e.Graphics);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Returns the topmost visible and enabled shape at the point, or null.
        /// </summary>
        private Shape ShapeAt(Point p)
        {
            foreach (Shape s in _shapes)
            {
                if (s.Visible && s.Enabled && s.HitTest(p))
                    return s;
            }
            return null;
        }

        private static MouseEventArgs RelativeTo(Shape s, MouseEventArgs e)
        {
            return new MouseEventArgs(e.Button, e.Clicks, e.X - s.Origin.X, e.Y - s.Origin.Y, e.Delta);
        }

        private void SetHovered(Shape s)
        {
            if (_hovered != null && _hovered.Parent != this)
                _hovered = null;
            if (s == _hovered)
                return;
            Shape left = _hovered;
            _hovered = s;
            if (left != null)
                left.OnMouseLeave(EventArgs.Empty);
            if (s != null)
                s.OnMouseEnter(EventArgs.Empty);
            Cursor = (s != null) ? s.Cursor : null;
        }

        /// <summary>
        /// Passes a mouse event that no shape takes to the parent, in the parent's coordinates.
        /// </summary>
        private void ToParent(string method, EventArgs e)
        {
            if (Parent == null)
                return;
            MouseEventArgs me = e as MouseEventArgs;
            if (me != null)
                e = new MouseEventArgs(me.Button, me.Clicks, me.X + Left, me.Y + Top, me.Delta);
            MethodInfo mi = typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null);
            mi.Invoke(Parent, new object[] { e });
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Shape s = ShapeAt(e.Location);
            SetHovered(s);
            if (s != null)
            {
                _captured = s;
                s.OnMouseDown(RelativeTo(s, e));
            }
            else
                ToParent("OnMouseDown", e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_captured != null && _captured.Parent == this)
            {
                _captured.OnMouseMove(RelativeTo(_captured, e));
                return;
            }
            _captured = null;
            Shape s = ShapeAt(e.Location);
            SetHovered(s);
            if (s != null)
                s.OnMouseMove(RelativeTo(s, e));
            else
                ToParent("OnMouseMove", e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Shape s = (_captured != null && _captured.Parent == this) ? _captured : null;
            _captured = null;
            if (s != null)
                s.OnMouseUp(RelativeTo(s, e));
            else
                ToParent("OnMouseUp", e);
            SetHovered(ShapeAt(e.Location));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            ToParent("OnMouseEnter", e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_captured == null)
                SetHovered(null);
            ToParent("OnMouseLeave", e);
        }
    }

    /// <summary>
    /// The shapes of a container; the first shape is the topmost.
    /// </summary>
    public class ShapeCollection : Collection<Shape>
    {
        private readonly ShapeContainer _owner;

        internal ShapeCollection(ShapeContainer owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Z-order changes only through this method in this stub; PowerPacks shapes also have
        /// BringToFront and SendToBack.
        /// </summary>
        public void SetChildIndex(Shape child, int newIndex)
        {
            base.RemoveItem(IndexOf(child));
            base.InsertItem(newIndex, child);
            _owner.Invalidate();
        }

        protected override void InsertItem(int index, Shape item)
        {
            base.InsertItem(index, item);
            item.Parent = _owner;
            _owner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            _owner.Invalidate();
        }

        protected override void ClearItems()
        {
            foreach (Shape s in this)
                s.Parent = null;
            base.ClearItems();
            _owner.Invalidate();
        }
    }
}
