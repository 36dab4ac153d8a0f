/*
 * Shows one study, series, image or sequence object as a clickable thumbnail picture with a
 * caption, and offers a context menu to send the object's files to a configured server or to open
 * their folder. Each public constructor first stores the object through SetInfoToControls, then
 * loads or defers the picture, then fills the send menu through SetPACSParameters. A click on the
 * picture or caption notifies the ViewerHandler observers and highlights the control. Selection is
 * held only in BackColor. A send runs RunSend in the background; _sendTask stays non-null while it
 * runs and blocks a second send, and progress goes out through the three callback properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;
using DICOMViewControlLibrary.Properties;

namespace DICOMViewControlLibrary
{
    public partial class DICOMThumbnail : UserControl
    {
        /// <summary>
        /// Passed on unchanged to PACSInteraction.SendToPACS, so it is called from within RunSend
        /// rather than from the menu click.
        /// </summary>
        public DICOMCommon.OnFileSentEventHandler OnFileSent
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
        /// <summary>
        /// Called from RunSend with the number of file paths before sending starts.
        /// </summary>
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
        /// <summary>
        /// Called from RunSend after _sendTask is cleared, with the success flag and either an
        /// empty message or the caught exception's message.
        /// </summary>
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

        private IThumbnail _objInfo = null;
        public IThumbnail ObjectInfo
        {
            get { return _objInfo; }
        }

        public bool IsSelected
        {
            get
            {
                // No separate flag exists: the result is true only while BackColor equals the
                // colour SetSelectedBackground applies, so anything else that sets BackColor also
                // changes this result.
                return BackColor == ColorTranslator.FromHtml("#62b6ff");
            }
        }

        /// <summary>
        /// Invoked by OnObjectSelected with the stored object, the FirstInSet flag, the log path
        /// and true; when null, selection only recolours the control.
        /// </summary>
        public DisplayChildren dDisplayChildren = null;
        /// <summary>
        /// Non-null from the menu click until RunSend finishes; while it is set, the send menu
        /// shows an error instead of starting another send.
        /// </summary>
        Task _sendTask = null;
        readonly object _sendLock = new object();

        public DICOMThumbnail()
        {
            InitializeComponent();
        }

        string _LocalAE;
        List<ServerInfo> _Servers;
        int _TimeOut;
        string _PathToLogs;
        DICOMCommon.OnFileSentEventHandler _OnFileSent;
        OnStartFileSentHandler _OnStartFileSent;
        OnCloseFileSentHandler _OnCloseFileSent;
        DicomSecurity _DicomSecurity;

        /// <summary>
        /// Stores the settings that RunSend reads later. Unless GlobalObjects.ViewerOnly is set,
        /// one menu entry per server is added under "Send to", each routed to
        /// sendToPACSToolStripMenuItem_Click, which reads the chosen ServerInfo from the clicked
        /// item's Tag.
        /// </summary>
        public void SetPACSParameters(string pLocalAE, List<ServerInfo> pServers, int pTimeOut, string pPathToLogs)
        {
            _LocalAE = pLocalAE;
            _Servers = pServers;
            _TimeOut = pTimeOut;
            _PathToLogs = pPathToLogs;

            if (!GlobalObjects.ViewerOnly)
            {
                CommonGUIFunctions.AddServersToContextMenu(sendToPACSToolStripMenuItem, _Servers, sendToPACSToolStripMenuItem_Click);
            }
            else
            {
                sendToPACSToolStripMenuItem.Visible = false;
            }
        }

        /// <summary>
        /// SetInfoToControls must run before ExctractThumbnailImage, because that method checks
        /// _objInfo for a "PR" series. The picture is loaded straight away from the first image in
        /// imgs. _ViewerHandler is assigned last, and the click handler does nothing while it is
        /// null.
        /// </summary>
        public DICOMThumbnail(List<ImageFile> imgs, IThumbnail objInfo, ViewerHandler pViewerHandler, 
            string pLocalAE, List<ServerInfo> pServers, int pTimeOut, string pPathToLogs, DicomSecurity pDicomSecurity)
        {
            InitializeComponent();

            if (objInfo is Series)
            {
                openFileLocationToolStripMenuItem.Visible = false;
            }

            _DicomSecurity = pDicomSecurity;
            SetInfoToControls(objInfo);
            ExctractThumbnailImage(imgs);
            Width = 123;

            SetPACSParameters(pLocalAE, pServers, pTimeOut, pPathToLogs);
            _ViewerHandler = pViewerHandler;
        }

        ViewerHandler _ViewerHandler = null;

        /// <summary>
        /// Leaves the picture empty so it can be supplied through SetThumbnailImage, except that a
        /// "PR" series gets its logo at once. The image click is wired here because
        /// ExctractThumbnailImage, which wires it in the other constructor, is not called.
        /// </summary>
        public DICOMThumbnail(IThumbnail objInfo, ViewerHandler pViewerHandler, 
            string pLocalAE, List<ServerInfo> pServers, int pTimeOut, string pPathToLogs, DicomSecurity pDicomSecurity)
        {
            InitializeComponent();            

            if (objInfo is Series)
            {
                openFileLocationToolStripMenuItem.Visible = false;
            }

            _DicomSecurity = pDicomSecurity;
            SetInfoToControls(objInfo);
            sclThumb.OnImageClick = new ImageClick(pbThumbImage_Click);
            SetPACSParameters(pLocalAE, pServers, pTimeOut, pPathToLogs);

            if (_objInfo is Series && (_objInfo as Series).Modality == "PR")
            {
                SetThumbnailImage(null);
            }

            _ViewerHandler = pViewerHandler;
        }

        /// <summary>
        /// A "PR" series always shows the GSPS logo, whatever bitmap is passed. Otherwise the given
        /// bitmap is shown, and null clears the picture.
        /// </summary>
        public void SetThumbnailImage(Bitmap bit)
        {
            if (_objInfo is Series && (_objInfo as Series).Modality == "PR")
            {
                sclThumb.SetImage(DICOMViewLibrary.ImgResources.GSPSLogo);
            }
            else
                sclThumb.SetImage(bit);
            Width = 123;
        }

        /// <summary>
        /// True after SetThumbnailImage with a non-null bitmap or the PR logo, and after a
        /// successful ExctractThumbnailImage.
        /// </summary>
        public bool IsThumbnailImageLoaded()
        {
            return sclThumb.IsImageLoaded();
        }

        /// <summary>
        /// Only highlights this control; other thumbnails keep their background until the caller
        /// resets them.
        /// </summary>
        public void OnObjectSelected(bool FirstInSet)
        {
            if (dDisplayChildren != null)
            {
                dDisplayChildren(_objInfo, FirstInSet, _PathToLogs, true);
            }
            
            SetSelectedBackground();
        }

        public void ResetBackground()
        {
            BackColor = Color.White;
        }
        public void SetSelectedBackground()
        {
            BackColor = ColorTranslator.FromHtml("#62b6ff");
        }

        /// <summary>
        /// The display text serves as the caption and as the tooltip on both the caption and the
        /// picture.
        /// </summary>
        private void SetInfoToControls(IThumbnail objInfo)
        {
            _objInfo = objInfo;

            lblObjectInfo.Text = objInfo.GetDisplayText();
            tt.SetToolTip(lblObjectInfo, lblObjectInfo.Text);
            sclThumb.SetToolTipToControls(lblObjectInfo.Text);
        }

        /// <summary>
        /// An empty list does nothing, not even wiring the image click, so only a caption click
        /// selects such a thumbnail. The frame comes from the first image's
        /// RepresentativeFrameNumber when it has one; for example, 5 renders frame 5, and null
        /// renders frame 0.
        /// </summary>
        private void ExctractThumbnailImage(List<ImageFile> imgs)
        {
            if (sclThumb != null && imgs.Count > 0) //get first thumb
            {
                int frame = 0;
                if (imgs[0].RepresentativeFrameNumber != null)
                {
                    frame = imgs[0].RepresentativeFrameNumber.Value;
                }

                if (_objInfo is Series && (_objInfo as Series).Modality == "PR")
                {
                    SetThumbnailImage(null);
                }
                else
                    sclThumb.ViewDICOMFile(imgs[0], frame, true);
                sclThumb.OnImageClick = new ImageClick(pbThumbImage_Click);        
            }
        }

        /// <summary>
        /// Builds a ViewerInfo for the observers: a Series sends SeriesSelected with its
        /// SeriesInstanceUID. Any other object sends ImageSelected with the SOPInstanceUID of its
        /// first image, and a Sequence also sets IsSequence. With no images no notification goes
        /// out, yet the control is still highlighted.
        /// </summary>
        private void pbThumbImage_Click(object sender, EventArgs e)
        {
            if (_ViewerHandler != null)
            {                
                ViewerInfo info = new ViewerInfo();
                info.AdditionalInfo = _objInfo;
                info.PatientDisplayString = _PathToLogs;

                if (_objInfo is Series)
                {
                    info.SeriesInstanceUID = (_objInfo as Series).SeriesInstanceUID;
                    _ViewerHandler.NotifyObservers(info, ViewerAction.SeriesSelected);
                }
                else //Image or Sequence
                {
                    List<ImageFile> imgs = null;
                    if (_objInfo is ImageThumbnail)
                    {
                        imgs = (_objInfo as ImageThumbnail).GetImages();
                    }
                    else //Sequence
                    {
                        imgs = (_objInfo as Sequence).GetImages();
                        info.IsSequence = true;
                    }
                    if (imgs != null && imgs.Count > 0)
                    {
                        info.SOPInstanceUID = imgs[0].SOPInstanceUID;
                        _ViewerHandler.NotifyObservers(info, ViewerAction.ImageSelected);
                    }
                }

                SetSelectedBackground();
            }
        }

        /// <summary>
        /// Server picked by the most recent menu click, read by RunSend when it runs.
        /// </summary>
        ServerInfo serv;

        /// <summary>
        /// The ServerInfo comes from the Tag that SetPACSParameters' menu entries carry.
        /// </summary>
        private void sendToPACSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_sendTask != null)
            {
                MessageForm msg = new MessageForm("Another send is in progress", MessageType.Error, MessageButtons.OK, "");
                msg.ShowDialog();
                //do nothing - another send process is already in progress
            }
            else
            {
                serv = (sender as ToolStripMenuItem).Tag as ServerInfo;
                _sendTask = null;
                lock (_sendLock) _sendTask = DICOMCommon.Task.Factory.StartNewBackgroud(() => RunSend());
            }
        }

        /// <summary>
        /// Gathers the file path of every image, reports the count, then sends them all in one
        /// SendToPACS call. An exception leaves bSuccess false and keeps its message. _sendTask is
        /// cleared before the close callback, so a new send can be started from within that
        /// callback.
        /// </summary>
        private void RunSend()
        {
            List<ImageFile> imgs = _objInfo.GetImages();
            string[] files = new string[imgs.Count];
            for (int i = 0; i < imgs.Count; i++)
            {
                files[i] = imgs[i].FilePath;
            }

            if (_OnStartFileSent != null) _OnStartFileSent(files.Length);

            bool bSuccess = false;
            string msg = "";
            try
            {
                bSuccess = PACSInteraction.SendToPACS(files, _LocalAE, serv.TargetAE,
                    serv.TargetHostName, serv.TargetPort, _TimeOut, serv.UseTLS, _DicomSecurity, _PathToLogs, OnFileSent);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            lock (_sendLock) _sendTask = null;

            if (_OnCloseFileSent != null) _OnCloseFileSent(bSuccess, msg);
        }

        /// <summary>
        /// Uses the folder of the object's first image and opens it only if that directory exists;
        /// the menu entry is hidden for Series.
        /// </summary>
        private void openFileLocationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(_objInfo.GetImages()[0].FilePath);
            if (System.IO.Directory.Exists(fi.DirectoryName))
            {
                System.Diagnostics.Process.Start(fi.DirectoryName);
            }
        }
    }
}
