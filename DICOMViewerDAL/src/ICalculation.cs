using System.Drawing;
using minoVel;
using DICOMCommon;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
namespace DICOMViewerDAL
{
    public interface ICalculation
    {
        /// <summary>
        /// Image file to calculate on.
        /// </summary>
        DICOMViewerDAL.ImageFile Source { get; set; }
        /// <summary>
        /// Specific calculation type.
        /// </summary>
        DICOMViewerDAL.CalculationType MyType { get; set; }
        /// <summary>
        /// Checks if file content is available.
        /// </summary>
        bool IsAvailable { get; }
        /// <summary>
        /// Calculates density on a single given point (Hounsfield, optical, unspecified).
        /// </summary>
        /// <param name="imagePoint">Point to perform calculation on</param>
        /// <returns>Calculated density value</returns>
        double
        Calculate(PointF imagePoint);
        /// <summary>
        /// Calculates distance between two given points (Calibrated or non).
        /// </summary>
        /// <param name="pnt1">First point to perform calculation between</param>
        /// <param name="pnt2">Second point to perform calculation between</param>
        /// <returns>Calculated distance value</returns>
        double
        Calculate(PointF pnt1, PointF pnt2);
        /// <summary>
        /// Calculates angle between three given points.
        /// </summary>
        /// <param name="pnt1">First point to perform calculation between</param>
        /// <param name="pnt2">Second point to perform calculation between</param>
        /// <param name="pnt3">Third point to perform calculation between</param>
        /// <returns>Calculated angle value</returns>
        double
        Calculate(PointF pnt1, PointF pnt2, PointF pnt3);
        bool LoadCurrentDICOMObject();
    }
}
