/*
 * Bundles what every tool and measurement shares: a graphic handler created according to the
 * WinForms flag, its container, the image manipulator and the USRegionView list.
 */
using System.Collections.Generic;

namespace DrawingToolsLibrary
{
    public class MeasurementCommonInfo
    {
        private IGraphicHandler iGraphicHandler;
        /// <summary>
        /// The container is always read through the graphic handler, so it can change only with the
        /// handler.
        /// </summary>
        public IContainer iContainer{get { return iGraphicHandler.iContainer;}}
        public IGraphicHandler GraphicHandler { get { return iGraphicHandler; } }
        public DICOMViewLibrary.ImageManipulator iImageManipulator;
        public List<USRegionView> iUSRegions;
        public bool IsWinForms;

        public MeasurementCommonInfo(bool isWinForms, object ContainerSource, List<USRegionView> pUSRegion, DICOMViewLibrary.ImageManipulator pImageManipulator)
        {
            iGraphicHandler = GraphicHandlerFactory.CreateGraphicHandler(isWinForms, ContainerSource);
            iImageManipulator = pImageManipulator;
            IsWinForms = isWinForms;
            iUSRegions = pUSRegion;
        }

        /// <summary>
        /// Copies references, so the copy shares the same handler, manipulator and region list with
        /// its source.
        /// </summary>
        public MeasurementCommonInfo(MeasurementCommonInfo fromMCI)
        {
            iGraphicHandler = fromMCI.iGraphicHandler;
            iImageManipulator = fromMCI.iImageManipulator;
            IsWinForms = fromMCI.IsWinForms;
            iUSRegions = fromMCI.iUSRegions;
        }
    }
}
