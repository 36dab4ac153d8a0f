using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Services the host program hands to the library. Ultrasound regions are read into the
    /// catalogue and given to images only while USRegionsAvailable is true, and then through
    /// USRegionsHandler.
    /// </summary>
    public static class Functions
    {
        public static bool USRegionsAvailable { get; set; }
        public static IUSRegions USRegionsHandler { get; set; }
    }
}
