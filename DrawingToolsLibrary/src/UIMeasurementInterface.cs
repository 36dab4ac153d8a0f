/*
 * Declares what a measurement object must provide to the drawing tools: starting and stopping,
 * reacting to drawing clicks and shape moves, recalculating, recoloring, hiding and removing its
 * shapes, and handing out its shapes and a DICOMViewerDAL.Measurement.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DrawingToolsLibrary
{
    public interface UIMeasurementInterface
    {
        void Stop();
        void Start();
        void ResetScale(double Factor);
        void UpdateShapes(Point oldMousePosition, Point newMousePosition);
        /// <summary>
        /// Implementers must assign IsLastClick before returning because it is an out parameter,
        /// while ClicksNumber and Zoom come from the caller.
        /// </summary>
        void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick);
        void OnMovingStart();
        void SetShapesColor(Color clr);
        void Calculate(bool AddPoints, double Zoom, bool FromMouseUp);
        void RemoveAllShapes();
        void SetVisibility(bool IsVisible);
        int DrawingClicksAmount { get;}
        int FrameIndex { get;}
        string FilePath { get;}
        bool InteractiveCalculation { get; set; }
        void LoadShapesToList(List<IShape> listToAdd);
        DICOMViewerDAL.Measurement GetMeasurement();
        void RemoveLabels();


    }
}
