/*
 * Creates and drives LineMeasurement objects. A drawing start adds a new measurement at the mouse
 * position, each later move drags the newest measurement's end point, and AddMeasurement rebuilds
 * one from a stored record. StaticRepository holds figure sizes shared by the measurements.
 */
using System.Collections.Generic;
using System.Linq;

namespace DrawingToolsLibrary
{
    public class LineTool : UIToolBase, UIToolInterface
    {
        public LineTool(MeasurementCommonInfo MCI, DICOMViewerDAL.AnalysisFunction pAnalysisFunction)
            : base(MCI, pAnalysisFunction)
        {
            _Measurements = new List<LineMeasurement>().OfType<UIMeasurementInterface>().ToList();
        }

        protected override void OnDrawingStart(System.Drawing.Point MousePosition)
        {
            //create the new measurement
            LineMeasurement tMeasurement = new LineMeasurement(MousePosition, this, this.MCI, myCurrentData);

            _Measurements.Add(tMeasurement);
        }

        protected override void OnDrawing(System.Drawing.Point newMousePosition)
        {
            // The measurement being drawn is the last one added by OnDrawingStart.
            LineMeasurement buildingMeasurement = _Measurements[_Measurements.Count - 1] as LineMeasurement;

            System.Drawing.PointF xyShifts = buildingMeasurement.CalculateShifts(_mousePosition, newMousePosition);

            buildingMeasurement.EndPoint.UpdatePoints(xyShifts.X, xyShifts.Y);

            // false moves only the main line and label, since the end cross and catching figures
            // are created on the second click.
            buildingMeasurement.UpdateLines(false);

            // Storing the position makes the next shift relative to this event rather than to the
            // drawing start.
            _mousePosition = newMousePosition;
        }

        public override void Calculate()
        {
        }

        protected override void AddMeasurement(DICOMViewerDAL.Measurement mes)
        {
            //create measurement

            LineMeasurement item = new LineMeasurement(mes, this, this.MCI, CurrentZoom, myCurrentData);

            _Measurements.Add(item);
        }
    }

    public static class StaticRepository
    {
        static StaticRepository()
        {
            NewMeasurementId = 0;
            LineWidth = 2;
            // The catching line (40) and squares (50) are much wider than the visible line (2),
            // giving a larger area to grab.
            CatchingLineWidth = 40;
            CatchingRectangleSize = 50;
        }

        public static int NewMeasurementId { get; set; }
        public static int LineWidth { get; set; }
        public static int CatchingLineWidth { get; set; }
        public static int CatchingRectangleSize { get; set; }
    }
}
