/*
 * ImageView is the view control that shows one DICOM file or series inside a split screen.
 * ImageManipulator renders frames into bitmaps that are placed in pbDICOMImage, and _ToolsHandler
 * keeps the measurement drawings in step through ResetScale, SetFrame and SetFileInfo. Most
 * drawing methods follow one sequence: take or create a bitmap at the picture box size, let
 * ImageManipulator draw into it by ref, resync the tools, then Refresh. CreateObserver must run
 * before any frame arrives, and before SelectMe or SetFocusOnMe, because those use _Parent. The
 * main form supplies its behaviour through the delegate properties at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DICOMViewerDAL;
using minoVel;
using DICOMViewLibrary;
using DrawingToolsLibrary;
using DICOMCommon;
using System.Drawing;
using WMPLib;
using AxWMPLib;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Presents a DICOM view, with DICOM/Non-DICOM handling and PACS sending
    /// </summary>
    public partial class ImageView : DICOMViewControlLibrary.ScaledImage
    {
        #region fields
        /// <summary>
        /// Gates the observer callbacks, so that only the selected view reacts to loading frames.
        /// SelectMe also skips its work while this is true.
        /// </summary>
        private bool _IsActive = false;

        /// <summary>
        /// The three send callbacks are handed to or invoked by RunSend. RunSend runs on a worker
        /// task, so these are not called on the UI thread.
        /// </summary>
        private DICOMCommon.OnFileSentEventHandler _OnFileSent;
        private DICOMCommon.OnStartFileSentHandler _OnStartFileSent;
        private DICOMCommon.OnCloseFileSentHandler _OnCloseFileSent;
        /// <summary>
        /// Start of the cine clock. DisplayRequiredFrameOnCINE measures elapsed time from this
        /// moment. It is reset, together with _FrameInLoopToDisplay, whenever cine starts, the rate
        /// changes or a loop wraps.
        /// </summary>
        private DateTime _CINEStartTime;
        /// <summary>
        /// The frame slot within the loop that was shown last. The next slot is compared with it to
        /// find how far to step, or to detect that the loop wrapped.
        /// </summary>
        private int _FrameInLoopToDisplay;
        /// <summary>
        /// Connection values stored by SetPACSParameters and read by RunSend for each send.
        /// </summary>
        private string _LocalAE;
        private List<ServerInfo> _Servers;
        private int _TimeOut;
        private string _PathToLogs;
        /// <summary>
        /// Owns the measurement tools (distance, optical density, angle) drawn over pbDICOMImage.
        /// It is created in the constructor and is never null afterwards.
        /// </summary>
        private ToolsHandler _ToolsHandler;

        /// <summary>
        /// Set only by CreateObserver. SetFocusOnMe, SelectMe, pbDICOMImage_MouseEnter and report
        /// link handling dereference it, so CreateObserver must have run first.
        /// </summary>
        private ViewContainer _Parent = null;
        /// <summary>
        /// Most context-menu handlers forward their action through this delegate and do nothing
        /// when it is null. ResetDisplayParams calls it directly, so it must be set before an image
        /// is loaded.
        /// </summary>
        private ExecuteImageAction _ExecuteImageAction = null;
        private OnCinePause _OnCinePause = null;
        private OnCinePause _OnCineStop = null;
        private AddSeriesToView _AddSeriesToView = null;
        private ScrollImageThumbnail _ScrollImageThumbnailHandler = null;
        /// <summary>
        /// True while the tag panel covers the whole view. While set, ResetImageSize stretches the
        /// tag panel instead of redrawing the image, and the wheel and Up/Down keys do not change
        /// frames.
        /// </summary>
        private bool _DICOMTagsExpanded;
        /// <summary>
        /// Set when a structured report is shown as HTML. ToggleTags uses it to restore the report,
        /// and Save As uses it to offer HTML.
        /// </summary>
        private bool _IsSRReport;
        /// <summary>
        /// Cleared on every file load, so ToggleTags reads the header at most once per file.
        /// </summary>
        private bool _TagsLoaded;
        /// <summary>
        /// The file collection and the study of the file shown. The study is set by
        /// ViewFirstFileInChild and must be non-null for LoadCurrentImageFile, OnLoadEnd and
        /// btnSaveTags_Click.
        /// </summary>
        private DICOMFilesCollection _fColl = null;
        private Study _CurrentStudy = null;
        /// <summary>
        /// Created lazily by CreateMediaPlayer and left null if creation fails. Every use checks
        /// for null.
        /// </summary>
        private AxWindowsMediaPlayer mediaPlayer;

        private DicomSecurity _DicomSecurity;

        /// <summary>
        /// Paths and text of the last extracted video, report and PDF. Save As copies from these
        /// rather than extracting again.
        /// </summary>
        private string tmpVideoFile;
        private string ReportText;
        private string tmpPDFFile;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Builds the name-filter autocomplete from the public static members of DICOM_TAGS_ENUM.
        /// Those members are the enum's values, so each tag name becomes a suggestion. It then
        /// creates the measurement tool handler on the picture box, passing SetFocusOnMe so the
        /// tools can return keyboard focus to this view.
        /// </summary>
        public ImageView()
        {
            InitializeComponent();

            //fill tag names autocomplete
            System.Reflection.MemberInfo[] allTags = typeof(DICOM_TAGS_ENUM).GetMembers(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            AutoCompleteStringCollection col = new AutoCompleteStringCollection();

            for (int i = 0; i < allTags.Length; i++)
                col.Add(allTags[i].Name);

            txtSearch.AutoCompleteCustomSource = col;

            // The tools handler needs the picture box and ImageManipulator to exist, so it is
            // created after InitializeComponent.
            _ToolsHandler = new ToolsHandler(true, this.pbDICOMImage, this.ImageManipulator ,this.SetFocusOnMe);
        }

        /// <summary>
        /// Initialization of observer pattern/observer.
        /// </summary>
        public void CreateObserver(DICOMFilesCollection fColl, ViewContainer par)
        {
            // Stores the parent and collection, then registers an observer. The collection's
            // ViewerInteractionsHandler calls back AddFirstImage when a file starts loading and
            // AddFrameFromViewerInfo as sequence frames arrive.
            _Parent = par;
            _fColl = fColl;
            _ViewerInteractions = new ViewerInteractions();
            _ViewerInteractions.AddFirstImageHandler = this.AddFirstImage;
            _ViewerInteractions.AddSequenceFrameHandler = this.AddFrameFromViewerInfo;
            _fColl.ViewerInteractionsHandler.RegisterObserver(_ViewerInteractions);
        }

        public void ReloadFramesAnnotation()
        {
            // Clears the sequence-loading flag before redrawing, so the redraw treats the sequence
            // as complete.
            ImageManipulator.IsSequenceLoads = false;
            RefreshImage(true);
        }

        /// <summary>
        /// Handler for _AddFirstImage
        /// </summary>
        private void AddFirstImage(ViewerInfo info)
        {
            // Only the active view copies whether the incoming file is a sequence. Inactive views
            // keep their own state.
            if (_IsActive)
            {
                ImageManipulator.IsSequenceLoads = info.IsSequence;
            }
        }

        private ViewerInteractions _ViewerInteractions = null;

        /// <summary>
        /// Non-null while a send task runs. sendToPACSToolStripMenuItem_Click refuses to start a
        /// second send while it is set, and RunSend clears it under _sendLock.
        /// </summary>
        private Task _sendTask = null;
        private readonly object _sendLock = new object();

        /// <summary>
        /// Adds frames that arrived for a sequence to the manipulator and redraws, on the UI thread
        /// through DoUiStuff. It rebuilds a Series from the info only to query _fColl, lists that
        /// series' sequences, and walks them from the last to the first. On the first sequence
        /// whose SequenceString matches, it adds its images and stops. If none matches, nothing
        /// changes. Inactive views ignore the call.
        /// </summary>
        private void AddFrameFromViewerInfo(ViewerInfo info)
        {
            if (_IsActive)
            {
                DoUiStuff(() =>
                    {
                        var series = new Series(info.AdditionalInfo as Study, info.SeriesNumber, info.SeriesInstanceUID, info.Modality, "", 0, _fColl);
                        
                        var retrievedSequences = _fColl.GetSequencesThumbnailsBySeries(series);

                        for (int i = retrievedSequences.Count - 1; i >= 0; i--)
                        {
                            if (retrievedSequences[i].SequenceString == info.SequenceString)
                            {
                                var retrievedImages = _fColl.GetImagesBySequence(retrievedSequences[i]);

                                ImageManipulator.AddImageToSequenceCollection(retrievedImages);
                                RefreshImage(true);
                                return;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Runs the action on the UI thread. Invoke blocks the calling thread until the action
        /// ends. Any exception, from marshalling or from the action, is swallowed, so a failed
        /// update leaves the view as it was.
        /// </summary>
        private void DoUiStuff(Action a)
        {
            try
            {
                if (InvokeRequired)
                    this.Invoke(new MethodInvoker(a));
                else
                    a();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Initialize view.
        /// </summary>
        public void Init()
        {
            // Fit-to-screen is cleared after InitImage, so the next draw uses the zoom settings
            // rather than fitting.
            ImageManipulator.InitImage();
            ImageManipulator.CurrentDisplayParameters.FittedToScreen = false;
        }
        #endregion

        #region Interaction with Main Form

        /// <summary>
        /// Reset buttons on draw form by current view state.
        /// </summary>
        public bool ResetToolsByImageMode(out bool CineEnabled, out bool SeriesLayoutEnabled, out int DistanceAvailable, out int OpticalDensityAvalable, out int AngleAvalable, out bool ResetTool)
        {
            // The return value, and the Contrast menu state, is true only for a greyscale image
            // that is not JPEG.
            bool rv = (ImageManipulator.IsCurrentImageBW && !ImageManipulator.IsCurrentImageJPEG);
            this.contrastToolStripMenuItem.Enabled = rv;

            // Cine needs more than one frame in the current file. The series layout needs more
            // than one frame across all files, so a series of single-frame files still allows a
            // grid.
            CineEnabled = (ImageManipulator.FramesCount > 1);
            SeriesLayoutEnabled = (ImageManipulator.TotalFramesCount > 1);
            this.mnuCine.Enabled = CineEnabled;

            // With no image, every tool ID is -1 and ResetTool is true, telling the caller to drop
            // its tool selection.
            if (!ImageManipulator.HasImage)
            {
                ResetTool = true;
                OpticalDensityAvalable = -1;
                DistanceAvailable = -1;
                AngleAvalable = -1;
            }
            else
            {
                CheckForMeasurementTools(out DistanceAvailable, out OpticalDensityAvalable, out AngleAvalable, out ResetTool);
            }

            // Ends with a full redraw at the current size, whatever the image mode.
            ResetImageSize();

            return rv;
        }

        /// <summary>
        /// Reset measurements tools (for new file).
        /// </summary>
        private void CheckForMeasurementTools(out int DistanceAvailable, out int OpticalDensityAvailable, out int AngleAvailable, out bool ResetTool)
        {
            // Rebinds the measurement tools to the new file and reports which tool kinds it
            // offers. Each out ID is the analysis function ID for that kind, or -1 if none is
            // offered. If the tool that was running is offered again with the same ID, it is
            // restarted and ResetTool becomes false. For example, with distance ID 5 running and
            // the new file offering distance ID 5, StartDistance(5) runs. If several functions
            // share one kind, the last one listed sets the out value.
            ResetTool = true;
            // Read before StopTool below, so that the running tool is still known.
            int CurMesToool = (_ToolsHandler.CurrentMesTool == null) ? -1 : _ToolsHandler.CurrentMesTool.GetAnalysisFunction().ID;
            DistanceAvailable = -1;
            OpticalDensityAvailable = -1;
            AngleAvailable = -1;

            _ToolsHandler.ClearAll();
            _ToolsHandler.ResetDisplayParameters();
            _ToolsHandler.StopTool();
            _ToolsHandler.SetFileInfo();

            foreach (var af in _ToolsHandler.GetAvailableFunctions())
            {
                if (af.Measurement_Tool.ID == MeasurementTools.DistanceMeasurement)
                {
                    DistanceAvailable = af.ID;
                    if (af.ID == CurMesToool)
                    {
                        ResetTool = false;
                        StartDistance(af.ID);
                    }
                }
                if (af.Measurement_Tool.ID == MeasurementTools.OpticalDensity)
                {
                    OpticalDensityAvailable = af.ID;
                    if (af.ID == CurMesToool)
                    {
                        ResetTool = false;
                        StartOpticalDensity(af.ID);
                    }
                }
                if (af.Measurement_Tool.ID == MeasurementTools.AngleTool)
                {
                    AngleAvailable = af.ID;
                    if (af.ID == CurMesToool)
                    {
                        ResetTool = false;
                        StartAngle(af.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Rows and columns.
        /// Dimension of view. Can be selected only on the base of series(not whole study).
        /// </summary>
        public void SetSeriesLayout(int pColumns, int pRows)
        {
            // Does nothing when the grid is unchanged. Changing it clears the flips and redraws.
            // Measurements are hidden in a multi-cell grid and are rebound to the current frame
            // when the grid goes back to 1×1.
            if ((ImageManipulator.Columns != pColumns) || (ImageManipulator.Rows != pRows))
            {
                ImageManipulator.Columns = pColumns;
                ImageManipulator.Rows = pRows;
                ResetFlipRotate();
                ResetImageSize();

                if (pColumns > 1 || pRows > 1)
                {
                    _ToolsHandler.HideAll();
                }
                else
                {
                    _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
                }
            }
        }

        private void ResetFlipRotate()
        {
            // Only the flip flags are cleared. Rotation is not touched here.
            ImageManipulator.CurrentDisplayParameters.FlipHorizontally = false;
            ImageManipulator.CurrentDisplayParameters.FlipVertically = false;
        }

        /// <summary>
        /// Number of cells in the current layout.
        /// </summary>
        public int GetSeriesLayoutDimension()
        {
            // For example, 3 columns by 2 rows gives 6 cells.
            return ImageManipulator.Columns * ImageManipulator.Rows;
        }

        #endregion parameters from Main Form

        #region PACS send

        /// <summary>
        /// PACS parameters
        /// </summary>
        public void SetPACSParameters(string pLocalAE, List<ServerInfo> pServers, int pTimeOut, string pPathToLogs, bool ShowNonDiagWarning)
        {
            // Stores the connection values for RunSend. Outside viewer-only mode, each of the
            // three "Send to" menus gets one entry per server, all routed to
            // sendToPACSToolStripMenuItem_Click, which reads the ServerInfo from the clicked
            // entry's Tag. In viewer-only mode, those three menus are hidden instead.
            ImageManipulator.ShowNonDiagWarning = ShowNonDiagWarning;
            _LocalAE = pLocalAE;
            _Servers = pServers;
            _TimeOut = pTimeOut;
            _PathToLogs = pPathToLogs;

            if (!GlobalObjects.ViewerOnly)
            {
                CommonGUIFunctions.AddServersToContextMenu(this.sendToPACSToolStripMenuItem, _Servers, new EventHandler(this.sendToPACSToolStripMenuItem_Click));
                CommonGUIFunctions.AddServersToContextMenu(this.sendToPACSToolStripMenuItem1, _Servers, new EventHandler(this.sendToPACSToolStripMenuItem_Click));
                CommonGUIFunctions.AddServersToContextMenu(this.sendToPACSToolStripMenuItem2, _Servers , new EventHandler(this.sendToPACSToolStripMenuItem_Click));
            }
            else
            {
                this.sendToPACSToolStripMenuItem.Visible = false;
                this.sendToPACSToolStripMenuItem1.Visible = false;
                this.sendToPACSToolStripMenuItem2.Visible = false;
            }
            
        }

        #endregion

        #region Drawing tools functions

        /// <summary>
        /// Start Contrast adjustment (changes mouse icon to contrast cursor).
        /// </summary>
        public void StartContrast()
        {
            ImageManipulator.StartContrast();
            // The cursor comes from the user tool that StartContrast has just created, so the
            // order of these two lines matters.
            pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
        }

        /// <summary>
        /// Start Distance measurement tool.
        /// </summary>
        public void StartDistance(int AFId)
        {
            // Measurement tools run in _ToolsHandler, not as an ImageManipulator user tool, so the
            // default cursor is used.
            _ToolsHandler.StartTool(AFId);
            pbDICOMImage.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Start Angle measurement tool.
        /// </summary>
        public void StartAngle(int AFId)
        {
            _ToolsHandler.StartTool(AFId);
            pbDICOMImage.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The distance, angle and optical density stop methods all share StopMeasurementTools.
        /// Calling any one of them stops whichever measurement tool is running.
        /// </summary>
        public void StopDistance(bool ClearDrawings)
        {
            StopMeasurementTools(ClearDrawings);
        }

        public void StopAngle(bool ClearDrawings)
        {
            StopMeasurementTools(ClearDrawings);
        }

        public void StartOpticalDensity(int AFId)
        {
            _ToolsHandler.StartTool(AFId);
            pbDICOMImage.Cursor = Cursors.Default;
        }

        public void StopOpticalDensity(bool ClearDrawings)
        {
            StopMeasurementTools(ClearDrawings);
        }

        private void StopMeasurementTools(bool ClearDrawings)
        {
            // Drawings are kept unless the caller asks for them to be cleared. The tool is stopped
            // in both cases.
            if (ClearDrawings)
            {
                _ToolsHandler.ClearAll();
            }
            _ToolsHandler.StopTool();
        }

        public void StopCurrentTool(bool ClearDrawings)
        {
            StopMeasurementTools(ClearDrawings);

            // Also drops the ImageManipulator user tool (contrast, pan, zoom or scroll), so mouse
            // input no longer reaches it.
            ImageManipulator.CurrentUserTool = null;
            pbDICOMImage.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Start Pan measurement (mouse cursor changes to pan cursor).
        /// </summary>
        public void StartPan()
        {
            ImageManipulator.StartPan();
            pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
        }

        /// <summary>
        /// Start changin images by scolling tool (mouse wheel).
        /// Mouse cursor changes to scroll cursor.
        /// </summary>
        public void StartScroll()
        {
            // The scroll tool is given ScrollImage, so dragging with it steps frames the same way
            // the wheel does.
            ImageManipulator.StartScroll();
            (ImageManipulator.CurrentUserTool as ScrollUserTool).ScrollImage = this.ScrollImage;
            pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
        }

        /// <summary>
        /// Start manual zoom tool.
        /// Mouse cursor changes to zoom cursor.
        /// </summary>
        public void StartZoom()
        {
            ImageManipulator.StartZoom();
            this.pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
        }

        #endregion

        #region Drawings
        /// <summary>
        /// Show "Zoom in" view.
        /// </summary>
        public void ZoomIn()
        {
            // ZoomIn passes +100 and ZoomOut passes -100. ImageManipulator redraws into the
            // picture box bitmap through ref. For ECG images, the zoom label is refreshed.
            // ResetScale keeps measurement drawings aligned with the new scale.
            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            ImageManipulator.Zoom(100, ref img);
            if (ImageManipulator.IsECG)
                this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
            _ToolsHandler.ResetScale();
            this.Refresh();
        }

        /// <summary>
        /// Show "Zoom out" view.
        /// </summary>
        public void ZoomOut()
        {
            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            ImageManipulator.Zoom(-100, ref img);
            if (ImageManipulator.IsECG)
                this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
            _ToolsHandler.ResetScale();
            this.Refresh();
        }

        /// <summary>
        /// Reverving image around horizontal axis.
        /// </summary>
        public void FlipHorizontally()
        {
            // Flips and rotations act only when an image is loaded. Each one redraws in place and
            // rescales the measurements.
            if (ImageManipulator.HasImage)
            {
                Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                ImageManipulator.FlipHorizontally(ref img);
                _ToolsHandler.ResetScale();
                this.Refresh();
            }
        }

        /// <summary>
        /// Reversing image around vertical axis.
        /// </summary>
        public void FlipVertically()
        {
            if (ImageManipulator.HasImage)
            {
                Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                ImageManipulator.FlipVertically(ref img);
                _ToolsHandler.ResetScale();
                this.Refresh();
            }
        }

        /// <summary>
        /// Rotating on 90 deg.clockwise.
        /// </summary>
        public void Rotate90()
        {
            if (ImageManipulator.HasImage)
            {
                Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                ImageManipulator.Rotate90(ref img);
                _ToolsHandler.ResetScale();
                this.Refresh();
            }
        }

        /// <summary>
        /// Rotating -90 deg.clockwise.
        /// </summary>
        public void RotateMinus90()
        {
            if (ImageManipulator.HasImage)
            {
                Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                ImageManipulator.RotateMinus90(ref img);
                _ToolsHandler.ResetScale();
                this.Refresh();
            }
        }

        /// <summary>
        /// Stretches/squashes image to the original width of view container.
        /// </summary>
        public void FitToScreen()
        {
            // Fits the image to the picture box, then updates the ECG zoom label and the
            // measurement scale, as zooming does.
            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            ImageManipulator.FitToScreen(ref img);
            if (ImageManipulator.IsECG)
                this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
            _ToolsHandler.ResetScale();
            this.Refresh();
        }

        /// <summary>
        /// Stretches/squashes image to original pixel by pixel dimension (1:1).
        /// </summary>
        public void OneToOne()
        {
            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            ImageManipulator.OneToOne(ref img);
            if (ImageManipulator.IsECG)
                this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
            _ToolsHandler.ResetScale();
            this.Refresh();
        }

        /// <summary>
        /// Set current tool to the default value.
        /// </summary>
        public void ResetCurrentUserTool(UserTools toReset, bool ResetFrame = true)
        {
            // The cursor is reset only when the manipulator reports that it dropped the given
            // tool. Cine is stopped in every case. ResetFrame is passed to StopPlaying, which uses
            // it to decide whether the total frame index is synced to the current frame.
            if (ImageManipulator.ResetCurrentUserTool(toReset))
            {
                pbDICOMImage.Cursor = Cursors.Default;
            }

            StopPlaying(ResetFrame);
        }
        #endregion

        /// <summary>
        /// Clear and hide displaying file.
        /// </summary>
        public override void ClearImage()
        {
            // Hides every content surface: image, report, ECG panel, tags and video. The video is
            // paused, not stopped. The drag-here tip is shown again.
            base.ClearImage();

            pbDICOMImage.Visible = false;
            pnlHTMLReport.Visible = false;
            pnlECGAnnotations.Visible = false;
            pnlDICOMTags.Visible = false;
            if (mediaPlayer != null)
            {
                mediaPlayer.Ctlcontrols.pause();
                mediaPlayer.Visible = false;
            }
            lblTip.Visible = true;
            _DICOMTagsExpanded = false;
        }

        /// <summary>
        /// Makes a downsized frame thumbnail based dimensions passed in.
        /// Called while making a thumbnail for a sequence if ViewerOnly mode
        /// </summary>
        public Bitmap GetThumbnailFrame(int ThumbWidth, int ThumbHeight)
        {
            // The manipulator's thumbnail is used when available. Otherwise the bitmap currently
            // in the picture box is returned, at its own size.
            Bitmap bitmapToReturn = ImageManipulator.GetThumbnailFrame(ThumbWidth, ThumbHeight);

            if (bitmapToReturn == null)
            {
                bitmapToReturn = pbDICOMImage.Image as Bitmap;
            }

            return bitmapToReturn;
        }

        /// <summary>
        /// Show first file in child.
        /// </summary>
        /// <param name="thObj">first file.</param>
        /// <param name="_UpdateImageByConfig">delegate for configuration action.</param>
        public void ViewFirstFileInChild(IThumbnail thObj, UpdateImageByConfig _UpdateImageByConfig)
        {
            // Loads the thumbnail's images as the current collection with zoom reset to 1. A
            // presentation module is passed only for an ImageThumbnail. Loading passes
            // FromFrameScrolling false, so display parameters are reset and fitted.
            ImageManipulator.CurrentDisplayParameters.Zoom = 1;
            var files = thObj.GetImages();
            // The images of a series come without their parent; the measurement tools read patient and study through it.
            foreach (ImageFile f in files) if (f.ParentInfo == null) f.ParentInfo = thObj;
            ImageManipulator.SetImagesCollection(files);
            _CurrentStudy = thObj.GetMyInfo().StudyInfo;

            DICOMPresentationModule dpm = null;
            if (thObj is ImageThumbnail)
            {
                dpm = (thObj as ImageThumbnail).dpm;
            }
            LoadCurrentImageFile(false, false, dpm, _UpdateImageByConfig); // when click on tatumbnail

            // When the thumbnail carries a presentation module and points at a frame other than
            // the one loaded, that frame is shown.
            if (thObj is ImageThumbnail)
            {
                if ((thObj as ImageThumbnail).dpm != null)
                {
                    if (ImageManipulator.CurrentFrameIndex != (thObj as ImageThumbnail).FrameNumber)
                    {
                        GoToFrame((thObj as ImageThumbnail).FrameNumber);
                    }
                }
            }

            // The cine clock restarts, so a later PlayCine counts from the new file.
            _CINEStartTime = DateTime.Now;
            _FrameInLoopToDisplay = 0;
        }

        /// <summary>
        /// Called to scroll one image in any direction.
        /// </summary>
        /// <param name="Next">true - scroll forward, false - scroll back.</param>
        public void ScrollImage(bool Next)
        {
            // Nothing scrolls while a GSPS object is selected. A running cine is stopped through
            // _OnCineStop first. In a grid wider than one column, a whole row is moved: all steps
            // but the last skip drawing, and the last draws. Errors are shown in a message box.
            if (ImageManipulator.IsGSPSSelected()) return;
            try
            {
                if (ImageManipulator.CurrentCineParameters.Playing)
                {
                    if (_OnCineStop != null)
                    {
                        _OnCineStop(true);
                    }
                }

                if (ImageManipulator.Columns > 1)
                {
                    // For example, with 3 columns, index 4 and 9 frames, 4 + 3 < 9, so the view
                    // steps 3 frames. At index 7, 10 is not below 9, so it steps only 1.
                    int framesToScroll = 1;
                    if (Next)
                    {
                        if (ImageManipulator.TotalFramesIndex + ImageManipulator.Columns < ImageManipulator.TotalFramesCount)
                        {
                            framesToScroll = ImageManipulator.Columns;
                        }

                        for (int i = 1; i < framesToScroll; i++)
                        {
                            NextFrame(false);
                        }
                        NextFrame(true);
                    }
                    else
                    {
                        // For example, with 3 columns at index 2, 2 - 3 is below 0, so it steps
                        // back only 1.
                        if (ImageManipulator.TotalFramesIndex - ImageManipulator.Columns >= 0)
                        {
                            framesToScroll = ImageManipulator.Columns;
                        }

                        for (int i = 1; i < framesToScroll; i++)
                        {
                            PreviuosFrame(false);
                        }
                        PreviuosFrame(true);
                    }
                }
                else
                {
                    if (Next)
                    {
                        NextFrame();
                    }
                    else
                    {
                        PreviuosFrame();
                    }
                }
            }
            catch (Exception e)
            {
                MessageForm mf = new MessageForm(e.Message, MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
            }
        }

        public bool NextFrame()
        {
            return NextFrame(true);
        }

        public bool NextFrame(bool NeedToDraw)
        {
            // Returns false without drawing when there is no image, or when the file is a single
            // frame and not part of a sequence.
            if (!ImageManipulator.HasImage || (ImageManipulator.ImageInfo.NumberOfFrames == 1 && !ImageManipulator.IsSequence)) return false;

            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            bool rv = ImageManipulator.NextFrame(pbDICOMImage.Width, pbDICOMImage.Height, NeedToDraw, ref img);
            // When the manipulator returns false and drawing is wanted, the current file is
            // reloaded from scratch. The window is kept only when no LUT is chosen, and the tools
            // are rebound to the file. With NeedToDraw false nothing is drawn at all, which is
            // what ScrollImage relies on for its silent steps.
            if (!rv && NeedToDraw)
            {
                LoadCurrentImageFile(!ImageManipulator.LUTSelected, true, null, null);
                _ToolsHandler.SetFileInfo();
            }
            else
            {
                if (NeedToDraw)
                {
                    _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
                    pbDICOMImage.Image = img;
                    this.Refresh();
                }
            }

            // True while frames remain after the current one in this file. For example, with 10
            // frames: index 8 gives true and index 9 gives false.
            return (ImageManipulator.CurrentFrameIndex < ImageManipulator.FramesCount - 1);
        }

        public bool PreviuosFrame()
        {
            return PreviuosFrame(true);
        }

        public bool PreviuosFrame(bool NeedToDraw)
        {
            // Mirrors NextFrame, stepping back instead.
            if (!ImageManipulator.HasImage || (ImageManipulator.ImageInfo.NumberOfFrames == 1 && !ImageManipulator.IsSequence)) return false;

            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            bool rv = ImageManipulator.PreviuosFrame(pbDICOMImage.Width, pbDICOMImage.Height, NeedToDraw, ref img);
            if (!rv && NeedToDraw)
            {
                LoadCurrentImageFile(!ImageManipulator.LUTSelected, true, null, null);
                _ToolsHandler.SetFileInfo();
            }
            else
            {
                if (NeedToDraw)
                {
                    _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
                    pbDICOMImage.Image = img;
                    this.Refresh();
                }
            }

            // True while the current frame is not the first one.
            return (ImageManipulator.CurrentFrameIndex > 0);
        }

        /// <summary>
        /// Called after all data are loaded in file.
        /// </summary>
        public void OnLoadEnd()
        {
            // Runs after loading ends and redraws when the study's presentation module list
            // differs in count from the image's list. For example, the image holds 1 module and
            // the study now has 2: the image takes the study list and is re-rendered without
            // resetting the window. It is skipped while the tags are expanded, when the image's
            // list is null, or when the picture box has no area.
            if (!_DICOMTagsExpanded)
            {
                if (ImageManipulator.HasImage)
                {
                    if (this.pbDICOMImage.Width > 0 && this.pbDICOMImage.Height > 0)
                    {
                        List<DICOMPresentationModule> dpmList = _CurrentStudy.DICOMPresentationModules;
                        if (dpmList != null && dpmList.Count > 0)
                        {
                            if (ImageManipulator.ImageInfo.MyDICOMPresentationModules != null &&
                                ImageManipulator.ImageInfo.MyDICOMPresentationModules.Count != dpmList.Count)
                            {
                                ImageManipulator.ImageInfo.MyDICOMPresentationModules = dpmList;

                                Bitmap img = new Bitmap(this.pbDICOMImage.Width, this.pbDICOMImage.Height);
                                ImageManipulator.ViewCurrentFile(this.pbDICOMImage.Width, this.pbDICOMImage.Height, false, false, null, ref img);
                                pbDICOMImage.Image = img;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the current frame into a new bitmap at the picture box size, and rescales the
        /// measurements. When the tags are expanded, the tag panel is stretched to the full height
        /// instead. The tag editor is resized and the control refreshed in both cases.
        /// </summary>
        public void ResetImageSize()
        {
            if (!_DICOMTagsExpanded)
            {
                if (ImageManipulator.HasImage)
                {
                    if (ImageManipulator.IsECG)
                        this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
                    if (this.pbDICOMImage.Width > 0 && this.pbDICOMImage.Height > 0)
                    {
                        Bitmap img = new Bitmap(this.pbDICOMImage.Width, this.pbDICOMImage.Height);
                        ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, true, true, ref img);
                        pbDICOMImage.Image = img;
                        _ToolsHandler.ResetScale();
                        if (ImageManipulator.IsECG)
                        {
                            // The ECG panel background is cut from the bottom-right corner of the
                            // rendered image, one pixel in from the edge, so the panel matches the
                            // image behind it. For example, with an 830×566 image and a 200×490
                            // panel, the source starts at (629, 75).
                            Bitmap annot = new Bitmap(pnlECGAnnotations.Width, pnlECGAnnotations.Height);
                            using (Graphics g = Graphics.FromImage(annot))
                            {
                                g.DrawImage(img, new Rectangle(0, 0, annot.Width, annot.Height), new Rectangle(img.Width - annot.Width - 1, img.Height - annot.Height - 1, annot.Width, annot.Height), GraphicsUnit.Pixel);
                            }
                            pnlECGAnnotations.BackgroundImage = annot;
                        }
                    }
                }
            }
            else
            {
                this.pnlDICOMTags.Height = Height;
            }
            this.dicomTagsList.DICOMObjectEditResize();
            Refresh();
        }

        /// <summary>
        /// Assign focus to this control (or rather its child invisible control).
        /// Focus needed in order this control to receive the keyboard events.
        /// </summary>
        public void SetFocusOnMe()
        {
            // btnDummy is a zero-width text box whose KeyDown is wired to ImageView_KeyDown.
            // Giving it focus is how this view receives key presses.
            this.ActiveControl = this.btnDummy;
            this.Focus();
            _Parent.Refresh();
        }

        /// <summary>
        /// Shows or hides the text overlay.
        /// </summary>
        public void ToggleAnnotations()
        {
            // For ECG images, the side panel's visibility follows the text flag, and
            // ResetImageSize redraws the panel background as well. For other images, the frame is
            // redrawn in place.
            if (ImageManipulator.HasImage)
            {
                ImageManipulator.ShowTexts = !ImageManipulator.ShowTexts;
                if (ImageManipulator.IsECG)
                {
                    pnlECGAnnotations.Visible = ImageManipulator.ShowTexts;
                    ResetImageSize();
                }
                else
                {
                    Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                    ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, true, true, ref img);
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Restores default display parameters (single layout, no zoom/flip/rotate).
        /// </summary>
        public void ResetDisplayParams()
        {
            if (ImageManipulator.HasImage)
            {
                // A grid is collapsed to 1×1 before the reset. The main form is then asked to fit
                // to screen through _ExecuteImageAction.
                if (ImageManipulator.Columns > 1 || ImageManipulator.Rows > 1)
                    SetSeriesLayout(1, 1);
                Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                ImageManipulator.ResetDisplayParemeters(ref img);
                _ExecuteImageAction(ImageActions.FitToScreen);
                this.Refresh();
            }
        }

        /// <summary>
        /// Applies window width/center preset.
        /// </summary>
        public void SelectPreset(int WW, int WC)
        {
            if (ImageManipulator.HasImage)
            {
                // The window width and centre are applied by SetWindow before the redraw, so the
                // new bitmap shows the preset.
                ImageManipulator.CurrentDisplayParameters.WindowWidth = WW;
                ImageManipulator.CurrentDisplayParameters.WindowCenter = WC;
                ImageManipulator.SetWindow();
                Bitmap img = new Bitmap(this.pbDICOMImage.Width, this.pbDICOMImage.Height);
                ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, true, true, ref img);
                pbDICOMImage.Image = img;
                this.Refresh();
            }
        }

        /// <summary>
        /// Applies lookup table by its index.
        /// </summary>
        public void SelectLUT(int LUTIndex)
        {
            if (ImageManipulator.HasImage)
            {
                // The LUT is applied before the redraw into a new bitmap.
                ImageManipulator.SelectLUT(LUTIndex);
                Bitmap img = new Bitmap(this.pbDICOMImage.Width, this.pbDICOMImage.Height);
                ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, true, true, ref img);
                pbDICOMImage.Image = img;
                this.Refresh();
            }
        }

        public void HideInitialTip()
        {
            lblTip.Visible = false;
        }

        /// <summary>
        /// Set by the owner of the split screen. It decides whether observer callbacks act and
        /// whether SelectMe does its work.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                _IsActive = value;
            }
        }

        public DICOMCommon.OnFileSentEventHandler OnFileSent
        {
            get
            {
                return _OnFileSent;
            }
            set
            {
                _OnFileSent = value;
            }
        }

        public DICOMCommon.OnStartFileSentHandler OnStartFileSent
        {
            get
            {
                return _OnStartFileSent;
            }
            set
            {
                _OnStartFileSent = value;
            }
        }

        public DICOMCommon.OnCloseFileSentHandler OnCloseFileSent
        {
            get
            {
                return _OnCloseFileSent;
            }
            set 
            {
                _OnCloseFileSent = value;
            }
        }

        public ToolsHandler CurrentToolsHandler
        {
            get
            {
                return _ToolsHandler;
            }
        }

        /// <summary>
        /// True once any bitmap is in the picture box. This includes the blank bitmap shown when a
        /// file cannot be found.
        /// </summary>
        public bool ImageOpened
        {
            get
            {
                return pbDICOMImage.Image != null;
            }
        }

        #region events

        /// <summary>
        /// Keeps reference to delegate instance assigned to event in main form.
        /// </summary>
        public DICOMViewLibrary.ExecuteImageAction ExecuteImageAction
        {
            // Menu handlers send their ImageActions through this delegate, so the main form can
            // keep its buttons in step.
            get
            {
                return _ExecuteImageAction;
            }
            set
            {
                _ExecuteImageAction = value;
            }
        }

        /// <summary>
        /// Keeps reference to delegate instance assigned to event in main form.
        /// </summary>
        public OnCinePause OnCinePauseAction
        {
            // StopPlaying invokes this with true.
            get
            {
                return _OnCinePause;
            }
            set 
            {
                _OnCinePause = value;
            }
        }

        /// <summary>
        /// Keeps reference to delegate instance assigned to event in main form.
        /// </summary>
        public OnCinePause OnCineStopAction
        {
            // ScrollImage invokes this with true when the user scrolls while cine is playing.
            get
            {
                return _OnCineStop;
            }
            set
            {
                _OnCineStop = value;
            }
        }

        /// <summary>
        /// Keeps reference to delegate instance assigned to event in main form.
        /// </summary>
        public AddSeriesToView AddSeriesToViewHandler
        {
            // btnSaveTags_Click passes it the thumbnail of the edited copy it creates.
            get
            {
                return _AddSeriesToView;
            }
            set
            {
                _AddSeriesToView = value;
            }
        }

        public ScrollImageThumbnail ScrollImageThumbnailHandler
        {
            get
            {
                return _ScrollImageThumbnailHandler;
            }
            set
            {
                _ScrollImageThumbnailHandler = value;
                // The tag viewer is given the same handler, so it can scroll thumbnails too.
                this.dicomTagsList.ScrollImageThumbnailHandler = value;
            }
        }
        #endregion

        public DICOMViewerDAL.Study CurrentStudy
        {
            get
            {
                return _CurrentStudy;
            }
        }

        /// <summary>
        /// Passed to SendToPACS for each send.
        /// </summary>
        public DicomSecurity DS
        {
            get
            {
                return _DicomSecurity;
            }
            set
            {
                _DicomSecurity = value;
            }
        }
    }
}
