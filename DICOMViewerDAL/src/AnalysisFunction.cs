/*
 * Pairs a named analysis function with a measurement tool, an image type and an ICalculation that
 * does the math. Callers pass an image to SetFileInfo, which hands it to the calculator and asks
 * it to load its data, then call a Calculate overload with one, two or three points. Each overload
 * forwards the points to the calculator and wraps the number in a CalculationResult. IsAvailable
 * is read straight from the calculator.
 */
using System.Data.SqlClient;
using System.Drawing;
using System.Xml.Serialization;
using DICOMCommon;
using System.Data.Odbc;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    public class CalculationResult
    {
        public double Value;
        public DBMeasurementSpec spec;
    }
    public class AnalysisFunction
    {
        public int ID { get; set; }
        public DBMeasurementTool Measurement_Tool { get; set; }
        public string Name { get; set; }
        public string ImageType { get; set; }
        public bool IsAvailable
        {
            get
            {
                return _Calculator.IsAvailable;
            }
        }
        private ICalculation _Calculator;
        public AnalysisFunction(int AfId, DBMeasurementTool tool, string AFName, string AFImageType, ICalculation pCalculator)
        {
            ID = AfId;
            Measurement_Tool = tool;
            Name = AFName;
            ImageType = AFImageType;
            _Calculator = pCalculator;
        }
        public void SetFileInfo(ImageFile img)
        {
            _Calculator.Source = img;
            // The load result is not acted on, so the source stays set whether or not loading
            // succeeds.
            if (!_Calculator.LoadCurrentDICOMObject())
            {
            }
        }
        public bool IsValidForImageType(string pImageType)
        {
            // This is an exact, case-sensitive string match.
            return ImageType == pImageType;
        }
        public CalculationResult Calculate(PointF pnt1, PointF pnt2, PointF pnt3)
        {
            CalculationResult CResult = new CalculationResult();
            CResult.Value = _Calculator.Calculate(pnt1, pnt2, pnt3);
            // Every overload tags its result with the tool's first spec.
            CResult.spec = Measurement_Tool.Specs[0];
            return CResult;
        }
        public CalculationResult Calculate(PointF pnt1, PointF pnt2)
        {
            CalculationResult CResult = new CalculationResult();
            CResult.Value = _Calculator.Calculate(pnt1, pnt2);
            CResult.spec = Measurement_Tool.Specs[0];
            return CResult;
        }
        public CalculationResult Calculate(PointF imagePoint)
        {
            CalculationResult CResult = new CalculationResult();
            CResult.Value = _Calculator.Calculate(imagePoint);
            CResult.spec = Measurement_Tool.Specs[0];
            return CResult;
        }
    }
}
