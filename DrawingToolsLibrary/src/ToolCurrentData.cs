/*
 * Holds a tool's analysis function together with the identifiers, file path and frame of the image
 * being shown.
 */
namespace DrawingToolsLibrary
{
    public class ToolCurrentData
    {
        public DICOMViewerDAL.AnalysisFunction myAnalysisFunction;

        public string currentPatientID;
        public string currentStudyUID;
        public string currentSeriesUID;
        public string currentSOPInstanceUID;
        public string currentSOPClassUID;

        public string currentFilePath;
        public int currentFrameNo;

        public ToolCurrentData(DICOMViewerDAL.AnalysisFunction pAnalysisFunction)
        {
            myAnalysisFunction = pAnalysisFunction;
            // Text fields start as empty strings and the frame at 0, so none is null before it is
            // set.
            currentFilePath = "";
            currentFrameNo = 0;
            currentSeriesUID = "";
            currentSOPInstanceUID = "";
            currentSOPClassUID = "";
            currentPatientID = "";
            currentStudyUID = "";
        }
    }
}
