/*
 * Converts a stored pixel value into Hounsfield units using the image's rescale slope and
 * intercept. It reports itself available only for non-JPEG CT images that carry both values.
 */
using System.Data.Odbc;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    public class HounsfieldDensityCalculation : DensityCalculation, ICalculation
    {
        public override bool IsAvailable
        {
            get
            {
                // The rescale type must be blank or HU.
                if (Source.IsJPEG) return false;
                else return Source.RescaleIntercept != "" &&
                          Source.RescaleSlope != "" &&
                          Source.IsCT &&
                          (Source.RescaleType == "" || Source.RescaleType == "HU");
            }
        }

        public HounsfieldDensityCalculation() : base()
        {
            MyType = CalculationType.HounsfieldDensity;
        }
        public override double Calculate(PointF imagePoint)
        {
            // For example, a stored value of 1024 with slope 1 and intercept -1024 gives 0.
            double original = GetPixelData(imagePoint);
            //Calculates the Hounsfield value of the current pixel base on interception and slope values from DICOM file
            return original * Source.RescaleSlopeValue + Source.RescaleInterceptValue;
        }
    }
}
