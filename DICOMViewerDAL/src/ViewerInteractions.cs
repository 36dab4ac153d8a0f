using System;

namespace DICOMViewerDAL
{
    #region Delegates
    /// <summary>
    /// Delegate for the first image of a series has been loaded
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddFirstImage(ViewerInfo info);
    /// <summary>
    /// Delegate for adding a single image
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddImage(ViewerInfo info);
    /// <summary>
    /// Delegate for the case that new opened file is not in the active patient study.
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddInactiveFile(ViewerInfo info);
    /// <summary>
    /// Delegate for adding first image of a sequence
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddSequence(ViewerInfo info);
    /// <summary>
    /// Delegate for adding frame to existing sequence
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddSequenceFrame(ViewerInfo info);
    /// <summary>
    /// Delegate for adding new series
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void AddSeries(ViewerInfo info);
    #endregion

    /// <summary>
    /// Represents all classes that displays and interacts with the user.
    /// </summary>
    public class ViewerInteractions : IViewerObserver
    {
        #region Fields
        private AddFirstImage _AddFirstImageHandler;
        private AddInactiveFile _AddInactiveFileHandler;
        private AddSeries _AddSeriesHandler;
        private AddImage _AddImageHandler;
        private AddSequence _AddSequenceHandler;
        private AddSequenceFrame _AddSequenceFrameHandler;
        private SelectStudy _SelectStudyHandler;
        private SelectSeries _SelectSeriesHandler;
        private SelectChild _SelectChildHandler;
        #endregion

        #region Properties
        /// <summary>
        /// Method that invoked when need to load first file to view.
        /// </summary>
        public AddFirstImage AddFirstImageHandler
        {
            get { return this._AddFirstImageHandler; }
            set { this._AddFirstImageHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to view a file that is not on the same study as the viewed, or empty.
        /// </summary>
        public AddInactiveFile AddInactiveFileHandler
        {
            get { return this._AddInactiveFileHandler; }
            set { this._AddInactiveFileHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to load new series to view.
        /// </summary>
        public AddSeries AddSeriesHandler
        {
            get { return this._AddSeriesHandler; }
            set { this._AddSeriesHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to view new single image.
        /// </summary>
        public AddImage AddImageHandler
        {
            get { return this._AddImageHandler; }
            set { this._AddImageHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to view new sequence (1 frame).
        /// </summary>
        public AddSequence AddSequenceHandler
        {
            get { return this._AddSequenceHandler; }
            set { this._AddSequenceHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to add new sequence frame.
        /// </summary>
        public AddSequenceFrame AddSequenceFrameHandler
        {
            get { return this._AddSequenceFrameHandler; }
            set { this._AddSequenceFrameHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to select new study and display it.
        /// </summary>
        public SelectStudy SelectStudyHandler
        {
            get { return this._SelectStudyHandler; }
            set { this._SelectStudyHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to select new series and display it.
        /// </summary>
        public SelectSeries SelectSeriesHandler
        {
            get { return this._SelectSeriesHandler; }
            set { this._SelectSeriesHandler = value; }
        }
        /// <summary>
        /// Method that invoked when need to highlight new child element.
        /// </summary>
        public SelectChild SelectChildHandler
        {
            get { return this._SelectChildHandler; }
            set { this._SelectChildHandler = value; }
        }
        #endregion

        #region Methodes
        /// <summary>
        /// Passes the invoked action to the matching handler.
        /// </summary>
        /// <param name="info">Information about the loaded file</param>
        /// <param name="action">Action invoked by the user</param>
        public void Update(ViewerInfo info, ViewerAction action)
        {
            switch (action)
            {
                case ViewerAction.LoadFirstImage:
                    if (this._AddFirstImageHandler != null)
                    {
                        this._AddFirstImageHandler(info);
                    }
                    break;
                case ViewerAction.AddFileToInactiveStudy:
                    if (this._AddInactiveFileHandler != null)
                    {
                        this._AddInactiveFileHandler(info);
                    }
                    break;
                case ViewerAction.AddSeries:
                    if (this._AddSeriesHandler != null)
                    {
                        this._AddSeriesHandler(info);
                    }
                    break;
                case ViewerAction.AddImage:
                    if (this._AddImageHandler != null)
                    {
                        this._AddImageHandler(info);
                    }
                    break;
                case ViewerAction.AddSequence:
                    if (this._AddSequenceHandler != null)
                    {
                        this._AddSequenceHandler(info);
                    }
                    break;
                case ViewerAction.AddSequenceFrame:
                    if (this._AddSequenceFrameHandler != null)
                    {
                        this._AddSequenceFrameHandler(info);
                    }
                    break;
                case ViewerAction.SelectChild:
                    if (this._SelectChildHandler != null)
                    {
                        this._SelectChildHandler(info);
                    }
                    break;
                case ViewerAction.SelectSeries:
                    if (this._SelectSeriesHandler != null)
                    {
                        this._SelectSeriesHandler(info);
                    }
                    break;
                case ViewerAction.SelectStudy:
                    if (this._SelectStudyHandler != null)
                    {
                        this._SelectStudyHandler(info);
                    }
                    break;
            }
        }
        #endregion
    }
}
