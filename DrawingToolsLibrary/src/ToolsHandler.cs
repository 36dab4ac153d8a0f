/*
 * Builds the full set of analysis functions and matching UI tools once, in the constructor. It
 * routes left-button mouse events to the selected tool and passes file, frame, scale and study
 * operations to every tool. StartTool picks the current tool by function ID, and MouseDown hands
 * that tool the following moves and ups until MouseUp decides the interaction is over. The
 * USRegionView list is created once and shared through MeasurementCommonInfo, so SetFileInfo
 * refills it in place for all tools.
 */
using System.Collections.Generic;

namespace DrawingToolsLibrary
{
    public class ToolsHandler
    {
        #region Main Props

        private UIToolInterface _CurrentMesTool;
        /// <summary>
        /// Non-null only between a MouseDown and the MouseUp that ends the interaction; IsInUse and
        /// MouseMove depend on it.
        /// </summary>
        private UIToolInterface _HandlingTool;

        private DICOMViewLibrary.ImageManipulator _imgManipulator;

        //This event handler is used to inform the container that a mouse up event has occured
        private OnMouseUp _OnMouseUp;

        #endregion Main Properties

        #region Main functions

        public ToolsHandler(bool IsWinForms, object pContainer, DICOMViewLibrary.ImageManipulator imgManipulator, OnMouseUp pOnMouseUpHandler)
        {
            _OnMouseUp = pOnMouseUpHandler;

            _imgManipulator = imgManipulator;

            CreateAnalysisFunctionsAndTools(IsWinForms, pContainer);
        }

