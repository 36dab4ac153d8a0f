using DICOMCommon;
using System.Linq;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Types of calculations that can be performed on an image.
    /// </summary>
    public enum CalculationType
    {
        CalibratedDistance = 0,
        NonCalibratedDistance = 1,
        US2DDistance = 2,
        HounsfieldDensity = 3,
        OpticalDensity = 4,
        UnspecifiedDensity = 5,
        Angle = 6
    }

    /// <summary>
    /// Types of graphic objects.
    /// </summary>
    public enum GraphicObjectType
    {
        Point = 0,
        Polyline = 1,
        Circle = 2,
        Ellipse = 3,
        Interpolated = 4
    }

    /// <summary>
    /// Kinds of opened sources kept in the history.
    /// </summary>
    public enum HistoryActionType
    {
        File = 0,
        Files = 1,
        Folder = 2,
        DICOMDIR = 3,
        LocalArchive = 4
    }

    /// <summary>
    /// Periods of time to filter the history by.
    /// </summary>
    public enum HistoryPeriod
    {
        Today = 0,
        LastWeek = 1,
        LastMonth = 2,
        All = 3,
        Older = 4
    }

    /// <summary>
    /// Units of measurement results.
    /// </summary>
    public enum MeasurementSpecs
    {
        MM = 0,
        PIXELS = 1,
        HOUNSFIELD = 2,
        OPTICAL_DENSITY = 3,
        UNSPECIFIED_DENSITY = 4,
        DEG = 5
    }

    /// <summary>
    /// Available measurement tools.
    /// </summary>
    public enum MeasurementTools
    {
        Distance = 0,
        Density = 1,
        Angle = 2
    }

    /// <summary>
    /// Sources a study can be loaded from.
    /// </summary>
    public enum StudySources
    {
        FileSystem = 0,
        LocalArchive = 1,
        QueryRetrive = 2
    }
}
