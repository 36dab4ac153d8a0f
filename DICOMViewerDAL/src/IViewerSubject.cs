using System;
using System.Linq;

namespace DICOMViewerDAL
{
    /// <summary>
    /// All possible actions of a viewer of DICOM files.
    /// </summary>
    public enum ViewerAction
    {
        /// <summary>
        /// Start new viewing
        /// </summary>
        StartLoad,
        /// <summary>
        /// Read new file
        /// </summary>
        ReadFile,
        /// <summary>
        /// Load the first image of a series
        /// </summary>
        LoadFirstImage,
        /// <summary>
        /// Add new series
        /// </summary>
        AddSeries,
        /// <summary>
        /// Add new single image
        /// </summary>
        AddImage,
        /// <summary>
        /// Add single frame sequence
        /// </summary>
        AddSequence,
        /// <summary>
        /// Add new frame to sequence
        /// </summary>
        AddSequenceFrame,
        /// <summary>
        /// Add a file which is not in the opened patient study. 
        /// </summary>
        AddFileToInactiveStudy,
        /// <summary>
        /// Select that has been opened but is not selected
        /// </summary>
        SelectStudy,
        SelectStudyInTreeView = SelectStudy,
        /// <summary>
        /// Select series that currently isn't displaying
        /// </summary>
        SelectSeries,
        SeriesSelected = SelectSeries,
        /// <summary>
        /// Select a child element (image, sequence) of current series 
        /// </summary>
        SelectChild,
        ImageSelected = SelectChild
    }

    /// <summary>
    /// All classes that may have new viewer loads.
    /// </summary>
    public interface IViewerSubject
    {
        /// <summary>
        /// Adds new objects to the observer list.
        /// </summary>
        /// <param name="o">Object to register</param>
        void RegisterObserver(IViewerObserver o);
        /// <summary>
        /// Remove an object from the observer list
        /// </summary>
        /// <param name="o">Object to remove form the list</param>
        void RemoveObserver(IViewerObserver o);
        /// <summary>
        /// Calls the observers to update them about any overgone changes
        /// </summary>
        /// <param name="info">Specific information about the chosen image</param>
        /// <param name="action">Action invoked.</param>
        void NotifyObservers(ViewerInfo info, ViewerAction action);
    }
}
