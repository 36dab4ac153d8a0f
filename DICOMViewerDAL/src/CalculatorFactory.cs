/*
 * Maps a CalculationType value to a fresh instance of the matching calculation class on each call.
 * The result is returned through the ICalculation interface, so callers never handle the concrete
 * type.
 */
namespace DICOMViewerDAL
{
    public static class CalculatorFactory
    {
        public static ICalculation CreateCalculator(CalculationType cType)
        {
            // This stays null for any CalculationType value without a case below, so callers
            // receive null for that type.
            ICalculation c = null;

            switch (cType)
            {
                case CalculationType.CalibratedDistance:
                    c = new CalibratedDistanceCalculation();
                    break;
                case CalculationType.US2DDistance:
                    c = new US2DDistanceCalculation();
                    break;
                case CalculationType.NonCalibratedDistance:
                    c = new NonCalibratedDistanceCalculation();
                    break;
                case CalculationType.HounsfieldDensity:
                    c = new HounsfieldDensityCalculation();
                    break;
                case CalculationType.OpticalDensity:
                    c = new OpticalDensityCalculation();
                    break;
                case CalculationType.UnspecifiedDensity:
                    c = new UnspecifiedDensityCalculation();
                    break;
                case CalculationType.Angle:
                    c = new AngleCalculation();
                    break;
            }

            return c;
        }
    }

}
