using System;
using System.Collections.Generic;

namespace DICOMViewerDAL
{
    /// <summary>
    /// Handles all observers for the occurence of an action.
    /// </summary>
    /// When an action has been invoked by an observer, calls all the other observers.
    public class ViewerHandler : IViewerSubject
    {
        #region Fields
        private List<IViewerObserver> observers = new List<IViewerObserver>();
        #endregion

        #region Methodes
        /// <summary>
        /// Register new observer.
        /// </summary>
        /// <param name="o">New observer</param>
        public void RegisterObserver(IViewerObserver o)
        {
            this.observers.Add(o);
        }

        /// <summary>
        /// Remove specific observer.
        /// </summary>
        /// <param name="o">Observer to remove</param>
        public void RemoveObserver(IViewerObserver o)
        {
            this.observers.Remove(o);
        }
        /// <summary>
        /// Invoke the specific action of every observer.
        /// </summary>
        /// <param name="info">ViewerInfo that defines which information to display</param>
        /// <param name="action">Type of action to invoke</param>
        public void NotifyObservers(ViewerInfo info, ViewerAction action)
        {
            for (int i = this.observers.Count - 1; i >= 0; i--)
            {
                this.observers[i].Update(info, action);
            }
        }

        #endregion
    }
}
