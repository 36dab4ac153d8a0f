using System;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Represents data manager, acting as observer for events by the user.
    /// </summary>
    /// Keeps all information about what is currently being displayed.
    public class ViewerModel : IViewerObserver
    {
        #region Fields
        private string _CurrentPatientID;
        private string _CurrentStudyUID;
        private string _CurrentSeriesUID;
        private string _CurrentImageUID;
        private bool _IsCurrentSequence;
        private string _CurrentSequenceString;

        private ReadFile _ReadFileHandler;
        private SelectStudy _SelectStudyHandler;
        private SelectSeries _SelectSeriesHandler;
        private SelectChild _SelectChildHandler;
        #endregion

        #region Properties
        /// <summary>
        /// Method to invoke when there is a need to read a file.
        /// </summary>
        public ReadFile ReadFileHandler
        {
            get { return this._ReadFileHandler; }
            set { this._ReadFileHandler = value; }
        }
        /// <summary>
        /// Method to invoke when there is a need to select new study.
        /// </summary>
        public SelectStudy SelectStudyHandler
        {
            get { return this._SelectStudyHandler; }
            set { this._SelectStudyHandler = value; }
        }
        /// <summary>
        /// Method to invoke when there is a need to select new series.
        /// </summary>
        public SelectSeries SelectSeriesHandler
        {
            get { return this._SelectSeriesHandler; }
            set { this._SelectSeriesHandler = value; }
        }
        /// <summary>
        /// Method to invoke when there is a need to select a child element.
        /// </summary>
        public SelectChild SelectChildHandler
        {
            get { return this._SelectChildHandler; }
            set { this._SelectChildHandler = value; }
        }
        #endregion

        #region Ctors and Dtors
        /// <summary>
        /// Creates the instance of the ViewerModel.
        /// </summary>
        public ViewerModel()
        {

        }
        #endregion

        #region Methodes
        /// <summary>
        /// When a ViewerHandler object invokes an action by user, need to update this object for the changes, and act on such changes.
        /// </summary>
        /// <param name="info">Specific information about the chosen image</param>
        /// <param name="action">Action invoked.</param>
        public void Update(ViewerInfo info, ViewerAction action)
        {
            switch (action)
            {
                case ViewerAction.StartLoad:
                    this._CurrentPatientID = "";
                    this._CurrentStudyUID = "";
                    this._CurrentSeriesUID = "";
                    this._CurrentImageUID = "";
                    this._IsCurrentSequence = false;
                    this._CurrentSequenceString = "";
                    break;
                case ViewerAction.ReadFile:
                    this.ReadFileToView(info);
                    break;
                case ViewerAction.LoadFirstImage:
                    break;
                case ViewerAction.SelectChild:
                    this._CurrentImageUID = info.SOPInstanceUID;
                    this._IsCurrentSequence = info.IsSequence;
                    break;
                case ViewerAction.SelectSeries:
                    this._CurrentSeriesUID = info.SeriesInstanceUID;
                    break;
                case ViewerAction.SelectStudy:
                    this._CurrentPatientID = info.PatientID;
                    this._CurrentStudyUID = info.StudyInstanceUID;
                    break;
            }
        }

        private void ReadFileToView(ViewerInfo info)
        {
            ViewerAction action;
            if (this._CurrentPatientID == "" || (info.PatientID == this._CurrentPatientID && info.StudyInstanceUID == this._CurrentStudyUID))
            {
                if (this._CurrentSeriesUID == "")
                {
                    this._CurrentImageUID = info.SOPInstanceUID;
                    this._IsCurrentSequence = info.IsSequence;
                    this._CurrentSeriesUID = info.SeriesInstanceUID;
                    this._CurrentStudyUID = info.StudyInstanceUID;
                    this._CurrentPatientID = info.PatientID;
                    this._CurrentSequenceString = info.SequenceString;
                    action = ViewerAction.LoadFirstImage;
                }
                else
                {
                    if (info.SeriesInstanceUID != this._CurrentSeriesUID)
                    {
                        action = ViewerAction.AddSeries;
                    }
                    else
                    {
                        if (!info.IsSequence)
                        {
                            action = ViewerAction.AddImage;
                        }
                        else
                        {
                            if (info.SequenceString != this._CurrentSequenceString)
                            {
                                action = ViewerAction.AddSequence;
                            }
                            else
                            {
                                action = ViewerAction.AddSequenceFrame;
                            }
                        }
                    }
                }
            }
            else
            {
                action = ViewerAction.AddFileToInactiveStudy;
            }
            if (this._ReadFileHandler != null)
            {
                this._ReadFileHandler(info, action);
            }

        }
        #endregion
    }
}
