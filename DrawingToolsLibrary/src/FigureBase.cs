/*
 * Base for drawable figures, each wrapping one or more platform shapes. Here the Create* methods
 * return null and the UpdatePosition methods do nothing, so subclasses supply the actual shapes
 * and movement. The CreateFigure* helpers call those factories, tag lines and rectangles with
 * their ShapeInfo and add each shape to the container. The figure constructors store the result in
 * _shapes and also append it to the caller's list. Because they run inside base constructors,
 * overrides execute before any subclass constructor body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public class FigureBase : IFigureBase
    {    
        /// <summary>
        /// The shapes this figure owns; Delete removes them from the container and empties this
        /// list.
        /// </summary>
        protected List<IShape> _shapes = new List<IShape>();             

        private ShapeInfo _ShapeInfo = null;

        public List<IShape> Shapes
        {
            get
            {
                return _shapes;
            }
        }
 
        public FigureBase()
        {        
        }

        /// <summary>
        /// Clears all the shapes from the container
        /// </summary>
        public void Delete(IContainer fromContainer)
        {
            // Removes from the last shape to the first, then clears the list, so the figure holds
            // no shapes afterwards.
            for (int i = _shapes.Count - 1; i >= 0; i--)
                fromContainer.RemoveChild(_shapes[i]);

            _shapes.Clear();        
        }

        public void SetVisibility(bool Visible)
        {        
        }

        /// <summary>
        /// Returns null here; CreateFigureLine sets Tag on the result, so a subclass must override
        /// this for figures to be built.
        /// </summary>
        public virtual IShape CreateLine(Point startPoint, Point endPoint, Color clr, bool IsDash, double LineWidth)
        {
            return null;
        }

        /// <summary>
        /// Creates a line.
        /// </summary>
        /// <param name="pShapeInfo">Information about the shape and the tool that creates it.</param>
        /// <param name="clr">Border color.</param>
        /// <param name="IsDash">show dash line</param>
        /// <param name="pContainer">Container of all the shapes.</param>
        protected IShape CreateFigureLine(Point startPoint, Point endPoint,  ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
        {
            IShape sLine = CreateLine(startPoint, endPoint, clr, IsDash, LineWidth);
            // FigureShapeInfo keeps the ShapeInfo of the most recent shape created through a
            // helper.
            FigureShapeInfo = pShapeInfo;
            sLine.Tag = pShapeInfo;
            pContainer.AddChild(sLine);
            return sLine;
        }

        public virtual IShape CreateRectangle(Point CenterPoint, Color clr,int RectSize)
        {
            return null;
        }
    
        protected IShape CreateFigureRectangle(Point CenterPoint,  Color clr, List<IShape> listToAdd,  ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
        {        
            IShape rect = CreateRectangle(CenterPoint, clr,RectSize);
            FigureShapeInfo = pShapeInfo;
            rect.Tag = pShapeInfo;

            pContainer.AddChild(rect);
            return rect;
        }

        /// <summary>
        /// Labels get no ShapeInfo tag, unlike lines and rectangles.
        /// </summary>
        protected IShape CreateFigureLabel(Color clr, List<IShape> listToAdd, IContainer pContainer)
        {
            IShape label = CreateLabel(clr);
            pContainer.AddChild(label);

            return label;
        }

        public virtual IShape CreateLabel(Color clr)
        {
            return null;
        }

        public ShapeInfo FigureShapeInfo
        {
            get { return _ShapeInfo; }
            set { _ShapeInfo = value; }
   
        }
    }

    public class LineFigure : FigureBase
    {
        /// <summary>
        /// Owns one line shape, also appended to the caller's list.
        /// </summary>
        public LineFigure(Point StartPoint, Point EndPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo, Color clr, bool IsDash, double LineWidth, IContainer pContainer)
        {
            _shapes.Add(CreateFigureLine(StartPoint, EndPoint, pShapeInfo, clr, IsDash, LineWidth, pContainer));        
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point StartPoint, Point EndPoint)
        { 
        }
    }

    public class SquareFigure : FigureBase
    {
        public SquareFigure(Point CenterPoint, Color clr, List<IShape> listToAdd,  ShapeInfo pShapeInfo, int RectSize, IContainer pContainer)
        {
            _shapes.Add(CreateFigureRectangle(CenterPoint,  clr, listToAdd, pShapeInfo, RectSize, pContainer));
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point CenterPoint)
        {
        }
    }


    public class CrossFigure : FigureBase
    {
        IShape _crossLine1, _crossLine2;
        /// <summary>
        /// Two zero-length lines are created at the center, then the virtual UpdatePosition lays
        /// them out as the two bars of the cross. Both are added to the caller's list in the same
        /// order.
        /// </summary>
        public CrossFigure(Point CenterPoint, List<IShape> listToAdd, ShapeInfo pShapeInfo,Color clr, IContainer pContainer)
        {
            _crossLine1 = CreateFigureLine(CenterPoint, CenterPoint, pShapeInfo, clr, false, StaticRepository.LineWidth,pContainer);
            _crossLine2 = CreateFigureLine(CenterPoint, CenterPoint, pShapeInfo, clr, false, StaticRepository.LineWidth,pContainer);

            _shapes.Add(_crossLine1);
            _shapes.Add(_crossLine2);

            listToAdd.Add(_shapes[0]);
            listToAdd.Add(_shapes[1]);
            this.UpdatePosition(CenterPoint);
        }

        public virtual void UpdatePosition(Point CenterPoint)
        {
        }
    }

    public class LabelFigure : FigureBase
    {
        /// <summary>
        /// Owns one label shape, also appended to the caller's list.
        /// </summary>
        public LabelFigure(Color clr, List<IShape> listToAdd, IContainer pContainer)
        {
            _shapes.Add(CreateFigureLabel(clr, listToAdd, pContainer));
            listToAdd.Add(_shapes[0]);
        }

        public virtual void UpdatePosition(Point CenterPoint)
        {
        }

        public virtual void UpdateText(string value)
        {
        }
    }
}
