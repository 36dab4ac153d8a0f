using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DICOMViewerDAL;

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
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_Args.Length > 0)
                Open(_Args);
        }

        /// <summary>
        /// Reads what the command line names: a file, several files, a folder (with its DICOMDIR
        /// if it has one) or a DICOMDIR.
        /// </summary>
        public List<Study> Open(string[] paths)
        {
            if (paths.Length == 1 && Directory.Exists(paths[0]))
                return FilesCollection.LoadDirectory(true, paths[0], true, ref History);
            return FilesCollection.LoadFiles(true, paths, ref History);
        }
    }
}
