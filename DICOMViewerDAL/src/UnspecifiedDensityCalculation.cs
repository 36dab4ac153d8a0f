/*
 * A density calculator that is never available. Its Calculate ignores the point and returns
 * _random.NextDouble() rounded to two decimal places.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DICOMIZERInterfaces;

namespace DICOMViewerDAL
{
    public class UnspecifiedDensityCalculation : DensityCalculation, ICalculation
    {
        public override bool IsAvailable
        {
            get { return false; }
        }

        public UnspecifiedDensityCalculation() : base()
        {
            MyType = CalculationType.OpticalDensity;
        }
        public override double Calculate(PointF imagePoint)
        {
            return Math.Round(_random.NextDouble(),2);
        }
    }
}
