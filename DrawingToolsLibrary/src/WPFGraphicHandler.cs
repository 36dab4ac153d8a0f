/*
 * Implements IGraphicHandler for WPF containers without any working path: creating the container
 * and each of the four figure factories throw NotSupportedException, so no figure can be built
 * through this handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Handles the graphics in a WPF container, which this build does not support.
    /// </summary>
    public class WPFGraphicHandler : BaseGraphicHandler, IGraphicHandler
    {
        public WPFGraphicHandler(object ContainerSource) : base(ContainerSource)
        {
        }

        /// <summary>
        /// Throws instead of assigning a container, so this class stores no container.
        /// </summary>
        protected override void CreateContainer(object ContainerSource)
        {
            throw new NotSupportedException("WPF containers are not supported.");
        }

        /// <summary>
        /// Each factory throws without using its arguments, whatever values are passed.
        /// </summary>
        public LineFigure CreateLine(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth) { throw new NotSupportedException(); }
        public CrossFigure CreateCross(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr) { throw new NotSupportedException(); }
        public SquareFigure CreateSquare(Point CenterPoint, Color clr, List<IShape> listToAdd, ShapeInfo pShapeInfo, int RectSize) { throw new NotSupportedException(); }
        public LabelFigure CreateLabel(Color clr, List<IShape> listToAdd) { throw new NotSupportedException(); }
    }
}
