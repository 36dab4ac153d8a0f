/*
 * Lists series thumbnails in the ThumbnailsView base, using its list, current index, collection
 * and panel. The current-series queries turn any exception, such as an out-of-range index or an
 * object that is not a Series, into false or an empty string. Series arrive either directly
 * through AddOneSeries or from viewer notifications wired in AttachObserverHandlers.
 * ShowStudySeries hides the thumbnails of other studies. The first-loaded flag is static, so all
 * SeriesView instances share it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{
    public partial class SeriesView : ThumbnailsView
    {
        public SeriesView() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only when the current thumbnail holds a Series whose modality is "PR", which the
        /// code treats as GSPS.
        /// </summary>
        public bool IsGSPSSelected()
        {
            try
            {
                return (_ObjectThumbnails[_CurObjectIdx].ObjectInfo as Series).Modality == "PR";
            }
            catch (Exception)
            {
                
                return false;
            }
        }

        public string GetCurrentPatientID()
        {
            try
            {
                return (_ObjectThumbnails[_CurObjectIdx].ObjectInfo as Series).StudyInfo.PatientInfo.PatientID;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string GetCurrentStudyUID()
        {
            try
            {
                return (_ObjectThumbnails[_CurObjectIdx].ObjectInfo as Series).StudyInfo.StudyInstanceUID;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Static, so one SeriesView's loading affects what CheckFirstLoaded reports for every
        /// other instance.
        /// </summary>
        static bool _FirstSeriesLoaded = false;

        /// <summary>
        /// Highlights the current thumbnail; a bad index is ignored.
        /// </summary>
        public void OnLoadEnd()
        {
            try
            {
                _ObjectThumbnails[_CurObjectIdx].SetSelectedBackground();
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// Routes the viewer's series-selection requests to the base SelectChild, and its
        /// add-series requests to AddSeriesFromViewerInfo.
        /// </summary>
        protected override void AttachObserverHandlers()
        {
            _ViewerInteractions.SelectSeriesHandler = new SelectSeries(SelectChild);
            _ViewerInteractions.AddSeriesHandler = new AddSeries(AddSeriesFromViewerInfo);
        }

        /// <summary>
        /// Re-runs the selection of the highlighted thumbnail with FirstInSet false;
        /// GetSelectedThumbnail must return a thumbnail here.
        /// </summary>
        public void ReselectSeries()
        {
            DICOMThumbnail selThumb = GetSelectedThumbnail();
            selThumb.OnObjectSelected(false);
        }

        /// <summary>
        /// Every thumbnail is unhighlighted, then only those of the given series' study stay
        /// visible, and the matching series becomes current and highlighted. If none matches,
        /// _CurObjectIdx keeps its old value. A null series resets all objects instead.
        /// </summary>
        public void ShowStudySeries(Series seriesToSelect)
        {
            if (seriesToSelect != null)
            {
                DICOMThumbnail thumb = null;
                for (int i = 0; i < _ObjectThumbnails.Count; i++)
                {
                    thumb = _ObjectThumbnails[i];
                    thumb.ResetBackground();
                    if ((thumb.ObjectInfo as Series).StudyInfo.StudyInstanceUID == seriesToSelect.StudyInfo.StudyInstanceUID)
                    {
                        thumb.Visible = true;

                        if ((thumb.ObjectInfo as Series).SeriesInstanceUID == seriesToSelect.SeriesInstanceUID)
                        {
                            _CurObjectIdx = i;
                            thumb.SetSelectedBackground();
                        }
                    }
                    else
                    {
                        thumb.Visible = false;
                    }
                }
            }
            else
            {
                ResetAllObjects(true);
            }
        }

        /// <summary>
        /// Looks up the study's series and stops at the first one, scanning from the end, whose UID
        /// matches, whether or not it was added. A new series is added without selection. If the
        /// viewer currently shows a "PR" series and the new one is not "PR", the new one is
        /// selected. The main container refreshes once more than one series is listed.
        /// </summary>
        private void AddSeriesFromViewerInfo(ViewerInfo info)
        {
            DoUiStuff(() =>
            {
                List<Series> list = _fColl.GetSeriesByStudy(info.AdditionalInfo as Study);
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].SeriesInstanceUID == info.SeriesInstanceUID)
                    {
                        if (FindLoadedObject(list[i]) == null)
                        {
                            AddOneSeries(list[i], _PathToLogs, false);

                            if (GetSelectedThumbnail() != null && (GetSelectedThumbnail().ObjectInfo as Series).Modality == "PR") // currently viewed series is GSPS
                            {
                                if (list[i].Modality != "PR") // newly loaded series is not GSPS 
                                {
                                    DICOMThumbnail thumb = FindLoadedObject(list[i]);
                                    if (thumb != null) thumb.OnObjectSelected(false);
                                }
                            }                          
                            if (_currentList.Count > 1 && dRefreshMainContainer != null) dRefreshMainContainer(true);
                        }
                        return; //repeated study loading
                    }
                }
            });
        }

        /// <summary>
        /// Builds the thumbnail from the series' images, so its picture loads at once. When
        /// selecting, the panel is refreshed before OnObjectSelected so the new thumbnail is
        /// painted first, and the main container is refreshed with false afterwards.
        /// </summary>
        public void AddOneSeries(IThumbnail series, string pPathToLogs, bool SelectNewSeriesInViewer = true)
        {
            List<ImageFile> imgs = series.GetImages();
            DICOMThumbnail tn = new DICOMThumbnail(imgs, series, _fColl.ViewerInteractionsHandler, 
                _LocalAE, _Servers, _TimeOut, pPathToLogs, _DicomSecurity);
            tn.OnFileSent = OnFileSent;
            tn.OnStartFileSent = OnStartFileSent;
            tn.OnCloseFileSent = OnCloseFileSent;

            tn.dDisplayChildren = dDisplayChildren;
            _ObjectThumbnails.Add(tn);
            tn.Visible = true;
            pnlThumbs.Controls.Add(tn);
            if (SelectNewSeriesInViewer)
            {
                pnlThumbs.Refresh();
                tn.OnObjectSelected(true);
            }
            _currentList.Add(series);

            if (SelectNewSeriesInViewer && dRefreshMainContainer != null) dRefreshMainContainer(false);
        }

        /// <summary>
        /// Returns null when the collection has no children. With NotFirst the picture comes from
        /// the first child's images. Otherwise it starts empty, except for a "PR" series, which
        /// shows the logo.
        /// </summary>
        protected override DICOMThumbnail AddParentThumbnail(IGenericDICOMCollection obj, bool NotFirst, string pPathToLogs)
        {
            List<IThumbnail> lst = obj.GetChildren();
            if (lst == null || lst.Count == 0)
            {
                return null;
            }
            else
            {
                if (NotFirst)
                {
                    List<ImageFile> imgs = lst[0].GetImages();
                    return new DICOMThumbnail(imgs, obj as IThumbnail, _fColl.ViewerInteractionsHandler, 
                        _LocalAE, _Servers, _TimeOut, pPathToLogs, _DicomSecurity);
                }
                else
                {
                    return new DICOMThumbnail(obj as IThumbnail, _fColl.ViewerInteractionsHandler, 
                        _LocalAE, _Servers, _TimeOut, pPathToLogs, _DicomSecurity);
                }
            }
        }

        /// <summary>
        /// Test-and-set: the first call returns false and every later call returns true, until
        /// SetFirstLoaded restores an earlier value.
        /// </summary>
        protected override bool CheckFirstLoaded()
        {
            bool wasLoaded = _FirstSeriesLoaded;
            _FirstSeriesLoaded = true;
            return wasLoaded;
        }

        protected override void SetFirstLoaded(bool WasLoaded)
        {
            _FirstSeriesLoaded = WasLoaded;
        }
    }
}
