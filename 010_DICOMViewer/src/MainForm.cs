using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewControlLibrary;
using DICOMViewerDAL;
using DICOMViewLibrary;

namespace DICOMViewer
{
    public class MainForm : Form
    {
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

        public List<HistoryItem> History = new List<HistoryItem>();

        public readonly PatientView PatientView = new PatientView();
        public readonly SeriesView SeriesView = new SeriesView();
        public readonly ImageView ImageView = new ImageView();
        private readonly ViewContainer _Container = new ViewContainer();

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
            Model.ReadFileHandler = (info, action) => FilesCollection.ViewerInteractionsHandler.NotifyObservers(info, action);
            FilesCollection.ViewerInteractionsHandler.RegisterObserver(Model);

            ImageView.Dock = DockStyle.Fill;
            _Container.Dock = DockStyle.Fill;
            _Container.Controls.Add(ImageView);
            SeriesView.Dock = DockStyle.Left;
            SeriesView.Width = 150;
            PatientView.Dock = DockStyle.Left;
            PatientView.Width = 240;
            Controls.Add(_Container);
            Controls.Add(SeriesView);
            Controls.Add(PatientView);

            List<ServerInfo> servers = new List<ServerInfo>();
            ImageView.CreateObserver(FilesCollection, _Container);
            ImageView.IsActive = true;
            ImageView.ExecuteImageAction = ExecuteImageAction;
            ImageView.SetPACSParameters(Program.ProductName, servers, 30, GlobalObjects.PathToLogs, false);
            ImageView.CreateMediaPlayer();

            SeriesView.SetPACSParameters(Program.ProductName, servers, 30, GlobalObjects.PathToLogs);
            SeriesView.CreateObserver(FilesCollection);
            SeriesView.dDisplayChildren = (obj, first, logs, reload) =>
            {
                ImageView.ViewFirstFileInChild(obj, null);
                if (!SeriesView.IsFirstThumbnailImageLoaded())
                    SeriesView.SetFirstThumbnailImage(ImageView.GetThumbnailFrame(ThumbnailsView.ThumbWidth, ThumbnailsView.ThumbHeight));
            };

            PatientView.SetPACSParameters(Program.ProductName, servers, 0, 30, GlobalObjects.PathToLogs, false, "", false);
            PatientView.CreateObserver(FilesCollection);
            PatientView.dDisplayStudySeries = (st, logs, reload) => SeriesView.DisplayParentObject(st, logs, true);

            _Container.LoadFromDragDropHandler = (files, first, second, state) => Open(files);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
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
            if (paths.Length == 1 && Directory.Exists(paths[0]))
                studies = FilesCollection.LoadDirectory(true, paths[0], true, ref History);
            else
                studies = FilesCollection.LoadFiles(true, paths, ref History);
            // The view got the series while its first file was read: show it again with all its images, in order.
            DICOMThumbnail shown = SeriesView.GetSelectedThumbnail();
            if (studies != null && studies.Count > 0 && shown != null)
                shown.OnObjectSelected(false);
            ImageView.OnLoadEnd();
            ImageView.ReloadFramesAnnotation();
            SeriesView.OnLoadEnd();
            return studies;
        }

        private void ExecuteImageAction(ImageActions action)
        {
            switch (action)
            {
                case ImageActions.ToggleAnnotations: ImageView.ToggleAnnotations(); break;
                case ImageActions.StartContrast: ImageView.StartContrast(); break;
                case ImageActions.StartZoom: ImageView.StartZoom(); break;
                case ImageActions.ZoomIn2: ImageView.ZoomIn(); break;
                case ImageActions.ZoomOut2: ImageView.ZoomOut(); break;
                case ImageActions.OneToOne: ImageView.OneToOne(); break;
                case ImageActions.FitToScreen: ImageView.FitToScreen(); break;
                case ImageActions.StartPan: ImageView.StartPan(); break;
                case ImageActions.StartScroll: ImageView.StartScroll(); break;
                case ImageActions.ResetDisplayParams: ImageView.ResetDisplayParams(); break;
                case ImageActions.FlipHorizontally: ImageView.FlipHorizontally(); break;
                case ImageActions.FlipVertically: ImageView.FlipVertically(); break;
            }
        }
    }
}
