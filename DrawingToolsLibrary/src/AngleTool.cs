/*
 * Models a three-point angle measurement (start, peak and end) and the tool that creates it.
 * AngleTool builds an AngleMeasurement either from the first drawing click or from a stored
 * Measurement. While the user draws, OnDrawing drags the peak after the first click and the end
 * after the second. OnDrawingClick then adds the end point, the second line and the transparent
 * catching shapes. Later, a mouse-down on a shape picks which part UpdateShapes moves, and every
 * transform redraws all figures from the points. Calculate hands zoom-independent coordinates to
 * the analysis function and shows the stored display string in a label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    public class AngleMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        public const int MAX_DRAWING = 1;
        public const int START_DRAWING = 2;
        public const int END_DRAWING = 3;

        #region members

        /// <summary>
        /// Set by MouseDownHandler from the description of the shape that was pressed, and read by
        /// UpdateShapes to decide which points a drag moves.
        /// </summary>
        private SelectedAnglePart _selectedAnglePart;

        /// <summary>
        /// Index 0, 1 and 2 of _Points, in that order. _endPoint stays null during interactive
        /// drawing until the second click, which is why GetLabelPosition and Calculate test it.
        /// </summary>
        private MeasurementPoint _startPoint;
        private MeasurementPoint _peakPoint;
        private MeasurementPoint _endPoint;

        /// <summary>
        /// Visible markers at the three points. During interactive drawing _crossPeak appears only
        /// on the second click and _crossEnd on the third, so UpdateLines null-checks them.
        /// </summary>
        private CrossFigure _crossStart;
        private CrossFigure _crossPeak;
        private CrossFigure _crossEnd;

        /// <summary>
        /// Transparent squares added to _catchingShapes. Their ShapeInfo descriptions match the
        /// "Start", "Peak" and "End" cases in MouseDownHandler. They exist only after the third
        /// click or after building from the database.
        /// </summary>
        private SquareFigure _catchingCrossStart;
        private SquareFigure _catchingCrossPeak;
        private SquareFigure _catchingCrossEnd;

        private LineFigure _firstLine;
        /// <summary>
        /// Transparent wide copies of the two lines. Their "First line" and "Second line"
        /// descriptions make MouseDownHandler select the whole angle.
        /// </summary>
        private LineFigure _catchingFirstLine;

        private LineFigure _secondLine;
        private LineFigure _catchingSecondLine;

        private LabelFigure _ValueText;

        #endregion //members

        #region props

        public MeasurementPoint StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        public MeasurementPoint PeakPoint
        {
            get { return _peakPoint; }
            set { _peakPoint = value; }
        }

        /// <summary>
        /// Read-only, because the end point is created only inside the class: on the second drawing
        /// click or in BuildFiguresFromDB.
        /// </summary>
        public MeasurementPoint EndPoint
        {
            get { return _endPoint; }
        }

        #endregion //props

        #region constructors

        /// <summary>
        /// Interactive constructor, run from AngleTool.OnDrawingStart on the first click. Start and
        /// peak both begin at the click position, so the first line has zero length until OnDrawing
        /// drags the peak away.
        /// </summary>
        public AngleMeasurement(System.Drawing.Point MousePosition, AngleTool pAngleTool, MeasurementCommonInfo MCI,ToolCurrentData pCurrentData):base(MCI,pCurrentData)
        {
            // Three clicks complete the angle: start, peak and end.
            this._DrawingClicksAmount = 3;
            _mesTool = pAngleTool;

            #region setting members

            _startPoint = new MeasurementPoint(MousePosition, this.MCI.iImageManipulator);
            _Points.Add(_startPoint);

            _peakPoint = new MeasurementPoint(MousePosition, this.MCI.iImageManipulator);
            _Points.Add(_peakPoint);

            _firstLine = this.MCI.GraphicHandler.CreateLine(MousePosition, MousePosition, _shapes, new ShapeInfo("First line",pAngleTool,System.Drawing.Color.Yellow), System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);
            _crossStart = this.MCI.GraphicHandler.CreateCross(MousePosition,  _shapes, new ShapeInfo("Start",_mesTool,System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

            _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);
            // The label sits 5 px right of and 20 px above the peak, because GetLabelPosition
            // cannot yet be used: it reads _DBMeasurement.DisplayString once an end point exists.
            _ValueText.UpdatePosition(new System.Drawing.Point(_peakPoint.RealPoint.X + 5, _peakPoint.RealPoint.Y - 20));
            #endregion //setting members

            this.InteractiveCalculation = true;
        }

        /// <summary>
        /// Constructor for a stored measurement. The body positions the label from _peakPoint and
        /// calls UpdateLines, so the points and figures must already be set by the time it runs.
        /// </summary>
        public AngleMeasurement(Measurement mes, AngleTool pAngleTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData) :
            base(MCI, mes,pAngleTool, Zoom,pCurrentData)
        {
            _DrawingClicksAmount = 3;

            _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);
            _ValueText.UpdatePosition(GetLabelPosition());

            this.InteractiveCalculation = true;

            _ValueText.SetVisibility(true);

            // Passing true also aligns the catching shapes and crosses with the current points.
            this.UpdateLines(true);
        }

        #endregion //constructors     

        #region methods

        /// <summary>
        /// By default the label sits 5 px right of and 10 px above the peak. When the end exists
        /// and the peak is left of the start, two cases apply. If the peak is also left of the end,
        /// the label moves left by 10 px per display-string character: a peak at (100,50) with a
        /// 5-character string gives (50,40). Otherwise it moves to 20 px above the peak.
        /// </summary>
        private System.Drawing.Point GetLabelPosition()
        {
            int XLabelPoss = _peakPoint.RealPoint.X + 5;
            int YLabelPoss = _peakPoint.RealPoint.Y - 10;
            if (_endPoint != null)
            {
                if (_peakPoint.RealPoint.X < _startPoint.RealPoint.X)
                {
                    if (_peakPoint.RealPoint.X < _endPoint.RealPoint.X)
                        XLabelPoss = _peakPoint.RealPoint.X - _DBMeasurement.DisplayString.Length * 10;
                    else
                        YLabelPoss = _peakPoint.RealPoint.Y - 20;
                }
            }

            return new System.Drawing.Point(XLabelPoss, YLabelPoss);
        }

        /// <summary>
        /// Needs at least three stored points; with fewer, nothing is built and every figure field
        /// stays null. Points 0, 1 and 2 become start, peak and end.
        /// </summary>
        protected override void BuildFiguresFromDB(Measurement mes)
        {
            if (_Points != null && _Points.Count > 2)
            {
                _startPoint = _Points[0];
                _peakPoint = _Points[1];
                _endPoint = _Points[2];

                _firstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _shapes, new ShapeInfo("First line", _mesTool, System.Drawing.Color.Yellow), System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);
                _catchingFirstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _catchingShapes, new ShapeInfo("First line", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                // Index 0 is this catching line only if _catchingShapes was empty before; likewise
                // index 1 below is the second catching line.
                _catchingShapes[0].Enabled = true;

                _secondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _shapes, new ShapeInfo("Second line", _mesTool, System.Drawing.Color.Yellow), System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);
                _catchingSecondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Second line", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[1].Enabled = true;

                _crossStart = MCI.GraphicHandler.CreateCross(_startPoint.RealPoint, _shapes, new ShapeInfo("Start", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);
                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Start", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                _crossPeak = MCI.GraphicHandler.CreateCross(_peakPoint.RealPoint, _shapes, new ShapeInfo("Peak", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);
                _catchingCrossPeak = MCI.GraphicHandler.CreateSquare(_peakPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Peak", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                _crossEnd = MCI.GraphicHandler.CreateCross(_endPoint.RealPoint, _shapes, new ShapeInfo("End", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);
                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("End", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
            }
        }

        /// <summary>
        /// The base call recomputes the points for the new scale; UpdateLines(true) then moves
        /// every figure to the new RealPoint values. SetFlipRotate, Shift and Zoom below follow the
        /// same pattern.
        /// </summary>
        public override void ResetScale(double Factor)
        {
            base.ResetScale(Factor);
            this.UpdateLines(true);
        }

        public override void SetFlipRotate()
        {
            base.SetFlipRotate();
            this.UpdateLines(true);
        }

        /// <summary>
        /// Takes only the label's shapes out of the container; the label figure keeps its own shape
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
            this.UpdateLines(true);
        }

        public override void Zoom(double Zoom)
        {
            base.Zoom(Zoom);
            this.UpdateLines(true);
        }

        /// <summary>
        /// The screen-space mouse delta is converted by CalculateShifts before moving points.
        /// Dragging a line (AllShapes) moves all three points by the same amount, which translates
        /// the angle without changing it. A drag on a single point reshapes the angle.
        /// </summary>
        public override void UpdateShapes(System.Drawing.Point oldMousePosition, System.Drawing.Point newMousePosition)
        {
            System.Drawing.PointF shifts = this.CalculateShifts(oldMousePosition, newMousePosition);
            double realShiftX = shifts.X;
            double realShiftY = shifts.Y;
            bool updateLines = true;
            
            switch (_selectedAnglePart)
            {
                             
                case SelectedAnglePart.StartPoint:
                    _startPoint.UpdatePoints(realShiftX, realShiftY);                   
                    break;

                case SelectedAnglePart.PeakPoint:
                    _peakPoint.UpdatePoints(realShiftX, realShiftY);                   
                    break;

                case SelectedAnglePart.AllShapes:
                    _startPoint.UpdatePoints(realShiftX, realShiftY);
                    _endPoint.UpdatePoints(realShiftX, realShiftY);
                    _peakPoint.UpdatePoints(realShiftX, realShiftY);
                    break;

                case SelectedAnglePart.EndPoint:
                    _endPoint.UpdatePoints(realShiftX,realShiftY);
                    break;

                    
            }

            if (updateLines)
                this.UpdateLines(true);
           
        }

        /// <summary>
        /// With AllLines false, as AngleTool.OnDrawing uses during the drag, only the two visible
        /// lines and the label follow the points. With true, the catching shapes and crosses are
        /// moved too, each only if it has been created. The second line exists only from the second
        /// click on, and it is created together with _endPoint.
        /// </summary>
        public void UpdateLines(bool AllLines)
        {
            _firstLine.UpdatePosition(_startPoint.RealPoint, _peakPoint.RealPoint);
            if (_secondLine != null)
                _secondLine.UpdatePosition(_peakPoint.RealPoint, _endPoint.RealPoint);

            _ValueText.UpdatePosition(GetLabelPosition());

            if (!AllLines)
                return;

            if (_catchingFirstLine != null) _catchingFirstLine.UpdatePosition(_startPoint.RealPoint, _peakPoint.RealPoint);
            if (_catchingSecondLine != null) _catchingSecondLine.UpdatePosition(_peakPoint.RealPoint, _endPoint.RealPoint);

            if (_catchingCrossStart != null) _catchingCrossStart.UpdatePosition(_startPoint.RealPoint);
            if (_catchingCrossPeak != null) _catchingCrossPeak.UpdatePosition(_peakPoint.RealPoint);
            if (_catchingCrossEnd != null) _catchingCrossEnd.UpdatePosition(_endPoint.RealPoint);

            if (_crossStart != null) _crossStart.UpdatePosition(_startPoint.RealPoint);
            if (_crossPeak != null) _crossPeak.UpdatePosition(_peakPoint.RealPoint);
            if (_crossEnd != null) _crossEnd.UpdatePosition(_endPoint.RealPoint);               
            
        }

        /// <summary>
        /// Click 2 fixes the peak where OnDrawing dragged it. It creates the end point at the same
        /// spot, so OnDrawing can drag it next, together with the second line and the peak cross.
        /// Click 3 adds the end cross and all catching shapes, and only then does the angle become
        /// hit-testable. The base call runs last and sets IsLastClick.
        /// </summary>
        public override void  OnDrawingClick( System.Drawing.Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
 	        if(ClicksNumber ==2) // second line
            {
                _endPoint = new MeasurementPoint(MousePosition, MCI.iImageManipulator);
                _Points.Add(_endPoint);

                _secondLine = MCI.GraphicHandler.CreateLine(MousePosition, MousePosition, _shapes, new ShapeInfo("Second line", _mesTool, System.Drawing.Color.Yellow), System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);
                _crossPeak = MCI.GraphicHandler.CreateCross(MousePosition, _shapes, new ShapeInfo("Peak", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);
            }
            else if(ClicksNumber == 3)
            {

                _crossEnd = MCI.GraphicHandler.CreateCross(MousePosition,  _shapes, new ShapeInfo("End",_mesTool,System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

                #region create catching lines

                _catchingFirstLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _peakPoint.RealPoint, _catchingShapes, new ShapeInfo("First line", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[0].Enabled = true;

                _catchingSecondLine = MCI.GraphicHandler.CreateLine(_peakPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Second line", _mesTool, System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[1].Enabled = true;

                //catching crosses
                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Start", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
                _catchingCrossPeak = MCI.GraphicHandler.CreateSquare(_peakPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("Peak", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes, new ShapeInfo("End", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                #endregion //create catching lines

            }

            UpdateLines(true);
            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out IsLastClick);
        }

        /// <summary>
        /// Strings match the ShapeInfo descriptions given to the figures. Pressing either line
        /// selects the whole angle. Any other description leaves the previous selection unchanged.
        /// </summary>
        protected override void MouseDownHandler(string senderDesc)
        {
 	        switch(senderDesc)
            {
                case "First line":                
                case "Second line":                
                    _selectedAnglePart = SelectedAnglePart.AllShapes;
                    break;

                case "Start":
                    _selectedAnglePart = SelectedAnglePart.StartPoint;
                    break;

                case "Peak":
                    _selectedAnglePart = SelectedAnglePart.PeakPoint;
                    break;

                case "End":
                    _selectedAnglePart = SelectedAnglePart.EndPoint;
		            break;
            }
        }

        /// <summary>
        /// Does nothing until the end point exists. When AddPoints is false, the three stored
        /// points are overwritten in place, so _DBMeasurement.Points must already hold at least
        /// three entries. Each coordinate is the absolute point divided by zoom; for example,
        /// absolute X 300 at zoom 2 is stored as 150.
        /// </summary>
        public override void Calculate(bool AddPoints,double Zoom,bool FromMouseUp)
        {
            if (_endPoint == null)
                return;
            

            BeforeSave(AddPoints, Zoom);
            if (!AddPoints)
            {
                _DBMeasurement.Points[0].X = _startPoint.AbsolutePoint.X/Zoom;
                _DBMeasurement.Points[0].Y = _startPoint.AbsolutePoint.Y/ Zoom;

                _DBMeasurement.Points[1].X = _peakPoint.AbsolutePoint.X/ Zoom;
                _DBMeasurement.Points[1].Y = _peakPoint.AbsolutePoint.Y/ Zoom;

                _DBMeasurement.Points[2].X = _endPoint.AbsolutePoint.X/ Zoom;
                _DBMeasurement.Points[2].Y = _endPoint.AbsolutePoint.Y/ Zoom;
            }

            System.Drawing.PointF realStartPoint = new System.Drawing.PointF(_startPoint.AbsolutePoint.X / (float)Zoom, _startPoint.AbsolutePoint.Y / (float)Zoom);
            System.Drawing.PointF realPeakPoint = new System.Drawing.PointF(_peakPoint.AbsolutePoint.X / (float)Zoom, _peakPoint.AbsolutePoint.Y / (float)Zoom);
            System.Drawing.PointF realEndPoint = new System.Drawing.PointF(_endPoint.AbsolutePoint.X / (float)Zoom, _endPoint.AbsolutePoint.Y / (float)Zoom);
            // The analysis function gets start, peak and end in that order, all independent of
            // zoom. Its value is stored under the result's spec ID, and the label then shows the
            // measurement's display string.
            CalculationResult result = myCurrentData.myAnalysisFunction.Calculate(realStartPoint, realPeakPoint, realEndPoint);

            _DBMeasurement.AddValue((int)result.spec.MeasurementSpecID, result.Value);
            _ValueText.UpdateText(_DBMeasurement.DisplayString);
            
        }

    #endregion //methods


    }

    public class AngleTool : UIToolBase , UIToolInterface
    {
        public AngleTool(MeasurementCommonInfo MCI, AnalysisFunction pAnalysisFunction)
            : base(MCI, pAnalysisFunction)
        {
            // Starts the tool with an empty List<UIMeasurementInterface>.
            this._Measurements = new List<AngleMeasurement>().OfType<UIMeasurementInterface>().ToList<UIMeasurementInterface>();            
                       
        }

        #region UIToolInterface Members

        protected override void OnDrawingStart(System.Drawing.Point MousePosition)
        {
            // The measurement is appended, so the last list entry is always the one being drawn,
            // and OnDrawing relies on this.
            AngleMeasurement  mes = new AngleMeasurement(MousePosition, this, MCI,myCurrentData);
            _Measurements.Add(mes);
        }       

        /// <summary>
        /// Moves the point that is still open: the peak after one click, the end after two. Passing
        /// false to UpdateLines skips the catching shapes, which are not built until the third
        /// click. The stored mouse position makes the next call compute only the incremental delta.
        /// </summary>
        protected override void OnDrawing(System.Drawing.Point newMousePosition)
        {            
            AngleMeasurement mes = _Measurements[_Measurements.Count - 1] as AngleMeasurement;
            System.Drawing.PointF shifts = mes.CalculateShifts(_mousePosition, newMousePosition);
            double realShiftX = shifts.X;
            double realShiftY = shifts.Y;
                 
                        
            if(_DrawingClicksCounter == 1)
            {
                mes.PeakPoint.UpdatePoints(realShiftX, realShiftY);
            }
            else if(_DrawingClicksCounter == 2)
            {
                mes.EndPoint.UpdatePoints(realShiftX, realShiftY);
            }

            mes.UpdateLines(false);

            this._mousePosition = newMousePosition;
        }       
        #endregion

        public override void Calculate()
        {
        }

        protected override void AddMeasurement(Measurement mes)
        {
            // Rebuilds a saved measurement at the tool's current zoom.
            AngleMeasurement addedMes = new AngleMeasurement(mes, this, MCI, CurrentZoom,myCurrentData);
            _Measurements.Add(addedMes);
        }
    }
}
