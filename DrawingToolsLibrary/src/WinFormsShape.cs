/*
 * Wraps either a PowerPacks shape or a WinForms label behind one IShape, so drawing code can treat
 * both alike. Each property and method checks WinShape for null and forwards to the shape when it
 * is set, otherwise to the label. Only the shape constructor wires mouse events, which it
 * re-raises with this wrapper as sender, so a label-backed instance never raises them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Representation of a shape - for the WindowsForms tool: a PowerPacks shape, or a label for texts.
    /// </summary>
    public class WinFormsShape : IShape
    {
        /// <summary>
        /// The shape (null for a label).
        /// </summary>
        public readonly Shape WinShape;

        /// <summary>
        /// The label (null for a shape).
        /// </summary>
        public readonly Label WinLabel;

        /// <summary>
        /// Callers assign these properties, and a null one is skipped when the underlying control
        /// fires.
        /// </summary>
        public ToolsMouseEventHandler MouseDown { get; set; }
        public ToolsMouseEventHandler MouseEnter { get; set; }
        public ToolsMouseEventHandler MouseLeave { get; set; }
        public ToolsMouseEventHandler MouseMove { get; set; }
        public ToolsMouseEventHandler MouseUp { get; set; }

        public WinFormsShape(Shape pShape)
        {
            WinShape = pShape;
            WinShape.MouseDown += (s, e) => MouseDown?.Invoke(this, e);
            WinShape.MouseMove += (s, e) => MouseMove?.Invoke(this, e);
            WinShape.MouseUp += (s, e) => MouseUp?.Invoke(this, e);
            // Enter and leave carry no position, so an args object with no button and zero
            // coordinates is passed instead.
            WinShape.MouseEnter += (s, e) => MouseEnter?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
            WinShape.MouseLeave += (s, e) => MouseLeave?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
        }

        public WinFormsShape(Label pLabel)
        {
            WinLabel = pLabel;
        }

        public object Tag
        {
            get { return WinShape != null ? WinShape.Tag : WinLabel.Tag; }
            set { if (WinShape != null) WinShape.Tag = value; else WinLabel.Tag = value; }
        }

        public bool Enabled
        {
            get { return WinShape != null ? WinShape.Enabled : WinLabel.Enabled; }
            set { if (WinShape != null) WinShape.Enabled = value; else WinLabel.Enabled = value; }
        }

        public Point GetPoint()
        {
            LineShape line = WinShape as LineShape;
            // For a line the point is the top-left corner of its bounding box: X1=50, Y1=5, X2=10,
            // Y2=30 gives (10, 5).
            if (line != null)
                return new Point(Math.Min(line.X1, line.X2), Math.Min(line.Y1, line.Y2));
            RectangleShape rect = WinShape as RectangleShape;
            if (rect != null)
                return new Point(rect.Left, rect.Top);
            return WinLabel.Location;
        }

        public void SetColor(Color clr)
        {
            // A shape is recoloured through its border and a label through its text colour.
            if (WinShape != null) WinShape.BorderColor = clr; else WinLabel.ForeColor = clr;
        }

        public void SetCursorHand(bool Hand)
        {
            Cursor cur = Hand ? Cursors.Hand : Cursors.Default;
            if (WinShape != null) WinShape.Cursor = cur; else WinLabel.Cursor = cur;
        }

        public void SetVisibility(bool Visible)
        {
            if (WinShape != null) WinShape.Visible = Visible; else WinLabel.Visible = Visible;
        }
    }
}
