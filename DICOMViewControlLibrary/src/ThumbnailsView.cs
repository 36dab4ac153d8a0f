/*
 * Shows the children of a DICOM parent collection as a scrolling strip of DICOMThumbnail controls
 * and tracks which child is current. CreateObserver must run first, because thumbnail creation
 * reads _fColl.ViewerInteractionsHandler. DisplayParentObject fills _currentList and builds,
 * reuses or appends thumbnails through LoadThumbnailToView and AddChildThumbnail. It keeps every
 * built thumbnail in _ObjectThumbnails, which FindLoadedObject searches. PreviousObject,
 * NextObject and SelectChild move _CurObjectIdx within _currentList, and
 * ViewChildrenOfSelectedThumbnail then highlights the matching thumbnail and scrolls it into view.
 * Subclasses hook in through the virtual members AttachObserverHandlers, AddParentThumbnail,
 * SetFirstLoaded and CheckFirstLoaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using DICOMViewerDAL;
using DICOMCommon;

namespace DICOMViewControlLibrary
{
  public class ThumbnailsView : UserControl
  {
        public static int ThumbWidth = 120;
   
        /// <summary>
        /// Height of thumbnail.
        /// </summary>
        public static int ThumbHeight = 120;
        /// <summary>
        /// Height of thumbnail along with slice info.
        /// </summary>
        public static int ThumbTotalHeight = 146;
        /// <summary>
        /// Width of thumbnail along with margin on both sides.
        /// </summary>
        public static int ThumbTotalWidth = 130;

        /// <summary>
        /// Each new thumbnail receives a copy of these three delegates when it is created, so
        /// changing them later does not affect thumbnails that already exist.
        /// </summary>
        DICOMCommon.OnFileSentEventHandler _OnFileSent;
        DICOMCommon.OnStartFileSentHandler _OnStartFileSent;
        DICOMCommon.OnCloseFileSentHandler _OnCloseFileSent;

        /// <summary>
        /// A protected variable used to set the local AE for DICOM networking of a WorkStation.
        /// </summary>
        protected string _LocalAE;
       
        /// <summary>
        /// A protected variable used to set List of servers.
        /// </summary> 
        protected List<ServerInfo> _Servers; 
      
        /// <summary>
        /// A protected variable used to set Time Out, type int
        /// </summary>
        protected int _TimeOut;
        protected string _PathToLogs; 
        /// <summary>
        /// Position in _currentList of the current child. Navigation keeps it between 0 and Count -
        /// 1.
        /// </summary>
        protected int _CurObjectIdx;
        /// <summary>
        /// Children of the parent collection currently on display. It is null until
        /// DisplayParentObject runs.
        /// </summary>
        protected List<DICOMViewerDAL.IThumbnail> _currentList;
        protected DICOMCommon.DicomSecurity _DicomSecurity;

    /// <summary>
    /// Reads true when the panel flows TopDown. Setting true selects TopDown and setting false
    /// selects LeftToRight.
    /// </summary>
    public bool IsHorizontal
    {
      get
      {
        return pnlThumbs.FlowDirection == FlowDirection.TopDown;
      }
      set
      {
        pnlThumbs.FlowDirection = value ? FlowDirection.TopDown : FlowDirection.LeftToRight;
      }
    }

    public OnFileSentEventHandler OnFileSent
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
    public OnStartFileSentHandler OnStartFileSent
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
    public OnCloseFileSentHandler OnCloseFileSent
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
    /// <summary>
    /// Returns and/or sets the current index.
    /// </summary>
    public int CurrentObjectIndex
    {
      get
      {
        return _CurObjectIdx;
      }
      set
      {
        _CurObjectIdx = value;
      }
    }

    /// <summary>
    /// Returns and/or sets the current objects count.
    /// </summary>
    public int CurrentObjectsCount
    {
      // Falls back to 1 rather than 0 when no list has been loaded.
      get
      {
        if (_currentList != null)
        {
          return _currentList.Count;
        }
        else
        {
          return 1;
        }
      }
    }

    public DICOMCommon.DicomSecurity DS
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


    protected DICOMFilesCollection _fColl = null;
    /// <summary>
    /// Every thumbnail built so far, including hidden ones and PR thumbnails that were never added
    /// to the panel.
    /// </summary>
    protected List<DICOMThumbnail> _ObjectThumbnails = new List<DICOMThumbnail>();
    public DisplayChildren dDisplayChildren = null;
    public RefreshMainContainer dRefreshMainContainer = null;
    protected ViewerInteractions _ViewerInteractions = null;

    /// <summary>
    /// Double buffering and painting everything in WM_PAINT reduce flicker while many thumbnails
    /// repaint.
    /// </summary>
    public ThumbnailsView()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      DoubleBuffered = true;
      InitializeComponent();
    }

    /// <summary>
    /// The order matters: _fColl and _ViewerInteractions must exist before subclasses attach
    /// handlers, and registration comes last so no notification arrives before the handlers are in
    /// place.
    /// </summary>
    public void CreateObserver(DICOMFilesCollection fColl)
    {
      _fColl = fColl;

      _ViewerInteractions = new ViewerInteractions();
      AttachObserverHandlers();

      _fColl.ViewerInteractionsHandler.RegisterObserver(_ViewerInteractions);
    }

    protected virtual void AttachObserverHandlers()
    {
    }

    /// <summary>
    /// Returns the selected DICOMThumbnail.
    /// </summary>
    /// <returns>DICOMThumbnail object.</returns>
    public DICOMThumbnail GetSelectedThumbnail()
    {
      DICOMThumbnail thumb;
      // Scans from the last panel child backwards, so if several are selected the one added latest
      // wins. Every child is treated as a DICOMThumbnail.
      for (int i = pnlThumbs.Controls.Count - 1; i >= 0; i--)
      {
        thumb = pnlThumbs.Controls[i] as DICOMThumbnail;
        if (thumb.IsSelected)
        {
          return thumb;
        }
      }
      return null;
    }

   

    /// <summary>
    /// Clears all highlights and moves the index to the clicked child. If no match is found, the
    /// index stays unchanged. dDisplayChildren must be set before this runs.
    /// </summary>
    protected void SelectChild(ViewerInfo info)
    {
      ResetAllObjects(false);
      int clicked = _currentList.FindIndex(t => t.EqualTo(info.AdditionalInfo as IThumbnail));
      if (clicked >= 0) _CurObjectIdx = clicked;

      dDisplayChildren.Invoke(info.AdditionalInfo as IThumbnail, false, info.PatientDisplayString, true);
    }

    /// <summary>
    /// Only hides the thumbnails. They stay in _ObjectThumbnails and in the panel, so
    /// LoadThumbnailToView can find and reuse them later.
    /// </summary>
    public void ClearAll()
    {
      for (int i = _ObjectThumbnails.Count - 1; i >= 0; i--)
      {
        _ObjectThumbnails[i].Visible = false;
      }

      Refresh();

      if (dRefreshMainContainer != null)
        dRefreshMainContainer.Invoke(false);
    }

    /// <summary>
    /// Multiplies the child count by the per-item size. For example, 5 children give 5 × 130 = 650
    /// when IsHorizontal is true and 5 × 146 = 730 otherwise. A null list gives 0.
    /// </summary>
    public int GetThumbnailsTotalSize()
    {
      int result = 0;
      if (_currentList != null)
      {
        if (IsHorizontal)
        {
          return _currentList.Count * ThumbTotalWidth;
        }
        else
        {
          return _currentList.Count * ThumbTotalHeight;
        }
      }
      return result;
    }

    public void SetFirstThumbnailImage(Bitmap bit)
    {
      // Throws if no list has been loaded yet. Does nothing when the first child has no thumbnail.
      if (_currentList.Count > 0)
      {
        DICOMThumbnail thmb = null;

        thmb = FindLoadedObject(_currentList[0]);
        if (thmb != null)
          thmb.SetThumbnailImage(bit);
      }
    }

    /// <summary>
    /// An empty list counts as loaded, so callers waiting on the first image do not wait forever.
    /// </summary>
    public bool IsFirstThumbnailImageLoaded()
    {
      if (_currentList.Count > 0)
      {
        DICOMThumbnail thmb = null;

        thmb = FindLoadedObject(_currentList[0]);
        return ((thmb != null) && thmb.IsThumbnailImageLoaded());
      }
      else
      {
        return true;
      }
    }

    public void DisplayParentObject(IGenericDICOMCollection parObject, string pPathToLogs, bool ReloadAll)
    {
      // A full reload resets the index and hides everything. SetFirstLoaded(false) lets a subclass
      // auto-select the first thumbnail that loads.
      if (ReloadAll)
      {
        _CurObjectIdx = 0;

        ClearAll();
        _currentList = parObject.GetChildren();
        SetFirstLoaded(false);
        if (_currentList != null && _currentList.Count > 0)
        {
          IThumbnail obj = null;
          for (int i= 0; i < _currentList.Count; i++)
          {
            obj = _currentList[i];
          
            LoadThumbnailToView(obj, pPathToLogs);
          }
        }
      }
      else
      {
        if(_currentList==null) _currentList = new List<IThumbnail>();

        // The incremental path does work only when the child count has changed. Equal counts are
        // treated as no change.
        List<DICOMViewerDAL.IThumbnail> children = parObject.GetChildren();
        if (children.Count != _currentList.Count)
        {
          DICOMViewerDAL.IThumbnail obj;
          // Walks the children from last to first. A new child in the last position is appended.
          // For example, a list of 3 becomes 4 with the new item at index 3.
          for (int i = children.Count - 1; i >= 0; i--)
          {
             obj = children[i];
            bool child_is_in_list = false;
            bool child_is_first = (i == children.Count - 1);
            for (int j = _currentList.Count - 1; j >= 0; j--)
            {
              if (obj.EqualTo(_currentList[j]))
              {
                child_is_in_list = true;
                break;
              }
            }
            if (!child_is_in_list)
            {
              if (child_is_first)
              {

                DICOMThumbnail thmb = AddChildThumbnail(obj, true, pPathToLogs);
                if (thmb != null)
                {
                  thmb.OnFileSent = _OnFileSent;
                  thmb.OnStartFileSent = _OnStartFileSent;
                  thmb.OnCloseFileSent = _OnCloseFileSent;
                  thmb.dDisplayChildren = dDisplayChildren;
                  _ObjectThumbnails.Add(thmb);
                  thmb.Visible = true;
                    pnlThumbs.Controls.Add(thmb);
                    pnlThumbs.Refresh();
                }
              }
              else
              {
                foreach (DICOMThumbnail t in _ObjectThumbnails) t.Dispose();
                pnlThumbs.Controls.Clear();
                _ObjectThumbnails.Clear();
                DisplayParentObject(parObject, pPathToLogs, true);
              }
            }
          }
          // Refreshes the list from the parent so that later count comparisons and indexing use
          // the new children.
          _currentList = parObject.GetChildren();
        }
        else
        {
          // Counts match, so the first child is redisplayed instead. The path to logs is passed as
          // the third argument.
          if(_currentList.Count>0)
            dDisplayChildren.Invoke(_currentList[0],false, pPathToLogs, false);
        }
      }
    }

    /// <summary>
    /// Select the previous child.
    /// </summary>
    public void PreviousObject()
    {
      if (_currentList != null)
      {
        // Stays on the first child rather than wrapping around.
        if (_CurObjectIdx > 0)
        {
          _CurObjectIdx--;
          ViewChildrenOfSelectedThumbnail(false);
        }
      }
    }

    /// <summary>
    /// Select the next child.
    /// </summary>
    public void NextObject()
    {
      if (_currentList != null)
      {
        // Stays on the last child rather than wrapping around.
        if (_CurObjectIdx < _currentList.Count - 1)
        {
          _CurObjectIdx++;
          ViewChildrenOfSelectedThumbnail(false);
        }
      }
    }

    /// <summary>
    /// Set the first child as selected child.
    /// </summary>
    public void ResetAllObjects(bool SetInvisible = false)
    {
      DICOMThumbnail thmb = null;

      // Clears the highlight on every thumbnail. Hiding them and resetting the index to 0 happen
      // only when SetInvisible is true.
      for (int i = _ObjectThumbnails.Count - 1; i >= 0; i--)
      {
        thmb = _ObjectThumbnails[i];
        if (thmb != null)
        {
          thmb.ResetBackground();

          if (SetInvisible)
          {
            thmb.Visible = false;
          }
        }
      }

      if (SetInvisible)
      {
        _CurObjectIdx = 0;
      }
    }

    /// <summary>
    /// Sets the local AE, List of servers, timeout, path to logs.
    /// </summary>
    /// <param name="pLocalAE"></param>
    /// <param name="pServers"></param>
    /// <param name="pTimeOut"></param>
    /// <param name="pPathToLogs"></param>
    public void SetPACSParameters(string pLocalAE, List<ServerInfo> pServers, int pTimeOut, string pPathToLogs)
    {
      // Thumbnails receive these values only through their constructor in AddChildThumbnail, so
      // set them before thumbnails are built.
      _LocalAE = pLocalAE;
      _Servers = pServers;
      _TimeOut = pTimeOut;
      _PathToLogs = pPathToLogs;
    }

    /// <summary>
    /// The base version builds nothing for parent collections, so LoadThumbnailToView returns early
    /// for them unless a subclass overrides this method.
    /// </summary>
    protected virtual DICOMThumbnail AddParentThumbnail(IGenericDICOMCollection thumbObj, bool FirstLoaded, string pPathToLogs)
    {
      return null;
    }


    /// <summary>
    /// Adds Child Thumbnail based on IThumbnail Object.
    /// </summary>
    /// <param name="thumbObj"></param>
    /// <param name="FirstLoaded"></param>
    /// <returns></returns>
    public virtual DICOMThumbnail AddChildThumbnail(IThumbnail thumbObj, bool FirstLoaded, string pPathToLogs)
    {
      // Children with no images get no thumbnail. When FirstLoaded is true, the image list is
      // handed straight to the constructor.
      List<ImageFile> images = thumbObj.GetImages();
      if (images == null || images.Count == 0)
      {
        return null;
      }
      else if (FirstLoaded)
      {
          return new DICOMThumbnail(images, thumbObj, _fColl.ViewerInteractionsHandler, _LocalAE, _Servers, _TimeOut, pPathToLogs, _DicomSecurity);
      }
      else
      {
          return new DICOMThumbnail(thumbObj, _fColl.ViewerInteractionsHandler, _LocalAE, _Servers, _TimeOut, pPathToLogs, _DicomSecurity);
      }
    }

    protected virtual void SetFirstLoaded(bool WasLoaded)
    {
    }
    /// <summary>
    /// Returns true in the base class, so the auto-selection of the first thumbnail in
    /// LoadThumbnailToView happens only in subclasses that override this.
    /// </summary>
    protected virtual bool CheckFirstLoaded()
    {
      return true;
    }

    /// <summary>
    /// Matches by IThumbnail.EqualTo rather than by reference, so a thumbnail built for an earlier,
    /// equal object is found and reused.
    /// </summary>
    protected DICOMThumbnail FindLoadedObject(DICOMViewerDAL.IThumbnail newObj)
    {
      DICOMThumbnail thmb = null;

      for (int i = _ObjectThumbnails.Count - 1; i >= 0; i--)
      {
        thmb = _ObjectThumbnails[i];
        if (thmb.ObjectInfo.EqualTo(newObj))
        {
          return thmb;
        }
      }
      return null;
    }

    /// <summary>
    /// Runs the action on the UI thread and blocks until it finishes. Any exception it raises is
    /// swallowed.
    /// </summary>
    protected void DoUiStuff(Action a)
    {
      try
      {
        if (InvokeRequired)
          Invoke(new System.Windows.Forms.MethodInvoker(a.Invoke));
        else
          a();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Requires _CurObjectIdx to be a valid index into _currentList. Returns false when that child
    /// has no thumbnail, for example because it has no images.
    /// </summary>
    protected bool ViewChildrenOfSelectedThumbnail(bool FirstInSet)
    {
      ResetAllObjects(false);

      DICOMThumbnail thmb = FindLoadedObject(_currentList[_CurObjectIdx]);
      if (thmb != null)
      {
        thmb.OnObjectSelected(FirstInSet);
        pnlThumbs.ScrollControlIntoView(thmb);
        return true;
      }
      else
        return false;
    }

    private void LoadThumbnailToView(Object thumbObj, string pPathToLogs)
    {
      DICOMThumbnail thmb = null;

        // A hidden thumbnail that is already in the panel is reused. It only becomes visible again
        // and is not added a second time.
        thmb = FindLoadedObject(thumbObj as DICOMViewerDAL.IThumbnail);
        bool AddControl = false;
        if (thmb == null)
        {
            if (thumbObj is IGenericDICOMCollection)
            {
                // A positive thumbnail index selects the constructor that receives the image list
                // up front.
                thmb = AddParentThumbnail(thumbObj as IGenericDICOMCollection, ((thumbObj as IThumbnail).GetThumbnailIndex() > 0), pPathToLogs);
            }
            else
            {
                thmb = AddChildThumbnail(thumbObj as IThumbnail, ((thumbObj as IThumbnail).GetThumbnailIndex() > 0), pPathToLogs);
            }

            if (thmb == null)
            {
                return;
            }
            thmb.OnFileSent = _OnFileSent;
            thmb.OnStartFileSent = _OnStartFileSent;
            thmb.OnCloseFileSent = _OnCloseFileSent;
            thmb.dDisplayChildren = dDisplayChildren;
            _ObjectThumbnails.Add(thmb);
            AddControl = true;

            // Presentation-state (PR) objects still get a thumbnail and are tracked, but they are
            // never added to the panel.
            if (thumbObj is DICOMViewerDAL.ImageThumbnail)
            {
                if ((thumbObj as DICOMViewerDAL.ImageThumbnail).SeriesInfo.Modality == "PR")
                    AddControl = false;
            }
        }
      thmb.Visible=true;

      if (AddControl)
      {
          pnlThumbs.Controls.Add(thmb);
      }

      pnlThumbs.Refresh();

        // While the subclass reports that the first child is not shown yet, the current child is
        // selected. The flag is set only once that selection succeeds.
        if (!CheckFirstLoaded())
        {
            if (ViewChildrenOfSelectedThumbnail(true))
            {
                SetFirstLoaded(true);
            }
        }

      if (dRefreshMainContainer != null)
        dRefreshMainContainer.Invoke(false);
    }

    /// <summary>
    /// Adds new thumbnail to the view.
    /// </summary>
    /// <param name="thumbObj">Thumbnail object.</param>
    public void AddNewThumbnailToView(DICOMViewerDAL.IThumbnail thumbObj, int InsertBefore = -1)
    {
      // Unlike LoadThumbnailToView, this path wires only dDisplayChildren and passes an empty log
      // path.
      DICOMThumbnail thmb = null;

      thmb = FindLoadedObject(thumbObj);
      if (thmb == null)
      {
        thmb = AddChildThumbnail(thumbObj, true, "");
        if (thmb == null)
        {
          return;
        }
        thmb.dDisplayChildren = dDisplayChildren;
        // -1 or any position past the end appends the thumbnail. Otherwise it is inserted, so
        // InsertBefore = 2 places it third in both the list and the panel.
        if (InsertBefore == -1 || InsertBefore > _ObjectThumbnails.Count)
          _ObjectThumbnails.Add(thmb);
        else
        {
          _ObjectThumbnails.Insert(InsertBefore, thmb);
        }

        // add thumbnail to UI panel and suspend layout until all elements have been added
        pnlThumbs.SuspendLayout();
        pnlThumbs.Controls.Add(thmb);
        if (InsertBefore != -1)
        {
          pnlThumbs.Controls.SetChildIndex(thmb, InsertBefore);
        }
        pnlThumbs.ResumeLayout();
      }
      thmb.Visible = true;
    }


    /// <summary>
    /// Disposes the designer container. The thumbnails are panel children and are disposed with the
    /// control tree.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }




    #region Component Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The flow panel that holds the thumbnails. Its FlowDirection is what IsHorizontal reads and
    /// writes.
    /// </summary>
    protected System.Windows.Forms.FlowLayoutPanel pnlThumbs;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.pnlThumbs = new System.Windows.Forms.FlowLayoutPanel();
      this.SuspendLayout();
      // 
      // pnlThumbs
      // 
      this.pnlThumbs.AutoScroll = true;
      this.pnlThumbs.BackColor = System.Drawing.Color.FromArgb(9, 40, 68);
      this.pnlThumbs.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlThumbs.Location = new System.Drawing.Point(0, 0);
      this.pnlThumbs.Margin = new System.Windows.Forms.Padding(0);
      this.pnlThumbs.Name = "pnlThumbs";
      this.pnlThumbs.Size = new System.Drawing.Size(150, 300);
      this.pnlThumbs.TabIndex = 1;
      // 
      // ThumbnailsView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(9, 40, 68);
      this.Controls.Add(this.pnlThumbs);
      this.Name = "ThumbnailsView";
      this.Size = new System.Drawing.Size(150, 300);
      this.ResumeLayout(false);

    }
    #endregion

  }
}
