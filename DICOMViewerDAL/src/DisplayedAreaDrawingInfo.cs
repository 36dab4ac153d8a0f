using System.Drawing;

namespace DICOMViewerDAL
{
    /// <summary>
    /// A displayed area as its top-left corner and its size, in image pixels.
    /// </summary>
    public class DisplayedAreaDrawingInfo
    {
        public PointF StartPoint;
        public float Width;
        public float Height;
    }
}
