using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DrawingToolsLibrary
{
    /// <summary>
    /// The base class for all the measurements of all types.
    /// </summary>
    public class UIMeasurementBase : UIMeasurementInterface
    {
        #region Members
        /// <summary>
        /// The amount of drawing clicks needed to finish the drawing of the measurement.
        /// </summary>
        protected int _DrawingClicksAmount;

        /// <summary>
        /// The information of the currently opened image.
        /// </summary>
        protected ToolCurrentData myCurrentData;

        /// <summary>
        /// The tool that owns the measurement.
        /// </summary>
        protected UIToolInterface _mesTool;

        /// <summary>
        /// The common information used by the measurements.
        /// </summary>
        protected MeasurementCommonInfo MCI;

        /// <summary>
        /// The points of the measurement.
        /// </summary>
        protected List<MeasurementPoint> _Points;

        /// <summary>
        /// The measurement object as it is kept in the database.
        /// </summary>
        protected DICOMViewerDAL.Measurement _DBMeasurement = null;

        /// <summary>
        /// The shapes of the measurement.
        /// </summary>
        protected List<IShape> _shapes = new List<IShape>();

        /// <summary>
        /// The shapes that catch the mouse events of the measurement.
        /// </summary>
        protected List<IShape> _catchingShapes = new List<IShape>();

        /// <summary>
        /// Indicates if any measurement is currently being drawn.
        /// </summary>
        public static bool IsAnyDrawing = false;

        /// <summary>
        /// Indicates if the mouse cursor is currently over any measurement.
        /// </summary>
        public static bool IsAnyEntered = false;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the amount of drawing clicks needed to finish the drawing of the measurement.
        /// </summary>
        public int DrawingClicksAmount
        {
            get { return _DrawingClicksAmount; }
        }

        /// <summary>
        /// Gets the frame index of the measurement.
        /// </summary>
        public int FrameIndex
        {
            get { return _DBMeasurement.FrameNo; }
        }

        /// <summary>
        /// Gets the file path of the measurement.
        /// </summary>
        public string FilePath
        {
            get { return _DBMeasurement.FilePath; }
        }

        /// <summary>
        /// Indicates if the measurement is calculated while it is being drawn.
        /// </summary>
        public bool InteractiveCalculation { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public UIMeasurementBase()
        {
            InteractiveCalculation = false;
        }

        /// <summary>
        /// Constructor based on the provided toolCurrentData, which includes the opened image information.
        /// </summary>
        /// <param name="pMCI"></param>
        /// <param name="pCurrentData"></param>
        public UIMeasurementBase(MeasurementCommonInfo pMCI, ToolCurrentData pCurrentData)
        {
            this.myCurrentData = pCurrentData;
            MCI = new MeasurementCommonInfo(pMCI);

            _Points = new List<MeasurementPoint>();
            _DBMeasurement = new DICOMViewerDAL.Measurement(myCurrentData.myAnalysisFunction,
                                        myCurrentData.currentFilePath,
                                        myCurrentData.currentPatientID,
                                        myCurrentData.currentStudyUID,
                                        myCurrentData.currentSeriesUID,
                                        myCurrentData.currentSOPInstanceUID,
                                        myCurrentData.currentSOPClassUID,
                                        myCurrentData.currentFrameNo);
            InteractiveCalculation = false;
            IsAnyDrawing = true;
        }

        /// <summary>
        /// Constructor based on the DICOMViewerDAL.Measurement object (used when recreating saved measurements).
        /// </summary>
        /// <param name="pMCI"></param>
        /// <param name="mes"></param>
        /// <param name="tl"></param>
        /// <param name="Zoom"></param>
        /// <param name="pCurrentData"></param>
        public UIMeasurementBase(MeasurementCommonInfo pMCI, DICOMViewerDAL.Measurement mes, UIToolInterface tl, double Zoom, ToolCurrentData pCurrentData)
        {
            this.myCurrentData = pCurrentData;
            InteractiveCalculation = false;
            OnDBConstructor(pMCI, mes, tl, Zoom);
        }

        /// <summary>
        /// Returns the DICOMViewerDAL.Measurement object of the measurement.
        /// </summary>
        /// <returns></returns>
        public DICOMViewerDAL.Measurement GetMeasurement()
        {
            return _DBMeasurement;
        }

        /// <summary>
        /// Stops the events of the measurement and disables its catching shapes.
        /// </summary>
        public void Stop()
        {
            SetShapeEvents(false);
            foreach (IShape shape in _catchingShapes)
                shape.Enabled = false;
        }

        /// <summary>
        /// Starts the events of the measurement and enables its catching shapes.
        /// </summary>
        public void Start()
        {
            SetShapeEvents(true);
            foreach (IShape shape in _catchingShapes)
                shape.Enabled = true;
        }

        /// <summary>
        /// Fills the object related parameters from the DICOMViewerDAL.Measurement.
        /// </summary>
        /// <param name="pMCI"></param>
        /// <param name="mes"></param>
        /// <param name="tl"></param>
        /// <param name="Zoom"></param>
        protected void OnDBConstructor(MeasurementCommonInfo pMCI, DICOMViewerDAL.Measurement mes, UIToolInterface tl, double Zoom)
        {
            MCI = new MeasurementCommonInfo(pMCI);

            _Points = new List<MeasurementPoint>();
            foreach (DICOMViewerDAL.DBMeasurementPoint point in mes.Points)
                _Points.Add(new MeasurementPoint(point.X * Zoom, point.Y * Zoom, pMCI.iImageManipulator));

            _DBMeasurement = mes;
            _mesTool = tl;
            BuildFiguresFromDB(mes);

            SetShapeEvents(true);

            _DBMeasurement.HR_Minus = mes.HR_Minus;
            _DBMeasurement.HR = mes.HR;
            _DBMeasurement.HR_Minus = mes.HR_Minus;
        }

        /// <summary>
        /// Updates the DICOMViewerDAL.Measurement object before saving it to the database.
        /// </summary>
        /// <param name="AddPoints"></param>
        /// <param name="Zoom"></param>
        protected void BeforeSave(bool AddPoints, double Zoom)
        {
            if (AddPoints || _DBMeasurement.Points.Count == 0)
            {
                _DBMeasurement.Points.Clear();
                foreach (MeasurementPoint mesPoint in _Points)
                    _DBMeasurement.AddPoint(mesPoint.AbsolutePoint.X / Zoom, mesPoint.AbsolutePoint.Y / Zoom);
            }
            _DBMeasurement.Values.Clear();
            _DBMeasurement.Changed = true;
        }

        /// <summary>
        /// Builds the shapes of the measurement from the DICOMViewerDAL.Measurement.
        /// </summary>
        /// <param name="mes"></param>
        protected virtual void BuildFiguresFromDB(DICOMViewerDAL.Measurement mes) { }
        #endregion

        #region Scale/Shift Related Methods
        /// <summary>
        /// Resets the scale of the measurement points by the given factor.
        /// </summary>
        /// <param name="Factor"></param>
        public virtual void ResetScale(double Factor)
        {
            foreach (MeasurementPoint mesPoint in _Points)
                mesPoint.ResetScale(Factor);
        }

        /// <summary>
        /// Updates the real points of the measurement after a flip or rotate operation.
        /// </summary>
        public virtual void SetFlipRotate()
        {
            foreach (MeasurementPoint mesPoint in _Points)
                mesPoint.SetRealPointByAbsolute();
        }

        /// <summary>
        /// Shifts the points of the measurement.
        /// </summary>
        /// <param name="ShiftX"></param>
        /// <param name="ShiftY"></param>
        public virtual void Shift(double ShiftX, double ShiftY)
        {
            foreach (MeasurementPoint mesPoint in _Points)
                mesPoint.UpdatePoints(ShiftX, ShiftY);
        }

        /// <summary>
        /// Zooms the points of the measurement.
        /// </summary>
        /// <param name="Zoom"></param>
        public virtual void Zoom(double Zoom)
        {
            foreach (MeasurementPoint mesPoint in _Points)
            {
                mesPoint.AbsolutePoint.X = (int)(mesPoint.AbsolutePoint.X * Zoom);
                mesPoint.AbsolutePoint.Y = (int)(mesPoint.AbsolutePoint.Y * Zoom);
                mesPoint.RealPoint.X = (int)(mesPoint.RealPoint.X * Zoom);
                mesPoint.RealPoint.Y = (int)(mesPoint.RealPoint.Y * Zoom);
            }
        }

        /// <summary>
        /// Updates the shapes of the measurement while it is being dragged.
        /// </summary>
        /// <param name="oldMousePosition"></param>
        /// <param name="newMousePosition"></param>
        public virtual void UpdateShapes(Point oldMousePosition, Point newMousePosition) { }

        /// <summary>
        /// Calculates the shifts between the two mouse positions according to the current flip and rotate state.
        /// </summary>
        /// <param name="oldMousePosition"></param>
        /// <param name="newMousePosition"></param>
        /// <returns></returns>
        public PointF CalculateShifts(Point oldMousePosition, Point newMousePosition)
        {
            Point adjustedPoint = DICOMViewLibrary.DisplayParameters.AdjustPoint(oldMousePosition, newMousePosition,
                                        MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally,
                                        MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically,
                                        MCI.iImageManipulator.CurrentDisplayParameters.Rotate);
            double shiftX = adjustedPoint.X - oldMousePosition.X;
            double shiftY = adjustedPoint.Y - oldMousePosition.Y;
            return new PointF((float)shiftX, (float)shiftY);
        }
        #endregion

        #region Handling Mouse Up/Down/Drag/Enter/Leave Events

        /// <summary>
        /// Defines the actions that will be done when the mouse begins a dragging operation on one of the shapes of the measurement (delegate to) .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void onMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (((sender as IShape).Tag as ShapeInfo).ShowHand)
            {
                _mesTool.SelectedMeasurement = this;

                string Desc = ((sender as IShape).Tag as ShapeInfo).Description;

                MouseDownHandler(Desc);

                if (this.MCI.IsWinForms)
                {
                    Point shapePoint = (sender as IShape).GetPoint();
                    _mesTool.MouseDown(new Point(shapePoint.X + e.X, shapePoint.Y + e.Y));
                }
            }
        }

        /// <summary>
        /// Defines the actions that will be done when the mouse moves one of the shapes of the measurement (delegate to) - WinForms only.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void onMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.MCI.IsWinForms && _mesTool.IsMoving)
            {
                Point shapePoint = (sender as IShape).GetPoint();
                _mesTool.MouseMove(new Point(shapePoint.X + e.X, shapePoint.Y + e.Y));
            }
        }

        /// <summary>
        /// Defines the actions that will be done when the mouse releases a dragging operation on one of the shapes of the measurement (delegate to) - WinForms only.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void onMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.MCI.IsWinForms)
            {
                Point shapePoint = (sender as IShape).GetPoint();
                _mesTool.MouseUp(new Point(shapePoint.X + e.X, shapePoint.Y + e.Y));
            }
        }

        /// <summary>
        /// Defines the actions that will be done when the mouse cursor enters one of the shapes of the measurement (delegate to).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void onMouseEnter(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (sender is IShape)
            {
                if ((sender as IShape).Tag != null)
                {
                    SetShapesColorToEntered(((sender as IShape).Tag as ShapeInfo).Description);
                    if (((sender as IShape).Tag as ShapeInfo).ShowHand)
                        (sender as IShape).SetCursorHand(true);
                }
                else
                {
                    SetShapesColor(Color.Yellow);
                    (sender as IShape).SetCursorHand(true);
                }
                IsAnyEntered = true;
                _mesTool.EnteredMeasurement = this;
            }
        }

        /// <summary>
        /// Defines the actions that will be done when the mouse cursor leaves one of the shapes of the measurement (delegate to).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void onMouseLeave(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (sender is IShape)
            {
                if (this.MCI.IsWinForms && _mesTool.IsMoving)
                {
                    _mesTool.MouseUp((sender as IShape).GetPoint());
                }
                SetShapesColor(System.Drawing.Color.Violet);
                (sender as IShape).SetCursorHand(false);
                IsAnyEntered = false;
                _mesTool.EnteredMeasurement = null;
            }
        }

        /// <summary>
        /// Defines the actions that will be done on a mouse press event on one of the shapes by the measurement - mouse down handling.
        /// </summary>
        /// <param name="senderDesc"></param>
        protected virtual void MouseDownHandler(string senderDesc)
        {}
        #endregion

        #region Drawing/Stop/Start Related Methods

        /// <summary>
        /// Handles a drawing click and checks whether it is the last one.
        /// </summary>
        /// <param name="MousePosition"></param>
        /// <param name="ClicksNumber"></param>
        /// <param name="Zoom"></param>
        /// <param name="IsLastClick"></param>
        public virtual void OnDrawingClick(Point MousePosition, int ClicksNumber, double Zoom, out bool IsLastClick)
        {
            IsLastClick = (ClicksNumber == DrawingClicksAmount);
            if (IsLastClick)
                DrawingEndHandling(Zoom);
        }

        /// <summary>
        /// Defines the actions that will be done when a moving operation of the measurement starts.
        /// </summary>
        public virtual void OnMovingStart() { }

        /// <summary>
        /// Called after the last drawing click to wrap up the drawing operation.
        /// </summary>
        /// <param name="Zoom"></param>
        protected void DrawingEndHandling(double Zoom)
        {
            SetShapeEvents(true);
            UIMeasurementBase.IsAnyDrawing = false;
            Calculate(true, Zoom, false);
        }

        /// <summary>
        /// Defines the actions that will be done on a mouse press event by the measurement - general handling.
        /// </summary>
        /// <param name="AttachEvents"></param>
        public void SetShapeEvents(bool AttachEvents)
        {
            ShapeInfo shapeInfo = null;
            foreach (IShape shape in _catchingShapes)
            {
                if (shape.Tag != null)
                {
                    shapeInfo = shape.Tag as ShapeInfo;
                    if (!shapeInfo.Description.Contains("Guide"))
                    {
                        // Reset the events
                        shape.MouseEnter = null;
                        if (!MCI.IsWinForms)
                            shape.MouseLeave = null;

                        shape.MouseDown = null;
                        if (this.MCI.IsWinForms)
                        {
                            shape.MouseMove = new ToolsMouseEventHandler(this.onMouseMove);
                            shape.MouseUp = new ToolsMouseEventHandler(this.onMouseUp);
                        }

                        if (AttachEvents)
                        {
                            shape.MouseEnter = new ToolsMouseEventHandler(this.onMouseEnter);
                            shape.MouseLeave = new ToolsMouseEventHandler(this.onMouseLeave);
                            shape.MouseDown = new ToolsMouseEventHandler(this.onMouseDown);
                            if (this.MCI.IsWinForms)
                            {
                                shape.MouseMove = null;
                                shape.MouseUp = null;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Calculate Methods
        /// <summary>
        /// Calculates the values of the measurement.
        /// </summary>
        /// <param name="AddPoints"></param>
        /// <param name="Zoom"></param>
        /// <param name="FromMouseUp"></param>
        public virtual void Calculate(bool AddPoints, double Zoom, bool FromMouseUp) { }

        /// <summary>
        /// Calculates the values of the measurement while it is being drawn.
        /// </summary>
        /// <param name="Zoom"></param>
        public virtual void InteractiveCalculate(double Zoom) { }
        #endregion

        #region Shapes Related Methods
        /// <summary>
        /// Removes all the shapes and labels of the measurement from the container.
        /// </summary>
        public void RemoveAllShapes()
        {
            foreach (IShape shape in _shapes)
                MCI.iContainer.RemoveChild(shape);
            foreach (IShape shape in _catchingShapes)
                MCI.iContainer.RemoveChild(shape);
            RemoveLabels();
        }

        /// <summary>
        /// Removes the labels of the measurement.
        /// </summary>
        public virtual void RemoveLabels() { }

        /// <summary>
        /// Sets the color of all the tagged shapes of the measurement.
        /// </summary>
        /// <param name="clr"></param>
        public void SetShapesColor(Color clr)
        {
            foreach (IShape shape in _shapes)
            {
                if (shape.Tag != null)
                    shape.SetColor(clr);
            }
        }

        /// <summary>
        /// Sets the visibility of all the shapes of the measurement.
        /// </summary>
        /// <param name="IsVisible"></param>
        public virtual void SetVisibility(bool IsVisible)
        {
            foreach (IShape shape in _shapes)
                shape.SetVisibility(IsVisible);
            foreach (IShape shape in _catchingShapes)
                shape.SetVisibility(IsVisible);
        }

        /// <summary>
        /// Sets the entered color to the shapes with the given description and yellow to the others.
        /// </summary>
        /// <param name="Desc"></param>
        public void SetShapesColorToEntered(string Desc)
        {
            ShapeInfo shapeInfo = null;
            foreach (IShape shape in _shapes)
            {
                if (shape.Tag != null)
                {
                    shapeInfo = shape.Tag as ShapeInfo;
                    if (shapeInfo.Description == Desc)
                        shape.SetColor(shapeInfo.EnteredColor);
                    else
                        shape.SetColor(Color.Yellow);
                }
            }
        }

        /// <summary>
        /// Adds the shapes of the measurement to the given list.
        /// </summary>
        /// <param name="listToAdd"></param>
        public void LoadShapesToList(List<IShape> listToAdd)
        {
            foreach (IShape shape in _shapes)
                listToAdd.Add(shape);
        }
        #endregion
    }

    #region DrawingTool - Base Class for ALL DrawingTools

    /// <summary>
    /// The base class for all the drawing tools of all types.
    /// </summary>
    public class UIToolBase : UIToolInterface
    {
        #region Private Members

        /// <summary>
        /// The information of the currently opened image.
        /// </summary>
        protected ToolCurrentData myCurrentData;

        /// <summary>
        /// The common information used by the measurements.
        /// </summary>
        protected MeasurementCommonInfo MCI;

        /// <summary>
        /// The current Zoom for the display.
        /// </summary>
        private float _CurrentZoom;

        /// <summary>
        /// Indicates if the last drawing click was performed.
        /// </summary>
        private bool _IsLastClick = false;

        /// <summary>
        /// Indicates if the drawing click is the first click after a re-draw was performed.
        /// </summary>
        private bool _IsFirstClick = true;

        /// <summary>
        /// The current width of the Picture box in which the image is displayed.
        /// </summary>
        private int _CurrentWidth;

        /// <summary>
        /// Indicates if the mouse is up after a moving operation was performed on one of the shapes.
        /// </summary>
        private bool _IsUpFromMoving;

        /// <summary>
        /// A list of all the measurements that were already drawn on the screen.
        /// </summary>
        protected List<UIMeasurementInterface> _Measurements;

        /// <summary>
        /// The amount of mouse clicks performed for the specific tool.
        /// </summary>
        protected int _DrawingClicksCounter;

        /// <summary>
        /// The position of the mouse - used for calculating shifts and such operations.
        /// </summary>
        protected Point _mousePosition = new Point(-1, -1);

        /// <summary>
        /// The current image zoom.
        /// </summary>
        private double _CurrentImageZoom = 1;

        /// <summary>
        /// The start point of the current image (in absolute location).
        /// </summary>
        protected Point _CurrentStartPoint;

        /// <summary>
        /// The horizontal flip of the current image.
        /// </summary>
        protected bool FlipHorizontally = false;

        /// <summary>
        /// The vertical flip of the current image.
        /// </summary>
        protected bool FlipVertically = false;

        /// <summary>
        /// The rotation state of the current image.
        /// </summary>
        protected int Rotate = 0;

        /// <summary>
        /// The currently selected measurement (measurement that is being moved).
        /// </summary>
        protected UIMeasurementInterface _selectedMes = null;

        /// <summary>
        /// The currently highlighted measurement (measurement that the mouse is over).
        /// </summary>
        protected UIMeasurementInterface _enteredMes = null;

        /// <summary>
        /// Indicates if the selected measurement should be calculated while it's being dragged.
        /// </summary>
        protected bool _CalculateOnMove = true;

        /// <summary>
        /// The delegate to the methal that should be called on a mouse up handling.
        /// </summary>
        private OnMouseUp _OnMouseUp;
        #endregion

        #region Properties
        /// <summary>
        /// Indicates if the mouse is up after a moving operation was performed on one of the shapes.
        /// </summary>
        public bool IsUpFromMoving
        {
            get { return _IsUpFromMoving; }
            set { _IsUpFromMoving = value; }
        }

        
        /// <summary>
        /// Gets the current zoom.
        /// </summary>
        public float CurrentZoom
        {
            get { return _CurrentZoom; }
        }

        /// <summary>
        /// Gets or sets the selected (being dragged) measurement.
        /// </summary>
        public UIMeasurementInterface SelectedMeasurement
        {
            get { return _selectedMes; }
            set { _selectedMes = value; }
        }

        /// <summary>
        /// Gets or sets the measurement that the mouse cursor is stopped over.
        /// </summary>
        public UIMeasurementInterface EnteredMeasurement
        {
            get { return _enteredMes; }
            set { _enteredMes = value; }
        }

        /// <summary>
        /// Indicates if a measurement is being dragged.
        /// </summary>
        public bool IsMoving
        {
            get { return _selectedMes != null; }
        }

        /// <summary>
        /// Determines if the intermediate measurements should be performed while the measurement is being dragged.
        /// </summary>
        public bool CalculateOnMove
        {
            set { _CalculateOnMove = value; }
            get { return _CalculateOnMove; }
        }

        /// <summary>
        /// Indicates if the tool is currently drawing - the drawing started but is not finished.
        /// </summary>
        public bool IsDrawing
        {
            get { return _DrawingClicksCounter > -1; }
        }

        /// <summary>
        /// Indicates if the user is performing the last drawing click in the measurements's drawing.
        /// </summary>
        public bool IsLastClick
        {
            set { _IsLastClick = value; }
            get { return _IsLastClick; }
        }

        /// <summary>
        /// Indicates if the user is performing the first drawing click in the measurements's drawing.
        /// </summary>
        public bool IsFirstClick
        {
            set { _IsFirstClick = value; }
            get { return _IsFirstClick; }
        }

        /// <summary>
        /// Gets or sets the delegate to the methal that should be called on a mouse up handling.
        /// </summary>
        public OnMouseUp OnMouseUpHandler
        {
            get { return _OnMouseUp; }
            set { _OnMouseUp = value; }
        }

        /// <summary>
        /// Returns the analysis function of the tool.
        /// </summary>
        /// <returns></returns>
        public DICOMViewerDAL.AnalysisFunction GetAnalysisFunction()
        {
            return myCurrentData.myAnalysisFunction;
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor - create a new tool and sets its currentZoom.
        /// </summary>
        /// <param name="pMCI"></param>
        /// <param name="iAnalysisFunction"></param>
        public UIToolBase(MeasurementCommonInfo pMCI, DICOMViewerDAL.AnalysisFunction iAnalysisFunction)
        {
            myCurrentData = new ToolCurrentData(iAnalysisFunction);
            MCI = pMCI;
            if (MCI != null && MCI.iImageManipulator != null)
                _CurrentZoom = MCI.iImageManipulator.CurrentRelation;

            _DrawingClicksCounter = -1;
        }
        #endregion
        #region Mouse Up / Down Methods
        /// <summary>
        /// The handling for the mouse down event - called when the user presses the mouse button.
        /// </summary>
        /// <param name="MousePosition"></param>
        public DICOMViewerDAL.Measurement MouseDown(System.Drawing.Point MousePosition)
        {
            DICOMViewerDAL.Measurement mes = null;
            _mousePosition = MousePosition;

            if (IsMoving)
            {
                (_selectedMes as UIMeasurementBase).SetShapeEvents(false);
                OnMovingStart();
            }
            else 
            {
                if (!IsDrawing)
                {
                    _DrawingClicksCounter = 0;
                    _IsFirstClick = true;
                    OnDrawingStart(MousePosition);
                    mes = _Measurements[_Measurements.Count - 1].GetMeasurement();
                    mes.tempID = ++StaticRepository.NewMeasurementId;
                }
            }

            return mes;
        }

        /// <summary>
        /// Defines the actions that will be done when a moving operation of a measurement starts.
        /// </summary>
        protected virtual void OnMovingStart() { }

        /// <summary>
        /// The handling for the mouse move event - called when the user drags the mouse over the display.
        /// </summary>
        /// <param name="MousePosition"></param>
        public void MouseMove(System.Drawing.Point MousePosition)
        {
            if (IsMoving)
            {
                _selectedMes.UpdateShapes(_mousePosition, MousePosition);
                if (_CalculateOnMove)
                    _selectedMes.Calculate(false, _CurrentZoom * MCI.iImageManipulator.CurrentDisplayParameters.Zoom, false);
                _mousePosition = MousePosition;
            }
            else if (IsDrawing)
            {
                OnDrawing(MousePosition);
                UIMeasurementInterface mes = _Measurements[_Measurements.Count - 1];
                if (mes.InteractiveCalculation)
                    mes.Calculate(false, _CurrentZoom * _CurrentImageZoom, false);
            }
        }

        /// <summary>
        /// The handling for the mouse up event - called when the user releases the mouse button.
        /// </summary>
        /// <param name="MousePosition"></param>
        public DICOMViewerDAL.Measurement MouseUp(Point MousePosition)
        {
            if (IsMoving)
            {
                _IsUpFromMoving = true;
                _selectedMes.Calculate(false, _CurrentZoom * _CurrentImageZoom, true);
                UIMeasurementBase mes = _selectedMes as UIMeasurementBase;
                mes.SetShapeEvents(true);
                mes.SetShapesColor(Color.Violet);
                DICOMViewerDAL.Measurement dbMes = _selectedMes.GetMeasurement();
                _selectedMes = null;
                _mousePosition.X = _mousePosition.Y = -1;

                if (_OnMouseUp != null) 
                    _OnMouseUp();

                return dbMes;
            }
            else
            {
                _IsUpFromMoving = false;
                if (IsDrawing)
                {
                    UIMeasurementInterface mes = _Measurements[_Measurements.Count - 1];
                    if (DrawingIsValid(MousePosition))
                    {
                        _IsFirstClick = (_DrawingClicksCounter == 0);
                        _DrawingClicksCounter = _DrawingClicksCounter + 1;

                        _IsLastClick = false;
                        mes.OnDrawingClick(MousePosition, _DrawingClicksCounter, _CurrentZoom * MCI.iImageManipulator.CurrentDisplayParameters.Zoom, out _IsLastClick);

                        if (_IsLastClick)
                        {
                            _DrawingClicksCounter = -1;
                        }
                    }
                }

                if (_OnMouseUp != null) 
                    _OnMouseUp();

                return null;
            }
        }
        #endregion

        #region Operation - Drawing/Moving/Deleting
        /// <summary>
        /// Determines whether the drawing (originally in the ToolManager - e.g. Filtering Ellipse no too small etc).
        /// </summary>
        /// <param name="MousePosition"></param>
        /// <returns>*Always true - derived classes may overdride this</returns>
        public virtual bool DrawingIsValid(System.Drawing.Point MousePosition) { return true; }

        /// <summary>
        /// Defines the actions that will be done when the drawing of the measurement is started.
        /// </summary>
        /// <param name="MousePosition"></param>
        protected virtual void OnDrawingStart(Point MousePosition) {}
        
        
        /// <summary>
        /// Defines the actions that will be done when the mouse dragged over the display while drawing.
        /// </summary>
        /// <param name="newMousePosition"></param>
        protected virtual void OnDrawing(Point newMousePosition) {}

        /// <summary>
        /// Creates a new DBMeasurement Object and updates all the needed members .
        /// </summary>
        /// <param name="mes">The DBMeasurement to add.</param>
        protected virtual void AddMeasurement(DICOMViewerDAL.Measurement mes) { }

        /// <summary>
        /// Deletes the currently entered measurement.
        /// </summary>
        public void DeleteHiglightedMeasurement()
        {
            if (EnteredMeasurement != null)
                DeleteMeasurementFromView(EnteredMeasurement.GetMeasurement());
        }
        #endregion

        #region Measurement Related
        /// <summary>
        /// Returns the last measurement that was added.
        /// </summary>
        public UIMeasurementInterface GetLastMeasurement()
        {
            if (_Measurements.Count > 0)
                return _Measurements[_Measurements.Count - 1];
            else
                return null;
        }

        /// <summary>
        /// Deletes the selected measurement from the _Measurements list of our tool.
        /// </summary>
        /// <param name="mes"></param>
        /// <returns></returns>
        public bool DeleteMeasurementFromView(DICOMViewerDAL.Measurement mes)
        {
            DICOMViewerDAL.Measurement currentMes = null;
            foreach (UIMeasurementInterface mesView in _Measurements)
            {
                currentMes = mesView.GetMeasurement();
                if (currentMes.Equals(mes))
                {
                    mesView.RemoveAllShapes();
                    _Measurements.Remove(mesView);
                    return true;
                }
            }
            return false;
        }

        public void ClearAll()
        {
        }

        /// <summary>
        /// Removes all the measurments from the View without removing them from db.
        /// </summary>
        public void HideAll()
        {
            foreach (UIMeasurementBase mesView in _Measurements)
            {
                mesView.SetVisibility(false);
            }
        }

        /// <summary>
        /// Stops the events on all the measurements in the View.
        /// </summary>
        public void Stop()
        {
            foreach (UIMeasurementInterface mesView in _Measurements)
            {
                mesView.Stop();
            }
        }

        /// <summary>
        /// Starts the events on all the measurements and updates the proper color in the view.
        /// </summary>
        public void Start()
        {
            foreach (UIMeasurementInterface mesView in _Measurements)
            {
                mesView.Start();
            }
        }
        #endregion Measurement Related
        #region Scale Related

        /// <summary>
        /// Finds and handles a needed zoom of the measurements.
        /// </summary>
        public void ResetScale()
        {
            if (IsDrawing)
                InterruptDrawing();

            float factor = (float)MCI.iImageManipulator.LastScaledWidth / (float)_CurrentWidth;

            if (_CurrentWidth != MCI.iImageManipulator.LastScaledWidth ||
                _CurrentStartPoint.X != MCI.iImageManipulator.StartPoint.X ||
                _CurrentStartPoint.Y != MCI.iImageManipulator.StartPoint.Y)
            {
                foreach (UIMeasurementBase m in _Measurements)
                {
                    m.ResetScale(factor);
                }
            }
            if (MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally != FlipHorizontally ||
                MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically != FlipVertically ||
                MCI.iImageManipulator.CurrentDisplayParameters.Rotate != Rotate)
            {
                foreach (UIMeasurementBase m in _Measurements)
                {
                    m.SetFlipRotate();
                }
            }
            _CurrentWidth = MCI.iImageManipulator.LastScaledWidth;
            _CurrentZoom = MCI.iImageManipulator.CurrentRelation;
            _CurrentImageZoom = MCI.iImageManipulator.CurrentDisplayParameters.Zoom;
            _CurrentStartPoint = MCI.iImageManipulator.StartPoint;
            FlipHorizontally = MCI.iImageManipulator.CurrentDisplayParameters.FlipHorizontally;
            FlipVertically = MCI.iImageManipulator.CurrentDisplayParameters.FlipVertically;
            Rotate = MCI.iImageManipulator.CurrentDisplayParameters.Rotate;
        }
        #endregion Scale Related

        #region Calculate Methods

        /// <summary>
        /// Calculates the final values of all the measurement's fields.
        /// For elipse - for asymmetric D it is used to calc asymmetry only, otherwise elipse is wrongly built since drawaing stops too soon.
        /// </summary>
        public virtual void Calculate() { }

        #endregion

        #region Interrupt/Stop/Start Methods

        /// <summary>
        /// Stops the drawing operation on the toolManager and on the currently drawing measurement.
        /// </summary>
        public void InterruptDrawing()
        {
            UIMeasurementInterface mes = _Measurements[_Measurements.Count - 1];
            mes.RemoveAllShapes();
            _Measurements.Remove(mes);
            _DrawingClicksCounter = -1;
            UIMeasurementBase.IsAnyDrawing = false;
        }
        #endregion

        #region Multy-frame Methods


        /// <summary>
        /// Shows only the measurements which are assocciated with the current file and frame.
        /// </summary>
        /// <param name="pFrameIndex"></param>
        public virtual void DisplayFrameGraphics(int pFrameIndex)
        {
            foreach (UIMeasurementInterface mesView in _Measurements)
            {
                mesView.SetVisibility(mesView.FilePath == myCurrentData.currentFilePath && mesView.FrameIndex == pFrameIndex);
            }
        }
        #endregion Multy-frame Methods

        #region RefreshStudyMeasurements

        /// <summary>
        /// Removes the measurements of a given study from memory.
        /// </summary>
        /// <param name="st"></param>
        public void RemoveMeasurementsFromMemory(DICOMViewerDAL.Study st)
        {
            DICOMViewerDAL.Measurement currentMes;
            UIMeasurementInterface currentMesView;
            for (int i = _Measurements.Count - 1; i >= 0; i--)
            {
                currentMesView = _Measurements[i];
                currentMes = currentMesView.GetMeasurement();
                if (currentMes.PatientID == st.PatientInfo.PatientID && currentMes.StudyUID == st.StudyInstanceUID)
                {
                    currentMesView.RemoveAllShapes();
                    _Measurements.Remove(currentMesView);
                }
            }
        }

        /// <summary>
        /// Updates the Measurement List for a given study.
        /// </summary>
        /// <param name="st"></param>
        public void RefreshStudyMeasurements(DICOMViewerDAL.Study st)
        {
            DICOMViewerDAL.Measurement currentMes;
            foreach (UIMeasurementInterface mesView in _Measurements)
            {
                currentMes = mesView.GetMeasurement();
                if (currentMes.PatientID == st.PatientInfo.PatientID && currentMes.StudyUID == st.StudyInstanceUID)
                    st.Measurements.Add(currentMes);
            }
        }
        #endregion

        #region File Info Methods
        /// <summary>
        /// Sets the information of the currently opened image.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="Relation"></param>
        /// <param name="_USRegions"></param>
        /// <param name="startPnt"></param>
        /// <param name="pCurrentImageZoom"></param>
        public void SetFileInfo(DICOMViewerDAL.ImageFile img, float Relation, List<USRegionView> _USRegions, Point startPnt, double pCurrentImageZoom)
        {
            myCurrentData.currentFilePath = img.FilePath;
            myCurrentData.myAnalysisFunction.SetFileInfo(img);
            myCurrentData.currentSOPInstanceUID = img.SOPInstanceUID;
            myCurrentData.currentSOPClassUID = img.SOPClassUID;
            myCurrentData.currentSeriesUID = img.SeriesUID;
            myCurrentData.currentPatientID = img.ParentInfo.GetMyInfo().StudyInfo.PatientInfo.PatientID;
            myCurrentData.currentStudyUID = img.ParentInfo.GetMyInfo().StudyInfo.StudyInstanceUID;
            _CurrentZoom = Relation;
            MCI.iUSRegions = _USRegions;
            _CurrentStartPoint = startPnt;
            _CurrentImageZoom = pCurrentImageZoom;
        }

        /// <summary>
        /// Sets the current frame number.
        /// </summary>
        /// <param name="pFrameNo"></param>
        public void SetFrame(int pFrameNo)
        {
            myCurrentData.currentFrameNo = pFrameNo;
        }
        #endregion
    }


    #endregion
}
