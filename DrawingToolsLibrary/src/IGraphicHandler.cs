/*
 * Declares the container that measurement figures are drawn in, plus four factory methods, one
 * each for line, cross, square and label figures, which implementations build on that container.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Creates the figures of the measurements in its container.
    /// </summary>
    public interface IGraphicHandler
    {
        IContainer iContainer { get; }
        /// <summary>
        /// The WinForms implementation passes listToAdd and pShapeInfo to the new figure's
        /// constructor unchanged.
        /// </summary>
        LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth);
        CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr);
        SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize);
        LabelFigure CreateLabel(Color clr, List<IShape> listToAdd);
    }
}