        private void CreateAnalysisFunctionsAndTools(bool IsWinForms, object pContainer)
        {
            // Field initializers, including _USRegions, have already run, so the list passed here
            // is not null, and all tools share this one MeasurementCommonInfo.
            MeasurementCommonInfo MCI = new MeasurementCommonInfo(IsWinForms, pContainer, _USRegions, _imgManipulator);

            //Distance Measurement
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.Distance, DICOMViewerDAL.MeasurementSpecs.Distance, DICOMViewerDAL.MeasurementTools.Lines,
                                "mm", 1, "Distance Measurement", "Calibrated");
            // Each call adds a function with a fixed ID from 1 to 7; StartTool selects tools by
            // these IDs.
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.Distance_USRegion, DICOMViewerDAL.MeasurementSpecs.Distance, DICOMViewerDAL.MeasurementTools.Lines,
                                "mm", 2, "Distance Measurement", "US 2D");
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.Distance_NotCalibrated, DICOMViewerDAL.MeasurementSpecs.Distance_NotCalibrated, DICOMViewerDAL.MeasurementTools.Lines,
                                "px", 3, "Distance Measurement", "Not Calibrated");
            //Optical Density Measurement
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.OpticalDensity_HU, DICOMViewerDAL.MeasurementSpecs.OpticalDensity_HU, DICOMViewerDAL.MeasurementTools.ROIs,
                                "HU", 4, "Optical Density Measurement", "Hounsfield calibrated image");
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.OpticalDensity_OD, DICOMViewerDAL.MeasurementSpecs.OpticalDensity_OD, DICOMViewerDAL.MeasurementTools.ROIs,
                                "OD", 5, "Optical Density Measurement", "Optical Density calibrated image");
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.OpticalDensity_US, DICOMViewerDAL.MeasurementSpecs.OpticalDensity_Unspecified, DICOMViewerDAL.MeasurementTools.ROIs,
                                "US", 6, "Optical Density Measurement", "Unspecified Density calibrated image");
            //Angle Measurement
            string degreeUnit = ((char)176).ToString();
            // Character code 176 is the degree sign, used as the angle unit.
            CreateOneAFAndTool(MCI, DICOMViewerDAL.CalculationType.Angle, DICOMViewerDAL.MeasurementSpecs.Angle, DICOMViewerDAL.MeasurementTools.Angles,
                                degreeUnit, 7, "Angle Measurement", "Angle");
        }

        /// <summary>
        /// Builds one chain: a calculator for the calculation type, a spec with its units, a tool
        /// definition, the analysis function wrapping them, and a UI tool made by the factory for
        /// that tool kind. Functions and tools are appended in the same order, so each function's
        /// tool sits at the same index.
        /// </summary>
        private void CreateOneAFAndTool(MeasurementCommonInfo MCI, DICOMViewerDAL.CalculationType calcType, DICOMViewerDAL.MeasurementSpecs spec, 
                                        DICOMViewerDAL.MeasurementTools tool, string units, int AFId, string AFName, string AFType)
        {
            DICOMViewerDAL.ICalculation calculator = DICOMViewerDAL.CalculatorFactory.CreateCalculator(calcType);
            DICOMViewerDAL.DBMeasurementSpec dbMS = new DICOMViewerDAL.DBMeasurementSpec(spec, tool, units);
            DICOMViewerDAL.DBMeasurementTool dbMT = new DICOMViewerDAL.DBMeasurementTool(tool, dbMS);
            _AllDBMeasurementTool.Add(dbMT);
            DICOMViewerDAL.AnalysisFunction cAF = new DICOMViewerDAL.AnalysisFunction(AFId, dbMT, AFName, AFType, calculator);
            _AllFunctions.Add(cAF);
            UIToolInterface crTool = UIToolFactory.CreateUITool(tool, MCI, cAF);
            // The tool reports mouse ups to the container through the handler given to the
            // constructor.
            crTool.OnMouseUpHandler = _OnMouseUp;
            _AllMesTools.Add(crTool);
        }

        /// <summary>
        /// Returns a new list on each call, holding only functions whose IsAvailable is set; it is
        /// empty when none are.
        /// </summary>
        public List<DICOMViewerDAL.AnalysisFunction> GetAvailableFunctions()
        {
            List<DICOMViewerDAL.AnalysisFunction> retlAF = new List<DICOMViewerDAL.AnalysisFunction>();
            foreach (DICOMViewerDAL.AnalysisFunction tAF in _AllFunctions)
            {
                if (tAF.IsAvailable)
                    retlAF.Add(tAF);
            }

            return retlAF;
        }

        public void ClearAll()
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.ClearAll();
            }
        }

        public void HideAll()
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.HideAll();
            }
        }

        public void ResetDisplayParameters()
        {
        }

        public void ResetScale()
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.ResetScale();
            }
        }

        public void RefreshStudyMeasurements(DICOMViewerDAL.Study st)
        {
            // Cleared first so the study's list holds only what the tools add in this pass.
            st.Measurements.Clear();
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.RefreshStudyMeasurements(st);
            }
        }

        public void RemoveMeasurementsFromMemory(DICOMViewerDAL.Study st)
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.RemoveMeasurementsFromMemory(st);
            }
        }

        public void DeleteStudyMeasurements(DICOMViewerDAL.Study st)
        {
            // Every tool is asked about every measurement in the study.
            foreach (DICOMViewerDAL.Measurement item in st.Measurements)
            {
                foreach (UIToolInterface UIMT in _AllMesTools)
                {
                    UIMT.DeleteMeasurementFromView(item);
                }
            }
        }

        #endregion Main functions

        #region Current File Functions

        private List<UIToolInterface> _AllMesTools = new List<UIToolInterface>();
        private List<DICOMViewerDAL.DBMeasurementSpec> _AllDBMeasurementSpec = new List<DICOMViewerDAL.DBMeasurementSpec>();
        private List<DICOMViewerDAL.DBMeasurementTool> _AllDBMeasurementTool = new List<DICOMViewerDAL.DBMeasurementTool>();
        private List<DICOMViewerDAL.AnalysisFunction> _AllFunctions = new List<DICOMViewerDAL.AnalysisFunction>();

        private List<USRegionView> _USRegions = new List<USRegionView>();

        public void SetFileInfo()
        {
            // With no image info nothing changes: regions, tools and frame stay as before.
            DICOMViewerDAL.ImageFile ImgFI = _imgManipulator.ImageInfo;
            //by now we do not care about the frame currently in-focus. We take the 1st one
            if (ImgFI != null)
            {
                float calibration = _imgManipulator.CurrentRelation;

                // The list is emptied even when the image has no regions, so regions from a
                // previous file do not remain.
                _USRegions.Clear();
                if (ImgFI.USRegionsList != null)
                {
                    USRegionView tUSRView;
                    foreach (DICOMIZERInterfaces.IUSRegion tUSR in ImgFI.USRegionsList)
                    {
                        tUSRView = new USRegionView(tUSR, _imgManipulator);
                        _USRegions.Add(tUSRView);
                    }
                }

                foreach (UIToolInterface UIMT in _AllMesTools)
                {
                    UIMT.SetFileInfo(ImgFI, calibration, _USRegions, _imgManipulator.StartPoint, _imgManipulator.CurrentDisplayParameters.Zoom);
                }

                // Frame 0 is shown only after every tool has the new file info.
                SetFrame(0);
            }
        }

        public void SetFrame(int pFrameNo)
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                // Each tool switches frame first, then draws that frame's figures.
                UIMT.SetFrame(pFrameNo);
                UIMT.DisplayFrameGraphics(pFrameNo);
            }
        }

        public void DeleteHiglightedMeasurement()
        {
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.DeleteHiglightedMeasurement();
            }
        }

        // Mouse interactions

        public UIToolInterface CurrentMesTool { get { return _CurrentMesTool; } }
        public List<DICOMViewerDAL.AnalysisFunction> AllFunctions { get { return _AllFunctions; } }
        public bool IsInUse { get { return _HandlingTool != null; } }

        public bool ToolStarted = false;

        public void StartTool(int AfId)
        {
            // Every tool whose function ID matches is started and made current; with no match, the
            // current tool and ToolStarted keep their values.
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                if ((UIMT.GetAnalysisFunction().ID) == (AfId))
                {
                    UIMT.Start();
                    _CurrentMesTool = UIMT;
                    ToolStarted = true;
                }
            }
        }

        public void StopTool()
        {
            // Every tool is stopped, not just the current one.
            foreach (UIToolInterface UIMT in _AllMesTools)
            {
                UIMT.Stop();
            }
            _CurrentMesTool = null;
            ToolStarted = false;
        }

        public DICOMViewerDAL.Measurement MouseDown(bool IsRight, System.Drawing.Point mousePosition)
        {
            if (IsRight)
            {
                // Right-button events are ignored by all three mouse methods.
                return null;// return with no activity
            }

            // The current tool, which may be null, takes over handling; when it is null,
            // MouseUpDown does nothing and returns null.
            _HandlingTool = _CurrentMesTool;

            return MouseUpDown(true, mousePosition);
        }

        public void MouseUp(bool IsRight, System.Drawing.Point mousePosition)
        {
            if (IsRight)
            {
                return;
            }

            MouseUpDown(false, mousePosition);
        }

        public void MouseMove(bool IsRight, System.Drawing.Point mousePosition)
        {
            if (IsRight)
            {
                return;
            }

            // Moves reach a tool only between MouseDown and the MouseUp that releases it.
            if (_HandlingTool != null)
            {
                //always refresh 
                _HandlingTool.MouseMove(mousePosition);
            }
        }

        private DICOMViewerDAL.Measurement MouseUpDown(bool IsDown, System.Drawing.Point mousePosition)
        {
            DICOMViewerDAL.Measurement ResMes = null;
            if (_HandlingTool != null)
            {
                bool RefreshStatus = false;

                if (IsDown == true)
                {
                    // IsLastClick is cleared before every down so the tool sets it afresh for this
                    // click.
                    _HandlingTool.IsLastClick = false;
                    ResMes = _HandlingTool.MouseDown(mousePosition);
                }
                else
                {
                    // The interaction ends when the up returns a measurement, or the tool reports
                    // the up followed a drag or the drawing's last click; otherwise the tool stays
                    // in charge for the next click, such as a line's second point.
                    if (_HandlingTool.MouseUp(mousePosition) != null)
                    {
                        RefreshStatus = true;
                    }
                    else
                    {
                        if (_HandlingTool != null)
                        {
                            if (_HandlingTool.IsUpFromMoving || _HandlingTool.IsLastClick)
                            {
                                RefreshStatus = true;//always refresh the top image
                            }
                        }
                    }
                }

                if (RefreshStatus)
                {
                    // Releasing stops MouseMove forwarding until the next MouseDown.
                    _HandlingTool = null;
                }
            }

            // Only a down can return a measurement; MouseUp discards this value.
            return ResMes;
        }

        #endregion Current File Functions
    }
}
