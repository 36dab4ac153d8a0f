/*
 * Interfaces implemented by the acquisition modules (the external program here, TWAIN) and by the
 * ultrasound regions module, and the delegates through which an acquisition reports its progress.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace DICOMIZERInterfaces
{
    public delegate void OnAcquisitionProcessStart(bool Success, string Message);
    public delegate void OnAcquisitionProcessEnd(bool AnyFileAcquired);
    public delegate void OnFileAcquisitionStart();
    public delegate void OnFileAcquisitionEnd(string FilePath);
    public delegate void OnFileAcquisitionError(string Message);

    /// <summary>
    /// A source of image files for a procedure. The setters are called before
    /// StartAcquisitionProcess; acquired files are written to OutputFolder and reported
    /// through the handlers.
    /// </summary>
    public interface IAcquisition
    {
        string PathToExternalExecutable { set; }
        string InputFolder { set; }
        object InputPatientInfo { set; }
        string OutputFolder { set; }
        object VideoStreamOutput { set; }

        OnAcquisitionProcessStart OnAcquisitionProcessStartHandler { get; set; }
        OnAcquisitionProcessEnd OnAcquisitionProcessEndHandler { get; set; }
        OnFileAcquisitionStart OnFileAcquisitionStartHandler { get; set; }
        OnFileAcquisitionEnd OnFileAcquisitionEndHandler { get; set; }
        OnFileAcquisitionError OnFileAcquisitionErrorHandler { get; set; }

        bool IsCamera { get; }
        int CameraResolutionX { get; }
        int CameraResolutionY { get; }
        string SourceName { get; }
        int SourcesCount { get; }

        void StartAcquisitionProcess();
        void EndAcquisitionProcess();
        void AcquireFile();
        string GetSourceName(short SourceIndex);
        bool SetImageSource(int SourceIndex, out string ErrorMessage);
        void ResizeVideoWindow(int left, int top, int width, int height);
        void RemoveImage();
        void RemoveAllImages();
    }

    /// <summary>
    /// One calibrated region of an ultrasound image (Sequence of Ultrasound Regions item).
    /// </summary>
    public interface IUSRegion
    {
        RectangleF RegionLocationValue { get; }
        bool IsTwoD { get; }
        PointF CalculateCalibratedPoint(double X, double Y);
    }

    /// <summary>
    /// Reads the ultrasound regions of a file into a table and builds the regions of one file
    /// from that table.
    /// </summary>
    public interface IUSRegions
    {
        List<IUSRegion> GetRegions(DataTable tbl, int FileID);
        void ReadRegionsToTable(DataTable tbl, object input, int FileID);
    }
}
