/*
 * Models a single-point measurement: a cross, a transparent catching square and a value label
 * placed 2 px right of and 15 px above the point. One click completes it. Every move, zoom, shift,
 * scale or flip recomputes the point and then repositions all three figures. Calculate converts
 * the point to zoom-independent coordinates, reads the current frame and asks the analysis
 * function for the value. If any step throws, the label shows "N/A". DensityTool creates
 * measurements on a drawing click or from stored data, and hands move starts to the selected
 * measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    public class DensityMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        #region members

        /// <summary>
        /// Index 0 of _Points and the only point this measurement has.
        /// </summary>
        private MeasurementPoint _crossPoint;

        private CrossFigure _cross;
        private SquareFigure _catchingCross;

        private LabelFigure _ValueText;
        private Random _random = new Random();
        #endregion //members

     
        #region props

        public MeasurementPoint CrossPoint
        {
            get { return _crossPoint; }
        }
        #endregion //props

        #region construct

        /// <summary>
        /// Interactive constructor. A single click completes the measurement, so the cross,
        /// catching square and label are all created right away.
        /// </summary>
        public DensityMeasurement(System.Drawing.Point MousePosition, DensityTool pDensityTool, MeasurementCommonInfo MCI,ToolCurrentData pCurrentData):base(MCI,pCurrentData)
        {            
            this._DrawingClicksAmount = 1;
            _mesTool = pDensityTool;

            _crossPoint = new MeasurementPoint(MousePosition, this.MCI.iImageManipulator);
            _Points.Add(_crossPoint);

            _cross = this.MCI.GraphicHandler.CreateCross(_crossPoint.RealPoint, _shapes, new ShapeInfo("Main", pDensityTool, System.Drawing.Color.Yellow), System.Drawing.Color.Violet);
            _catchingCross = this.MCI.GraphicHandler.CreateSquare(_crossPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Main", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);
                // Label offset example: a point at (100,100) puts the label at (102,85).
                _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
            
            
            
        }

        /// <summary>
        /// The body reads _crossPoint, so the point must already be set from the stored data when
        /// it runs.
        /// </summary>
        public DensityMeasurement(Measurement mes, DensityTool pDensityTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData) :   
            base(MCI, mes,pDensityTool, Zoom,pCurrentData)
        {
            _DrawingClicksAmount = 1;

            _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);
            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

        #endregion


        #region methods

        /// <summary>
        /// Needs at least one stored point and uses only the first; otherwise no figures are built
        /// and the figure fields stay null.
        /// </summary>
        protected override void BuildFiguresFromDB(Measurement mes)
        {
            if (_Points != null && _Points.Count > 0)
            {
                _crossPoint = _Points[0];

                _cross = MCI.GraphicHandler.CreateCross(_crossPoint.RealPoint, _shapes, new ShapeInfo("Main", _mesTool, System.Drawing.Color.Yellow), System.Drawing.Color.Violet);
                _catchingCross = MCI.GraphicHandler.CreateSquare(_crossPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Main", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
                // Index 0 is this catching square only if _catchingShapes was empty before.
                _catchingShapes[0].Enabled = true;
            }
        }

        /// <summary>
        /// The base call recomputes RealPoint, and the three figures are then moved to it.
        /// SetFlipRotate, Shift, Zoom and UpdateShapes repeat this pattern.
        /// </summary>
        public override void ResetScale(double Factor)
        {
            base.ResetScale(Factor);
            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

        public override void SetFlipRotate()
        {
            base.SetFlipRotate();
            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);
            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

        /// <summary>
        /// Takes only the label's shapes out of the container; the label figure keeps its shape
        /// list.
        /// </summary>
        public override void RemoveLabels()
        {
            foreach (IShape shp in _ValueText.Shapes)
                MCI.iContainer.RemoveChild(shp);
        }

        public override void Shift(double ShiftX, double ShiftY)
        {
            base.Shift(ShiftX, ShiftY);
            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);

            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X+2, _crossPoint.RealPoint.Y-15));
        }

        public override void Zoom(double Zoom)
        {
            base.Zoom(Zoom);
            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);

            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X + 2, _crossPoint.RealPoint.Y - 15));
        }

        public override void OnDrawingClick(System.Drawing.Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out IsLastClick);
        }

        /// <summary>
        /// When AddPoints is false, the first stored point is overwritten with the absolute point
        /// divided by zoom, so _DBMeasurement.Points must hold at least one entry.
        /// </summary>
        public override void Calculate(bool AddPoints, double Zoom,bool FromMouseUp)
        {
            BeforeSave(AddPoints,Zoom);

            if(!AddPoints)
            {
                _DBMeasurement.Points[0].X = _crossPoint.AbsolutePoint.X/ Zoom;
                _DBMeasurement.Points[0].Y = _crossPoint.AbsolutePoint.Y / Zoom;
            }

            System.Drawing.PointF realPoint = new System.Drawing.PointF(_crossPoint.AbsolutePoint.X / (float)Zoom, _crossPoint.AbsolutePoint.Y / (float)Zoom);

            try
            {
                System.Drawing.Bitmap CurrentFrame = MCI.iImageManipulator.GetCurrentFrameBitmap();
                // The coordinates are rounded with Math.Round's default to-even mode, so 10.5
                // becomes 10. GetPixel throws when the rounded point lies outside the frame, and
                // that ends in the catch below.
                Color curColor = CurrentFrame.GetPixel((int)System.Math.Round(realPoint.X, 0), (int)System.Math.Round(realPoint.Y, 0));
                CalculationResult result = myCurrentData.myAnalysisFunction.Calculate(realPoint);

                _DBMeasurement.AddValue((int)result.spec.MeasurementSpecID, result.Value);
                _ValueText.UpdateText(_DBMeasurement.DisplayString);
            }
            catch(Exception)
            {
                // Any exception from reading the frame, calculating or storing the value leaves
                // the stored value unchanged and shows "N/A".
                _ValueText.UpdateText("N/A");
            }
        }

        /// <summary>
        /// The whole measurement is one point, so any drag moves it regardless of which shape was
        /// pressed.
        /// </summary>
        public override void UpdateShapes(System.Drawing.Point oldMousePosition, System.Drawing.Point newMousePosition)
        {
            System.Drawing.PointF shifts = this.CalculateShifts(oldMousePosition, newMousePosition);

            _crossPoint.UpdatePoints(shifts.X, shifts.Y);
            _cross.UpdatePosition(_crossPoint.RealPoint);
            _catchingCross.UpdatePosition(_crossPoint.RealPoint);            
            _ValueText.UpdatePosition(new System.Drawing.Point(_crossPoint.RealPoint.X+2, _crossPoint.RealPoint.Y-15));
        }
        #endregion //methods
    }

    public class DensityTool : UIToolBase, UIToolInterface
    {
        public DensityTool(MeasurementCommonInfo MCI, AnalysisFunction pAnalysisFunction)
            : base(MCI, pAnalysisFunction)
        {
            this._Measurements = new List<DensityMeasurement>().OfType<UIMeasurementInterface>().ToList<UIMeasurementInterface>();
        }

        #region UIToolInterface Members

        protected override void OnDrawingStart(System.Drawing.Point MousePosition)
        {
            DensityMeasurement mes = new DensityMeasurement(MousePosition, this, MCI,myCurrentData);
            this._Measurements.Add(mes);
        }

        public override void Calculate()
        {
        }

        protected override void OnMovingStart()
        {
            // Forwards the move start to the measurement currently selected in the tool.
            _selectedMes.OnMovingStart();
        }

        #endregion

        protected override void AddMeasurement(Measurement mes)
        {
            // Rebuilds a saved measurement at the tool's current zoom.
            DensityMeasurement addedMes = new DensityMeasurement(mes, this, MCI, CurrentZoom,myCurrentData);
            _Measurements.Add(addedMes);
        }
    }
}
