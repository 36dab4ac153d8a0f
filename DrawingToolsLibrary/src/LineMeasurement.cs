/*
 * Models a two-point line measurement on an image. It holds the start and end points, the visible
 * figures (line, two crosses, value label) in _shapes, and the transparent "catching" figures (a
 * wide line and two squares) in _catchingShapes that take mouse hits. A measurement drawn with the
 * mouse starts with both points at the first click and only the line, start cross and label; the
 * end cross and catching figures are added on the second click in OnDrawingClick. A stored
 * measurement gets all its figures from BuildFiguresFromDB. Dragging runs MouseDownHandler to
 * record the grabbed part, then UpdateShapes to move points and call UpdateLines; Calculate turns
 * the points into a stored value and label text.
 */
using System.Linq;

namespace DrawingToolsLibrary  
{
    public class LineMeasurement : UIMeasurementBase, UIMeasurementInterface
    {
        #region Properties

        /// <summary>
        /// Set by MouseDownHandler from the description of the shape that was hit, and read by
        /// UpdateShapes to decide which points move.
        /// </summary>
        private SelectedLinePart _selectedLinePart;

        private MeasurementPoint _startPoint;
        private MeasurementPoint _endPoint;

        private CrossFigure _crossStart;
        private CrossFigure _crossEnd;

        /// <summary>
        /// Transparent squares of StaticRepository.CatchingRectangleSize on the two end points;
        /// their descriptions "Start" and "End" make a hit on them select that end for dragging.
        /// </summary>
        private SquareFigure _catchingCrossStart;
        private SquareFigure _catchingCrossEnd;

        private LineFigure _line;
        /// <summary>
        /// Transparent line CatchingLineWidth wide that follows the main line; its "Main line"
        /// description makes a hit anywhere along it move the whole measurement.
        /// </summary>
        private LineFigure _catchingLine;

        public MeasurementPoint StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        public MeasurementPoint EndPoint
        {
            get { return _endPoint; }
        }

        private LabelFigure _ValueText;

        #endregion Properties

        #region Constructors

        //We create a line with 2 points that are defined on MouseMove and MouseDown events form main Form

