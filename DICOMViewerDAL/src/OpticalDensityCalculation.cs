using System.Drawing;
using System.Linq;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    public class OpticalDensityCalculation : DensityCalculation, ICalculation
    {
        public override bool IsAvailable
        {
            get { return false; }
        }

        public OpticalDensityCalculation() : base()
        {
            MyType = CalculationType.OpticalDensity;
        }
        public override double Calculate(PointF imagePoint)
        {
            double original = GetPixelData(imagePoint);
            //Calculates the Optical value of the current pixel base on interception and slope values from DICOM file
            return (original * Source.RescaleSlopeValue + Source.RescaleInterceptValue) / 1000;
        }
    }
}
