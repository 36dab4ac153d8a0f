/*
 * Builds the main window from a patient list, a series list and an image area, plus an Image menu
 * for angle, contrast presets, LUTs and series layout. The constructor creates the file collection
 * and the viewer model, and registers the model as an observer of the collection's interactions
 * handler. It also reads the PACS settings from the config file and wires the delegates through
 * which the three views call each other. Paths from the command line, or dropped on the image
 * area, go through Open, which loads them and then tells each view that the load has ended.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DICOMCommon;
using DICOMViewControlLibrary;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DICOMViewer
{
    public class MainForm : Form
    {
        /// <summary>
        /// Command-line paths, opened in OnShown.
        /// </summary>
        private readonly string[] _Args;

        /// <summary>
        /// The files the program has read; its ViewerInteractionsHandler tells the observers what
        /// was read.
        /// </summary>
        public DICOMFilesCollection FilesCollection { get; private set; }

        /// <summary>
        /// Keeps what is displayed and turns each file read into the action the views take.
        /// </summary>
        public ViewerModel Model { get; private set; }

        /// <summary>
        /// Passed by reference to every load, which may change it.
        /// </summary>
        public List<HistoryItem> History = new List<HistoryItem>();

        public readonly PatientView PatientView = new PatientView();
        public readonly SeriesView SeriesView = new SeriesView();
        public readonly ImageView ImageView = new ImageView();
        private readonly ViewContainer _Container = new ViewContainer();
        /// <summary>
        /// Hidden until the Layout menu item shows it over the image area; its choice goes to
        /// ImageView.SetSeriesLayout.
        /// </summary>
        private readonly SeriesLayoutSelector _Layout = new SeriesLayoutSelector { Visible = false };

        // The window's menu: what no control's menu offers.
        private readonly ToolStripMenuItem _Angle = new ToolStripMenuItem("Angle"), _Presets = new ToolStripMenuItem("Presets"),
            _LUTs = new ToolStripMenuItem("LUT"), _LayoutItem = new ToolStripMenuItem("Layout");

        // The measurement functions the shown image offers (ResetToolsByImageMode), -1 where it offers none.
        private int _DistanceId = -1, _OpticalDensityId = -1, _AngleId = -1;

        public MainForm(string[] args)
        {
            _Args = args;
            Text = "DICOM Viewer";
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;

            Functions.USRegionsHandler = new USRegions.USRegions();
            Functions.USRegionsAvailable = true;

            FilesCollection = new DICOMFilesCollection();
            Model = new ViewerModel();
            // The model's reads are broadcast to every observer of the collection's handler, the
            // model itself included, because it is registered on the next line.
            Model.ReadFileHandler = (info, action) => FilesCollection.ViewerInteractionsHandler.NotifyObservers(info, action);
            FilesCollection.ViewerInteractionsHandler.RegisterObserver(Model);

            ImageView.Dock = DockStyle.Fill;
            _Container.Dock = DockStyle.Fill;
            _Container.Controls.Add(ImageView);
            SeriesView.Dock = DockStyle.Left;
            SeriesView.Width = 150;
            PatientView.Dock = DockStyle.Left;
            PatientView.Width = 240;
            // Docked controls added later take the outer place, so the patient list sits at the
            // left edge, the series list comes next, and the image area fills the rest.
            Controls.Add(_Container);
            Controls.Add(SeriesView);
            Controls.Add(PatientView);

            ToolStripMenuItem image = new ToolStripMenuItem("Image", null, _Angle, _Presets, _LUTs, _LayoutItem);
            image.DropDownOpening += (s, e) => FillImageMenu();
            _Angle.Click += (s, e) => ExecuteImageAction(ImageActions.StartAngle);
            _LayoutItem.Click += (s, e) => { _Layout.Location = _Container.Location; _Layout.Visible = true; _Layout.BringToFront(); };
            _Layout.ResetSeriesLayout = ImageView.SetSeriesLayout;
            Controls.Add(_Layout);
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.Add(image);
            Controls.Add(MainMenuStrip);

            // The settings of the program's config file: "Servers" holds "AE,host,port" of each server, separated by ";".
            string localAE = ConfigurationManager.AppSettings["LocalAE"];
            // TimeOut must be present and numeric, and each Servers entry needs three fields with
            // a port from 0 to 65535, or the constructor throws. For example,
            // "AE1,host1,104;AE2,host2,11112" gives two servers.
            int timeOut = int.Parse(ConfigurationManager.AppSettings["TimeOut"]);
            List<ServerInfo> servers = ConfigurationManager.AppSettings["Servers"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(','))
                .Select(s => new ServerInfo(s[0].Trim(), s[1].Trim(), ushort.Parse(s[2]), "", false, "", false, "", 0, 0, 0)).ToList();
            ImageView.CreateObserver(FilesCollection, _Container);
            ImageView.IsActive = true;
            ImageView.ExecuteImageAction = ExecuteImageAction;
            // When cine pauses, the current frame is shown again through GoToFrame.
            ImageView.OnCinePauseAction = paused => ImageView.GoToFrame(ImageView.ImageManipulator.CurrentFrameIndex);
            ImageView.OnCineStopAction = reset => ImageView.ResetCurrentUserTool(UserTools.Cine, reset);
            // true moves the series list to the next object, and false to the previous one.
            ImageView.ScrollImageThumbnailHandler = next => { if (next) SeriesView.NextObject(); else SeriesView.PreviousObject(); };
            ImageView.AddSeriesToViewHandler = series => SeriesView.AddOneSeries(series, GlobalObjects.PathToLogs, false);
            ImageView.SetPACSParameters(localAE, servers, timeOut, GlobalObjects.PathToLogs, false);
            ImageView.CreateMediaPlayer();

            SeriesView.SetPACSParameters(localAE, servers, timeOut, GlobalObjects.PathToLogs);
            SeriesView.CreateObserver(FilesCollection);
            // Shows the selected child, with a presentation-state series resolved to its image. It
            // then refreshes the measurement ids for the shown image and gives the series a
            // thumbnail if it has none yet.
            SeriesView.dDisplayChildren = (obj, first, logs, reload) =>
            {
                ImageView.ViewFirstFileInChild(ImageOfState(obj), null);
                // Only the three measurement ids are kept for ExecuteImageAction; they stay -1
                // until this first runs.
                ImageView.ResetToolsByImageMode(out _, out _, out _DistanceId, out _OpticalDensityId, out _AngleId, out _);
                if (!SeriesView.IsFirstThumbnailImageLoaded())
                    SeriesView.SetFirstThumbnailImage(ImageView.GetThumbnailFrame(ThumbnailsView.ThumbWidth, ThumbnailsView.ThumbHeight));
            };
            SeriesView.dRefreshMainContainer = refresh => _Container.Refresh();

            PatientView.SetPACSParameters(localAE, servers, 0, timeOut, GlobalObjects.PathToLogs, false, "", false);
            PatientView.CreateObserver(FilesCollection);
            PatientView.dDisplayStudySeries = (st, logs, reload) => SeriesView.DisplayParentObject(st, logs, true);
            PatientView.dCheckForEditedTags = ImageView.CheckForEditedTags;
            PatientView.dRefreshMeasurements = ImageView.CurrentToolsHandler.RefreshStudyMeasurements;
            PatientView.dDeleteStudyMeasurements = ImageView.CurrentToolsHandler.DeleteStudyMeasurements;
            PatientView.dRemoveMeasurementsFromMemory = ImageView.CurrentToolsHandler.RemoveMeasurementsFromMemory;
            PatientView.dCloseCurrentStudy = (patientId, studyUid, isCurrent) =>
            {
                // Only closing the study that is shown now clears the views.
                if (!isCurrent) return;
                // The header's edits are written first, so that the study's edited files are saved with them.
                ImageView.CheckForEditedTags();
                PatientView.OnCloseCurrentStudy();
                ImageView.ClearImage();
                SeriesView.ClearAll();
            };

            // Dropped files are opened the same way as command-line paths; the other arguments are
            // ignored.
            _Container.LoadFromDragDropHandler = (files, first, second, state) => Open(files);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Command-line paths are opened once, after the window is first shown.
            if (_Args.Length > 0)
                Open(_Args);
        }

        /// <summary>
        /// Reads what the command line names: a file, several files, a folder (with its DICOMDIR
        /// if it has one) or a DICOMDIR, and shows the first image.
        /// </summary>
        public List<Study> Open(string[] paths)
        {
            List<Study> studies;
            // Only a single existing folder is read as a directory; anything else, including
            // several folders, goes through LoadFiles.
            if (paths.Length == 1 && Directory.Exists(paths[0]))
                studies = FilesCollection.LoadDirectory(true, paths[0], true, ref History);
            else
                studies = FilesCollection.LoadFiles(true, paths, ref History);
            // The view got the series while its first file was read: show it again with all its images, in order.
            DICOMThumbnail shown = SeriesView.GetSelectedThumbnail();
            // The thumbnail is selected again only when something was loaded and one is selected.
            if (studies != null && studies.Count > 0 && shown != null)
                shown.OnObjectSelected(false);
            ImageView.OnLoadEnd();
            ImageView.ReloadFramesAnnotation();
            SeriesView.OnLoadEnd();
            return studies;
        }

        /// <summary>
        /// A presentation-state series is shown as the first image the state refers to, with the state applied.
        /// </summary>
        private IThumbnail ImageOfState(IThumbnail obj)
        {
            Series series = obj as Series;
            // Only a PR series whose SeriesInstanceUID matches a loaded presentation module is
            // resolved; any other object is returned unchanged.
            DICOMPresentationModule dpm = series == null || series.Modality != "PR" ? null : FilesCollection.DICOMPresentationModules.Find(m => m.SeriesInstanceUID == series.SeriesInstanceUID);
            ImageFile image = dpm == null ? null : FilesCollection.GetImagesByGSPS(dpm).FirstOrDefault();
            if (image == null)
                return obj;
            ImageThumbnail shown = new ImageThumbnail(image.ParentInfo as Series, 0, image.FilePath, image.SOPInstanceUID, "", "", FilesCollection);
            shown.dpm = dpm;
            // The image's representative frame is shown, or frame 0 when it has none.
            shown.FrameNumber = image.RepresentativeFrameNumber ?? 0;
            return shown;
        }

        /// <summary>
        /// The presets are read from the copy of ContrastPresets.xml that GlobalObjects.OnStart made
        /// (&lt;Preset Name="Lung" WW="1500" WC="-600" /&gt; each); the LUTs are the shown image's.
        /// </summary>
        private void FillImageMenu()
        {
            // Both submenus are rebuilt each time the Image menu opens, so they follow the shown
            // image, and the presets file is read again each time.
            _Presets.DropDownItems.Clear();
            string presets = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Program.ProductName, "ContrastPresets.xml");
            foreach (XElement preset in XDocument.Load(presets).Root.Elements("Preset"))
            {
                // ww and wc are declared inside the loop, so each item's handler keeps its own
                // pair.
                int ww = (int)preset.Attribute("WW"), wc = (int)preset.Attribute("WC");
                _Presets.DropDownItems.Add((string)preset.Attribute("Name"), null, (s, e) => ImageView.SelectPreset(ww, wc));
            }
            _LUTs.DropDownItems.Clear();
            string[] luts = ImageView.ImageManipulator.HasImage ? ImageView.ImageManipulator.GetLUTS() : null;
            for (int i = 0; luts != null && i < luts.Length; i++)
            {
                // Each item gets its own copy of i; without it, every handler would see the value
                // of i after the loop ends.
                int index = i;
                _LUTs.DropDownItems.Add(luts[i], null, (s, e) => ImageView.SelectLUT(index));
            }
            // LUT is disabled when no image is shown or the image offers no LUTs.
            _LUTs.Enabled = _LUTs.HasDropDownItems;
        }

        private void ExecuteImageAction(ImageActions action)
        {
            // Cine plays until the next action; a tool the mouse works replaces the one before it.
            bool playing = ImageView.ImageManipulator.CurrentCineParameters.Playing;
            // Any action taken while cine plays stops the cine first.
            if (playing)
                ImageView.ResetCurrentUserTool(UserTools.Cine);
            switch (action)
            {
                case ImageActions.ToggleAnnotations: ImageView.ToggleAnnotations(); break;
                // Tools driven by the mouse stop the tool in use before they start.
                case ImageActions.StartContrast: ImageView.StopCurrentTool(false); ImageView.StartContrast(); break;
                case ImageActions.StartZoom: ImageView.StopCurrentTool(false); ImageView.StartZoom(); break;
                case ImageActions.ZoomIn2: ImageView.ZoomIn(); break;
                case ImageActions.ZoomOut2: ImageView.ZoomOut(); break;
                case ImageActions.OneToOne: ImageView.OneToOne(); break;
                case ImageActions.FitToScreen: ImageView.FitToScreen(); break;
                case ImageActions.StartPan: ImageView.StopCurrentTool(false); ImageView.StartPan(); break;
                case ImageActions.StartScroll: ImageView.StopCurrentTool(false); ImageView.StartScroll(); break;
                case ImageActions.ResetDisplayParams: ImageView.ResetDisplayParams(); break;
                case ImageActions.FlipHorizontally: ImageView.FlipHorizontally(); break;
                case ImageActions.FlipVertically: ImageView.FlipVertically(); break;
                case ImageActions.Rotate90: ImageView.Rotate90(); break;
                case ImageActions.RotateMinus90: ImageView.RotateMinus90(); break;
                // Because a playing cine was just stopped, choosing StartCine while playing only
                // stops it; otherwise it starts at the file's frame rate.
                case ImageActions.StartCine: if (!playing) { ImageView.StartCine(ImageView.ImageManipulator.FrameRateFromCurrentFile); ImageView.PlayCine(); } break;
                // Measurement tools use the ids from the last ResetToolsByImageMode call.
                case ImageActions.StartDistance: ImageView.StopCurrentTool(false); ImageView.StartDistance(_DistanceId); break;
                case ImageActions.StartOpticalDensity: ImageView.StopCurrentTool(false); ImageView.StartOpticalDensity(_OpticalDensityId); break;
                case ImageActions.StartAngle: ImageView.StopCurrentTool(false); ImageView.StartAngle(_AngleId); break;
            }
        }
    }
}