        public LineMeasurement(System.Drawing.Point MousePosition, LineTool pLineTool, MeasurementCommonInfo MCI, ToolCurrentData pCurrentData)
            : base(MCI, pCurrentData)
        {
            // Two clicks finish drawing: the first creates this object and the second adds the end
            // figures in OnDrawingClick.
            _DrawingClicksAmount = 2;
            _mesTool = pLineTool;
            // Both points start at the click position, so the line has zero length until the tool
            // moves the end point on mouse moves.
            _startPoint = new MeasurementPoint(MousePosition, this.MCI.iImageManipulator);
            _Points.Add(_startPoint);
            _endPoint = new MeasurementPoint(MousePosition, this.MCI.iImageManipulator);
            _Points.Add(_endPoint);
            _line = this.MCI.GraphicHandler.CreateLine(MousePosition, MousePosition, _shapes, new ShapeInfo("Main line", pLineTool,
                                                                                                            System.Drawing.Color.Yellow),
                                                        System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);

            _crossStart = this.MCI.GraphicHandler.CreateCross(_startPoint.RealPoint, _shapes, new ShapeInfo("Start", _mesTool,
                                                        System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

            _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);

            // The label sits 5 pixels right of and 20 above the end point, so an end at (100, 200)
            // puts it at (105, 180); UpdateLines keeps the same offset.
            _ValueText.UpdatePosition(new System.Drawing.Point(_endPoint.RealPoint.X + 5, _endPoint.RealPoint.Y - 20));

            InteractiveCalculation = true;
        }

        #endregion Constructors

        #region From DB

        //construct measurement from DB    
        public LineMeasurement(DICOMViewerDAL.Measurement mes, LineTool pLineTool, MeasurementCommonInfo MCI, double Zoom, ToolCurrentData pCurrentData)
            : base(MCI, mes, pLineTool, Zoom, pCurrentData)
        {
            // The body reads _endPoint and, through UpdateLines, every figure, so the points and
            // figures must already exist when it runs; in this class only BuildFiguresFromDB sets
            // them for a stored measurement.
            _DrawingClicksAmount = 2;

            _ValueText = this.MCI.GraphicHandler.CreateLabel(System.Drawing.Color.Cyan, _shapes);

            _ValueText.UpdatePosition(new System.Drawing.Point(_endPoint.RealPoint.X + 5, _endPoint.RealPoint.Y - 20));

            InteractiveCalculation = true;

            _ValueText.SetVisibility(true);

            UpdateLines(true);
        }

        protected override void BuildFiguresFromDB(DICOMViewerDAL.Measurement mes)
        {
            // Needs at least two stored points; with fewer, no points or figures are created and
            // those fields stay null.
            if (_Points != null && _Points.Count > 1)
            {
                _startPoint = _Points[0];
                _endPoint = _Points[1];

                _line = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _endPoint.RealPoint, _shapes, new ShapeInfo("Main line", _mesTool,
                                            System.Drawing.Color.Yellow), System.Drawing.Color.YellowGreen, true, StaticRepository.LineWidth);

                _catchingLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Main line", _mesTool,
                                            System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                // Only the first catching shape is enabled, which is the catching line when
                // _catchingShapes was empty before this method.
                _catchingShapes[0].Enabled = true;

                _crossStart = MCI.GraphicHandler.CreateCross(_startPoint.RealPoint, _shapes, new ShapeInfo("Start", _mesTool,
                                        System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes,
                                new ShapeInfo("Start", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                _crossEnd = MCI.GraphicHandler.CreateCross(_endPoint.RealPoint, _shapes, new ShapeInfo("End", _mesTool,
                                                System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes,
                                                new ShapeInfo("End", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
            }
        }
        
        #endregion From DB

        #region Override methodes

        /// <summary>
        /// After the base class applies the change, every figure, catching ones included, is moved
        /// to the points' current RealPoint; SetFlipRotate, Shift and Zoom follow the same pattern.
        /// </summary>
        public override void ResetScale(double Factor)
        {
            base.ResetScale(Factor);

            UpdateLines(true);
        }

        public override void SetFlipRotate()
        {
            base.SetFlipRotate();

            UpdateLines(true);
        }

        /// <summary>
        /// Removes only the label's shapes from the container; the line and crosses stay.
        /// </summary>
        public override void RemoveLabels()
        {
            foreach (IShape sh in _ValueText.Shapes)
            {
                MCI.iContainer.RemoveChild(sh);
            }
        }

        public override void Shift(double ShiftX, double ShiftY)
        {
            base.Shift(ShiftX, ShiftY);

            UpdateLines(true);
        }

        public override void Zoom(double Zoom)
        {
            base.Zoom(Zoom);
            
            UpdateLines(true);
        }

        #endregion Override methodes

        public override void UpdateShapes(System.Drawing.Point oldMousePosition, System.Drawing.Point newMousePosition)
        {
            //updating start and end points and re-building lines

            System.Drawing.PointF xyShifts = CalculateShifts(oldMousePosition, newMousePosition);
            double XShift = xyShifts.X; double YShift = xyShifts.Y;
            bool RecreateCrosses = true;
            // Start or End moves a single point, while Middle moves both by the same shift, which
            // translates the line without changing its length.
            switch (_selectedLinePart)
            {
                case SelectedLinePart.Start:
                    _startPoint.UpdatePoints(XShift, YShift);
                    break;
                case SelectedLinePart.Middle:
                    _startPoint.UpdatePoints(XShift, YShift);
                    _endPoint.UpdatePoints(XShift, YShift);
                    break;
                case SelectedLinePart.End:
                    _endPoint.UpdatePoints(XShift, YShift);
                    break;
            }
            if (RecreateCrosses) UpdateLines(true);
        }

        /// <summary>
        /// Moves the main line and the label on every call. With AllLines false it stops there,
        /// which the tool relies on while the end point is still being dragged out and the end
        /// cross and catching squares do not yet exist. With true it also moves the catching line
        /// if created, the catching squares and both crosses, so those figures must exist.
        /// </summary>
        public void UpdateLines(bool AllLines)
        {
            _line.UpdatePosition(_startPoint.RealPoint, _endPoint.RealPoint);

            _ValueText.UpdatePosition(new System.Drawing.Point(_endPoint.RealPoint.X + 5, _endPoint.RealPoint.Y - 20));

            if (!AllLines)
                return;

            if (_catchingLine != null)
                _catchingLine.UpdatePosition(_startPoint.RealPoint, _endPoint.RealPoint);

            _catchingCrossStart.UpdatePosition(_startPoint.RealPoint);
            _catchingCrossEnd.UpdatePosition(_endPoint.RealPoint);

            _crossStart.UpdatePosition(_startPoint.RealPoint);
            _crossEnd.UpdatePosition(_endPoint.RealPoint);
        }

        public override void OnDrawingClick(System.Drawing.Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            // The second click ends drawing, so the end cross and catching figures are created at
            // the final points and the finished line can be grabbed.
            if (ClicksNumber == 2)
            {
                _catchingLine = MCI.GraphicHandler.CreateLine(_startPoint.RealPoint, _endPoint.RealPoint, _catchingShapes, new ShapeInfo("Main line", _mesTool,
                                            System.Drawing.Color.Orange), System.Drawing.Color.Transparent, false, StaticRepository.CatchingLineWidth);
                _catchingShapes[0].Enabled = true;

                _crossEnd = MCI.GraphicHandler.CreateCross(_endPoint.RealPoint, _shapes, new ShapeInfo("End", _mesTool,
                                                System.Drawing.Color.Orange), System.Drawing.Color.YellowGreen);

                _catchingCrossStart = MCI.GraphicHandler.CreateSquare(_startPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes,
                                                new ShapeInfo("Start", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);
                _catchingCrossEnd = MCI.GraphicHandler.CreateSquare(_endPoint.RealPoint, System.Drawing.Color.Transparent, _catchingShapes,
                                                new ShapeInfo("End", _mesTool, System.Drawing.Color.Transparent), StaticRepository.CatchingRectangleSize);

                UpdateLines(true);
            }
            // The base class then processes the click and sets IsLastClick.
            base.OnDrawingClick(MousePosition, ClicksNumber, Zoom, out IsLastClick);
        }

        /// <summary>
        /// The hit shape's description chooses the part: "Main line" drags the whole line, "Start"
        /// the start point, and any other description, such as "End", the end point.
        /// </summary>
        protected override void MouseDownHandler(string senderDesc)
        {
            if (senderDesc == "Main line")
            {
                _selectedLinePart = SelectedLinePart.Middle;
            }
            else if (senderDesc == "Start")
            {
                _selectedLinePart = SelectedLinePart.Start;
            }
            else
            {
                _selectedLinePart = SelectedLinePart.End;
            }
        }

        public override void Calculate(bool AddPoints, double Zoom, bool FromMouseUp)
        {
            // BeforeSave runs first with the same flag; the code below indexes Points[0] and
            // Points[1], so the stored measurement must hold two points.
            BeforeSave(AddPoints, Zoom);

            // With the flag false the stored points are overwritten in unzoomed coordinates: an
            // absolute point of (300, -150) at zoom 2 is saved as (150, -75).
            if (!AddPoints)
            {
                //Updating points
                _DBMeasurement.Points[0].X = _startPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[0].Y = _startPoint.AbsolutePoint.Y / Zoom;
                _DBMeasurement.Points[1].X = _endPoint.AbsolutePoint.X / Zoom;
                _DBMeasurement.Points[1].Y = _endPoint.AbsolutePoint.Y / Zoom;
            }
            // The calculation gets the same unzoomed coordinates as floats.
            System.Drawing.PointF p1 = new System.Drawing.PointF(_startPoint.AbsolutePoint.X / (float)Zoom, _startPoint.AbsolutePoint.Y / (float)Zoom);
            System.Drawing.PointF p2 = new System.Drawing.PointF(_endPoint.AbsolutePoint.X / (float)Zoom, _endPoint.AbsolutePoint.Y / (float)Zoom);

            DICOMViewerDAL.CalculationResult res = myCurrentData.myAnalysisFunction.Calculate(p1, p2);
            // The value is stored under the spec ID returned with the result, and the label then
            // shows the measurement's display string.
            _DBMeasurement.AddValue((int)res.spec.MeasurementSpecID, res.Value);

            _ValueText.UpdateText(_DBMeasurement.DisplayString);
        }
    }
}
