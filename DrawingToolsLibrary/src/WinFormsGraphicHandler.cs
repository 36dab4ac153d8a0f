/*
 * Builds measurement figures for a WindowsForms PictureBox out of PowerPacks line and rectangle
 * shapes and WinForms labels, each wrapped in a WinFormsShape. The handler's four factory methods
 * pass its _container to a figure subclass, and each subclass overrides a shape-creation method
 * and repositions its shapes by their index in _shapes. Line and cross figures share the static
 * NewLine and MoveLine, so every line is built and moved the same way.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Handles the graphics in a WindowsForms PictureBox.
    /// </summary>
    public class WinFormsGraphicHandler : BaseGraphicHandler, IGraphicHandler
    {
        public WinFormsGraphicHandler(object ContainerSource) : base(ContainerSource)
        {
        }

        protected override void CreateContainer(object ContainerSource)
        {
            // A direct cast, so a ContainerSource that is not a PictureBox throws
            // InvalidCastException instead of giving a container.
            _container = new WinFormsContainer((PictureBox)ContainerSource);
        }

        /// <summary>
        /// Each factory hands the handler's _container to the new figure, so all figures from one
        /// handler share it.
        /// </summary>
        public LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth)
        {
            return new WinFormsLineFigure(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, _container);
        }

        public CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr)
        {
            return new WinFormsCrossFigure(CenterPoint, listToAdd, pShapeInfo, clr, _container);
        }

        public SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize)
        {
            return new WinFormsSquareFigure(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, _container);
        }

        public LabelFigure CreateLabel(Color clr, List<IShape> listToAdd)
        {
            return new WinFormsLabelFigure(clr, listToAdd, _container);
        }

        /// <summary>
        /// Creates a line shape; a line catches the mouse only once it is enabled (the catching lines).
        /// </summary>
        internal static IShape NewLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            LineShape line = new LineShape();
            line.BorderColor = clr;
            // The cast truncates, so a LineWidth of 2.7 draws a 2-pixel border.
            line.BorderWidth = (int)LineWidth;
            line.BorderStyle = IsDash ? DashStyle.Dash : DashStyle.Solid;
            line.Enabled = false;
            IShape shape = new WinFormsShape(line);
            // Endpoints are set through MoveLine, so creating a line and moving it later take the
            // same path.
            MoveLine(shape, startPoint, endPoint);
            return shape;
        }

        internal static void MoveLine(IShape shape, Point startPoint, Point endPoint)
        {
            // Assumes the shape came from NewLine: a WinFormsShape wrapping something other than a
            // LineShape throws InvalidCastException, and any other IShape makes the as-cast null
            // and the access throw NullReferenceException.
            LineShape line = (LineShape)(shape as WinFormsShape).WinShape;
            line.X1 = startPoint.X;
            line.Y1 = startPoint.Y;
            line.X2 = endPoint.X;
            line.Y2 = endPoint.Y;
        }
    }

    public class WinFormsLineFigure : LineFigure
    {
        public WinFormsLineFigure(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
            : base(StartPoint, EndPoint, listToAdd, pShapeInfo, clr, IsDash, LineWidth, pContainer)
        {
        }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WinFormsGraphicHandler.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        public override void UpdatePosition(Point StartPoint, Point EndPoint)
        {
            // The line figure's single line is expected at _shapes[0].
            WinFormsGraphicHandler.MoveLine(_shapes[0], StartPoint, EndPoint);
        }
    }

    public class WinFormsCrossFigure : CrossFigure
    {
        /// <summary>
        /// Half the length of the cross lines.
        /// </summary>
        private const int HalfSize = 5;

        public WinFormsCrossFigure(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, IContainer pContainer)
            : base(CenterPoint, listToAdd, pShapeInfo, clr, pContainer)
        {
        }

        public override IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return WinFormsGraphicHandler.NewLine(startPoint, endPoint, clr, IsDash, LineWidth);
        }

        public override void UpdatePosition(Point CenterPoint)
        {
            // _shapes[0] is the horizontal stroke and _shapes[1] the vertical one, each 2 ×
            // HalfSize = 10 pixels long; for a center of (100, 50) they run from (95, 50) to (105,
            // 50) and from (100, 45) to (100, 55).
            WinFormsGraphicHandler.MoveLine(_shapes[0], new Point(CenterPoint.X - HalfSize, CenterPoint.Y), new Point(CenterPoint.X + HalfSize, CenterPoint.Y));
            WinFormsGraphicHandler.MoveLine(_shapes[1], new Point(CenterPoint.X, CenterPoint.Y - HalfSize), new Point(CenterPoint.X, CenterPoint.Y + HalfSize));
        }
    }

    public class WinFormsSquareFigure : SquareFigure
    {
        public WinFormsSquareFigure(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
            : base(CenterPoint, clr, listToAdd, pShapeInfo, RectSize, pContainer)
        {
        }

        public override IShape CreateRectangle(Point CenterPoint, Color clr, int RectSize)
        {
            RectangleShape rect = new RectangleShape();
            rect.BorderColor = clr;
            rect.Width = RectSize;
            rect.Height = RectSize;
            IShape shape = new WinFormsShape(rect);
            // Width and Height are set before MoveRectangle, because centering reads them.
            MoveRectangle(rect, CenterPoint);
            return shape;
        }

        public override void UpdatePosition(Point CenterPoint)
        {
            // The square's rectangle is expected at _shapes[0].
            MoveRectangle((RectangleShape)(_shapes[0] as WinFormsShape).WinShape, CenterPoint);
        }

        private static void MoveRectangle(RectangleShape rect, Point CenterPoint)
        {
            // Integer division centers the rectangle on the point: RectSize 8 at (20, 20) gives
            // Left and Top 16, spanning 16 to 24; RectSize 7 gives 20 - 3 = 17.
            rect.Left = CenterPoint.X - rect.Width / 2;
            rect.Top = CenterPoint.Y - rect.Height / 2;
        }
    }

    public class WinFormsLabelFigure : LabelFigure
    {
        public WinFormsLabelFigure(Color clr, List<IShape> listToAdd, IContainer pContainer)
            : base(clr, listToAdd, pContainer)
        {
        }

        public override IShape CreateLabel(Color clr)
        {
            Label label = new Label();
            // AutoSize lets the label grow to fit each text set by UpdateText.
            label.AutoSize = true;
            label.ForeColor = clr;
            label.BackColor = Color.Transparent;
            return new WinFormsShape(label);
        }

        /// <summary>
        /// The point becomes the label's top-left corner, so the text extends right and down from
        /// it.
        /// </summary>
        public override void UpdatePosition(Point CenterPoint)
        {
            (_shapes[0] as WinFormsShape).WinLabel.Location = CenterPoint;
        }

        /// <summary>
        /// Replaces the text of the label held at _shapes[0].
        /// </summary>
        public override void UpdateText(string value)
        {
            (_shapes[0] as WinFormsShape).WinLabel.Text = value;
        }
    }
}
