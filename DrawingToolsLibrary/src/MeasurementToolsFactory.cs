using System;
using DICOMViewerDAL;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// Delegate to the function that will be called after a mouse up event is handled.
    /// </summary>
    public delegate void OnMouseUp();

    /// <summary>
    /// Includes the measurement tools supported by this library.
    /// </summary>
    public static class UIToolFactory
    {

        /// <summary>
        /// Creates and returns the tool requested.
        /// </summary>
        /// <param name="toolID"></param>
        /// <param name="MCI"></param>
        /// <param name="pAnalysisFunction"></param>
        /// <returns></returns>
        public static UIToolInterface CreateUITool(DICOMViewerDAL.MeasurementTools toolID, MeasurementCommonInfo MCI, DICOMViewerDAL.AnalysisFunction pAnalysisFunction)
        {
            UIToolInterface tool = null;
            switch (toolID)
            {
                case MeasurementTools.Line:
                    tool = new LineTool(MCI, pAnalysisFunction);
                    break;
                case MeasurementTools.Density:
                    tool = new DensityTool(MCI, pAnalysisFunction);
                    break;
                case MeasurementTools.Angle:
                    tool = new AngleTool(MCI, pAnalysisFunction);
                    break;
            }
            return tool;
        }
    }
}
