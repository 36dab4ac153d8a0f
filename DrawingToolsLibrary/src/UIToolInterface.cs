/*
 * Declares a drawing tool that turns mouse down, move and up events on an image into measurements,
 * exposing the selected and entered measurements plus drawing, moving and click-state flags.
 * SetFileInfo supplies the image file, a relation value, a USRegionView list, a start point and a
 * zoom, while SetFrame and DisplayFrameGraphics work by frame index. Study-level methods refresh
 * or drop the measurements of a DICOMViewerDAL.Study.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public interface UIToolInterface
    {
        OnMouseUp OnMouseUpHandler { get; set; }
        UIMeasurementInterface SelectedMeasurement { get; set; }
        UIMeasurementInterface EnteredMeasurement { get; set; }
        bool IsLastClick { get; set; }
        bool IsFirstClick { get; set; }
        bool IsUpFromMoving { get; set; }
        float CurrentZoom { get;}
        bool IsDrawing { get;}
        bool IsMoving { get;}
        bool CalculateOnMove { get; set; }

        void Start();
        void Stop();
        void RefreshStudyMeasurements(DICOMViewerDAL.Study st);
        void RemoveMeasurementsFromMemory(DICOMViewerDAL.Study st);
        void SetFileInfo(DICOMViewerDAL.ImageFile img, float Relation, List<USRegionView> _USRegions, Point startPnt, double pCurrentImageZoom);
        void SetFrame(int pFrameNo);
        /// <summary>
        /// MouseDown and MouseUp each return a DICOMViewerDAL.Measurement, so callers receive
        /// measurement results directly from pointer events, whereas MouseMove returns nothing.
        /// </summary>
        DICOMViewerDAL.Measurement MouseDown(Point MousePosition);
        DICOMViewerDAL.Measurement MouseUp(Point MousePosition);
        void MouseMove(Point MousePosition);
        void ResetScale();
        void ClearAll();
        void HideAll();
        void DeleteHiglightedMeasurement();
        void Calculate();
        bool DeleteMeasurementFromView(DICOMViewerDAL.Measurement mes);
        DICOMViewerDAL.AnalysisFunction GetAnalysisFunction();
        UIMeasurementInterface GetLastMeasurement();
        void InterruptDrawing();
        void DisplayFrameGraphics(int pFrameIndex);

    }
}
