using System;

namespace DICOMViewerDAL
{
    #region Delegates

    /// <summary>
    /// Delegate for the method the ViewerModel invokes for reading a file
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    /// <param name="action">Type of action to invoke</param>
    /// <remarks> Used when a new file is being read. Notify the Handler to notify all the observers, about the new file.</remarks>
    public delegate void ReadFile(ViewerInfo info, ViewerAction action);
    /// <summary>
    /// Delegate for the method the ViewerModel invokes to select new study
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void SelectStudy(ViewerInfo info);
    /// <summary>
    /// Delegate for the method the ViewerModel invokes to select new series.
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void SelectSeries(ViewerInfo info);
    /// <summary>
    /// Delegate for the method the ViewerModel invokes to select a chosen child element.
    /// </summary>
    /// <param name="info">Information about the loaded file</param>
    public delegate void SelectChild(ViewerInfo info);
    #endregion

    /// <summary>
    /// Represents all classes that need to act on a ViewerHandler action.
    /// </summary>
    public interface IViewerObserver
    {
        /// <summary>
        /// Act when the ViewerHandler invokes an action.
        /// </summary>
        /// <param name="info">Information about the loaded file</param>
        /// <param name="action">Action invoked by the ViewerHandler</param>
        void Update(ViewerInfo info, ViewerAction action);
    }

}
