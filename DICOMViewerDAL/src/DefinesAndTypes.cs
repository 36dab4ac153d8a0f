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
        Distance = CalibratedDistance,
        NonCalibratedDistance = 1,
        Distance_NotCalibrated = NonCalibratedDistance,
        US2DDistance = 2,
        Distance_USRegion = US2DDistance,
        HounsfieldDensity = 3,
        OpticalDensity_HU = HounsfieldDensity,
        OpticalDensity = 4,
        OpticalDensity_OD = OpticalDensity,
        UnspecifiedDensity = 5,
        OpticalDensity_US = UnspecifiedDensity,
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
        LocalArchive = 4,
        /// <summary>
        /// A source opened from disk by one path.
        /// </summary>
        Disk = 5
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
        Distance = MM,
        PIXELS = 1,
        Distance_NotCalibrated = PIXELS,
        HOUNSFIELD = 2,
        OpticalDensity_HU = HOUNSFIELD,
        OPTICAL_DENSITY = 3,
        OpticalDensity_OD = OPTICAL_DENSITY,
        UNSPECIFIED_DENSITY = 4,
        OpticalDensity_Unspecified = UNSPECIFIED_DENSITY,
        DEG = 5,
        Angle = DEG
    }

    /// <summary>
    /// Available measurement tools.
    /// </summary>
    public enum MeasurementTools
    {
        Distance = 0,
        Line = Distance,
        Lines = Distance,
        DistanceMeasurement = Distance,
        Density = 1,
        ROIs = Density,
        OpticalDensity = Density,
        Angle = 2,
        Angles = Angle,
        AngleTool = Angle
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
