using System;
using System.Drawing;
using DICOMIZERInterfaces;
using DICOMViewLibrary;
using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// This class contains a view of the US Regions so they can be displayed.
    /// </summary>
    public class USRegionView
    {

        #region Members

            /// <summary>
            /// The UR Region as it is displayed.
            /// </summary>
            private RectangleF _bounds;

            /// <summary>
            /// The UR Region as it is displayed - with margins.
            /// </summary>
            private RectangleF _boundsWithMargins;

            /// <summary>
            /// The Image Manipulator which is used by the Displayer class of the measurements. 
            /// </summary>
            private ImageManipulator _ImageManipulator;

            /// <summary>
            /// The US Region to be viewed.
            /// </summary>
            private IUSRegion _reg;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the UR Region as it is displayed.
        /// </summary>
        public RectangleF RegionPixelArea
        {
            get { return _bounds; }
        }

        /// <summary>
        /// Gets the UR Region as it is displayed - with margins.
        /// </summary>
        public RectangleF RegionPixelAreaWithMargins
        {
            get { return _boundsWithMargins; }
        }

        /// <summary>
        /// Gets the US Region of the object.
        /// </summary>
        public IUSRegion USRegion
        {
            get { return _reg; }
        }
        #endregion

        #region Constructor and related methods

        /// <summary>
        /// Constructor reserved for US regions viewing.
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="imgMan"></param>
        public USRegionView(IUSRegion reg, ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
            _reg = reg;
            SetArea();
        }

        /// <summary>
        /// Sets the area within which one can catch the region - depending on the current zoom state.
        /// </summary>
        public void SetArea()
        {
            #region Setting the rectangle properties

            Point startPoint = new Point(_ImageManipulator.StartPoint.X + (int)Math.Round(_reg.RegionLocationValue.X * _ImageManipulator.CurrentRelation, 0),
                                            _ImageManipulator.StartPoint.Y + (int)Math.Round(_reg.RegionLocationValue.Y * _ImageManipulator.CurrentRelation, 0));
            Point endPoint = new Point(startPoint.X + (int)Math.Round((_reg.RegionLocationValue.Width) * _ImageManipulator.CurrentRelation, 0),
                                        startPoint.Y + (int)Math.Round((_reg.RegionLocationValue.Height * _ImageManipulator.CurrentRelation), 0));

            int width = endPoint.X - startPoint.X;
            int height = endPoint.Y - startPoint.Y;

            int margin = StaticRepository.CatchingRectangleSize / 2;

            #endregion Setting the rectangle properties

            _bounds = new RectangleF(startPoint.X, startPoint.Y, width, height);
            _boundsWithMargins = new RectangleF(startPoint.X - margin, startPoint.Y - margin, width + 2 * margin, height + 2 * margin);
        }
        #endregion
    }
}
