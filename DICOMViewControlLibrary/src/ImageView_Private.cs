/*
 * Loads the current file into the view and decides how it appears: a rendered image, a structured
 * report as HTML, a video, an encapsulated PDF opened outside, or another embedded document
 * offered for saving. The DICOM object is opened through the minoVel COM wrapper and released with
 * Marshal.ReleaseComObject once used. Mouse and keyboard input is routed either to the
 * manipulator's user tool or to the measurement tools. Save As picks formats from the file type. A
 * PACS send runs on a background task, with one send allowed at a time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;
using minoVel;
using System.Runtime.InteropServices;
using System.IO;
using DICOMViewLibrary;
using System.Diagnostics;

namespace DICOMViewControlLibrary
{
    //Partial class responsible for showing header and display images
    public partial class ImageView : DICOMViewControlLibrary.ScaledImage
    {
        /// <summary>
        /// Resets every content surface for the new file, then renders it. A file listed in the
        /// study's EditedFiles gets a writable tag list, and all others are read-only with the Edit
        /// button. Loading returns early when no current image can be set or the picture box has no
        /// width. A missing file shows a message and a blank bitmap.
        /// </summary>
        private void LoadCurrentImageFile(bool SetWindow, bool FromFrameScrolling, DICOMPresentationModule dpm, UpdateImageByConfig _UpdateImageByConfig)
        {
            bool IsEditedFile = false;
            foreach (DICOMViewerDAL.ChangedDICOMImage cdi in _CurrentStudy.EditedFiles)
            {
                if (cdi.NewPath == ImageManipulator.CurrentImagePath)
                {
                    IsEditedFile = true;
                    break;
                }
            }
            dicomTagsList.ReadOnly = !IsEditedFile;
            btnSaveTags.Visible = dicomTagsList.ReadOnly && !ImageManipulator.IsGSPSSelected() ;
            dicomTagsList.ContextMenuStrip = (IsEditedFile) ? null : mnuTags;
            dicomTagsList.DICOMObjectEditResize();
            // Cleared so that the next header toggle reads this file's tags, not the previous
            // file's.
            _TagsLoaded = false;
            pnlHTMLReport.Visible = false;
            _IsSRReport = false;
            pnlECGAnnotations.Visible = false;

            this.Refresh();
            if (mediaPlayer != null)
            {
                mediaPlayer.Ctlcontrols.stop();
                mediaPlayer.Visible = false;
            }

            if (!ImageManipulator.SetCurrentImage())
                return;
            if (pbDICOMImage.Width == 0) return;

            int h = pbDICOMImage.Height;
            // A zero-height picture box borrows the tag panel's height, so the bitmap is still
            // valid. For example, 830×0 becomes 830×107 with the designer layout.
            if (h == 0)
                h = this.pnlDICOMTags.Height;
            Bitmap img = new Bitmap(this.pbDICOMImage.Width, h);

            if (!File.Exists(ImageManipulator.CurrentImagePath))
            {
                MessageForm mf = new MessageForm("File '" + ImageManipulator.CurrentImagePath + "' can't be found, verify that it was not deleted or moved", MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();

                pbDICOMImage.Image = img;
                pbDICOMImage.Visible = true;
                this.Refresh();
                return;
            }

            ImageManipulator.ViewCurrentFile(this.pbDICOMImage.Width, h, SetWindow, false, dpm, ref img, _UpdateImageByConfig);
            lblTip.Visible = false;

            minoVel.DCXOBJ myDICOMObject = null;
            bool PermissionShown = false;
            // Tags are read only while the header label is showing. The object opened for them is
            // reused below, so the file is not opened twice.
            if (lblDICOMTags.Visible == true)
            {
                myDICOMObject = LoadTagsForDisplay(out PermissionShown);
            }

            // A file without pixels is checked for embedded content, unless a permission error was
            // already shown.
            if (!ImageManipulator.HasImage && !PermissionShown)
            {
                if (myDICOMObject == null)
                {
                    myDICOMObject = OpenDICOMFile(out PermissionShown);
                }

                if (myDICOMObject != null)
                {
                    // A PDF is opened by ExtractEmbeddedDocument, which still returns false, so
                    // the report and video check also runs. Other document types return true and
                    // skip that check.
                    if (!ExtractEmbeddedDocument(myDICOMObject))
                    {
                        ExtractEmbeddedContentToView(myDICOMObject);
                    }
                    pbDICOMImage.ContextMenuStrip = mnuHTML;
                    if (Marshal.IsComObject(myDICOMObject)) Marshal.ReleaseComObject(myDICOMObject);
                }
            }
            else
            {
                // Image files get the tools menu, while reports and videos get mnuHTML. The COM
                // object is released on both paths.
                pbDICOMImage.ContextMenuStrip = mnuTools; // context menu for image
                if (myDICOMObject != null && Marshal.IsComObject(myDICOMObject)) Marshal.ReleaseComObject(myDICOMObject);
            }

            if (ImageManipulator.IsECG)
            {
                LoadECGAnnotations();
            }

            pbDICOMImage.Image = img;

            // Scrolling between frames keeps zoom, pan and flips. A fresh load resets them and
            // fits the image to the screen.
            if (!FromFrameScrolling) ResetDisplayParams();
            pbDICOMImage.Visible = true;
            this.Refresh();
            // Forces full collections after each load, with GetTotalMemory(true) and then
            // GC.Collect.
            GC.GetTotalMemory(true);
            GC.Collect();
        }

        private void LoadECGAnnotations()
        {
            // At the view's right edge, as high as the view, as its background (ResetImageSize) takes it: Mono leaves a hidden
            // panel as it was when the view is resized, anchors or not.
            pnlECGAnnotations.Bounds = new Rectangle(ClientSize.Width - pnlECGAnnotations.Width, 0, pnlECGAnnotations.Width, ClientSize.Height);
            // The captions are fixed, and the two value labels take their text from the image's
            // "ECGData" and "Diagnostics" properties.
            pnlECGAnnotations.Visible = true;
            lblECGData.Text = ImageManipulator.GetPropertyInImage("ECGData");
            lblDiagnostics.Text = ImageManipulator.GetPropertyInImage("Diagnostics");
        }

        public void SetECGAnnotationsColor(string PropertyValue)
        {
            // The value is parsed as an integer and cast to ECGColorSet. A non-numeric string
            // throws. A value that matches no case leaves the colours as they were. Green_Black
            // uses lime text, and the other listed sets use black.
            ECGColorSet cs = (ECGColorSet)Convert.ToInt32(PropertyValue);
            switch (cs)
            {
                case ECGColorSet.Red_Black:
                    lblECGData.ForeColor = Color.Black;
                    lblECGDataCaption.ForeColor = Color.Black;
                    lblDiagnostics.ForeColor = Color.Black;
                    lblDiagnosticsCaption.ForeColor = Color.Black;
                    lblECGZoom.ForeColor = Color.Black;
                    break;
                case ECGColorSet.Blue_Black:
                    lblECGData.ForeColor = Color.Black;
                    lblECGDataCaption.ForeColor = Color.Black;
                    lblDiagnostics.ForeColor = Color.Black;
                    lblDiagnosticsCaption.ForeColor = Color.Black;
                    lblECGZoom.ForeColor = Color.Black;
                    break;
                case ECGColorSet.Gray_Green:
                    lblECGData.ForeColor = Color.Black;
                    lblECGDataCaption.ForeColor = Color.Black;
                    lblDiagnostics.ForeColor = Color.Black;
                    lblDiagnosticsCaption.ForeColor = Color.Black;
                    lblECGZoom.ForeColor = Color.Black;
                    break;
                case ECGColorSet.Green_Black:
                    lblECGData.ForeColor = Color.Lime;
                    lblECGDataCaption.ForeColor = Color.Lime;
                    lblDiagnostics.ForeColor = Color.Lime;
                    lblDiagnosticsCaption.ForeColor = Color.Lime;
                    lblECGZoom.ForeColor = Color.Lime;
                    break;
            }
        }

        /// <summary>
        /// Returns an opened object, null after an error message, or an object on which openFile
        /// was never called when the path does not exist. A COM error whose message mentions
        /// "permission" is shown, sets PermissionShown, and returns null. Other COM errors fall
        /// through to a SOPClassUID read on the same object, and any exception from that read is
        /// shown, returning null.
        /// </summary>
        private minoVel.DCXOBJ OpenDICOMFile(out bool PermissionShown)
        {
            PermissionShown = false;
            minoVel.DCXOBJ myDICOMObject = new minoVel.DCXOBJClass();
            try
            {
                if (System.IO.File.Exists(ImageManipulator.CurrentImagePath))
                {
                    try
                    {
                        myDICOMObject.openFile(ImageManipulator.CurrentImagePath);
                    }
                    catch (COMException cexc)
                    {
                        if (cexc.Message.ToLower().Contains("permission"))
                        {
                            PermissionShown = true;
                            MessageForm mf = new MessageForm(cexc.Message, MessageType.Error, MessageButtons.OK, "");
                            mf.ShowDialog();
                            return null;
                        }
                        myDICOMObject.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageForm mf = new MessageForm(exc.Message, MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
                return null;
            }
            return myDICOMObject;
        }

        private void Document_Click(object sender, HtmlElementEventArgs e)
        {
            // Clicks inside the HTML report select this view, as clicks on the image do.
            SetFocusOnMe();
            SelectMe();
        }

        /// <summary>
        /// A structured report with non-empty text is shown as HTML filling the view, and this
        /// returns true. Otherwise, a video file is extracted to disk and played, and this returns
        /// false. It also returns false when there is no media player.
        /// </summary>
        private unsafe bool ExtractEmbeddedContentToView(minoVel.DCXOBJ dicomObject)
        {
            ReportText = "";
            if (EmbeddedExtractor.IsSRReport(dicomObject, out ReportText))
            {
                if (ReportText != "")
                {
                    int i = ReportText.IndexOf("</html>");
                    // Trailing content after the closing html tag is cut, but only when at least
                    // two characters follow. For example, with length 100 and "</html>" at index
                    // 80, 87 < 99, so 87 characters are kept.
                    if (i >= 0 && i + 7 < ReportText.Length - 1)
                    {
                        ReportText = ReportText.Substring(0, i + 7);
                    }
                    pbDICOMImage.Visible = false;
                    pnlHTMLReport.Dock = DockStyle.Fill;
                    pnlHTMLReport.BringToFront();
                    pnlHTMLReport.Visible = true;
                    wbReport.DocumentText = ReportText;
                    // Document clicks call Document_Click, so clicking the report selects this
                    // view.
                    wbReport.Document.Click += new HtmlElementEventHandler(Document_Click);
                    _IsSRReport = true;
                    return true;
                }
            }
            else
            {
                if (ImageManipulator.IsCurrentFileVideo)
                {
                    if (mediaPlayer == null) return false;
                    try
                    {
                        // The extension defaults to .mpg and becomes .mp4 for either of the two
                        // transfer syntaxes listed.
                        string ext = ".mpg";
                        if (dicomObject.FileMetaInfoExists)
                        {
                            DCXELM elm = dicomObject.FileMetaInfo.getElementByTag((int)DICOM_TAGS_ENUM.TransferSyntaxUID);
                            if (elm != null && elm.Value != null)
                            {
                                string TransferSyntax = elm.Value.ToString();
                                if (TransferSyntax == "1.2.840.10008.1.2.4.102" || TransferSyntax == "1.2.840.10008.1.2.4.103")
                                {
                                    ext = ".mp4";
                                }
                            }
                        }

                        tmpVideoFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS\\EXTRACTED_PDF");
                        if (!Directory.Exists(tmpVideoFile))
                        {
                            Directory.CreateDirectory(tmpVideoFile);
                        }

                        // The name joins the SOP instance UID and the source file name. An
                        // existing file with that name is reused instead of being written again.
                        tmpVideoFile = System.IO.Path.Combine(tmpVideoFile, ImageManipulator.ImageInfo.SOPInstanceUID + "_" + new FileInfo(ImageManipulator.CurrentImagePath).Name + ext);
                        if (!File.Exists(tmpVideoFile))
                        {
                            int length = dicomObject.GetEncapsulatedFrameLength(0);
                            byte[] pixelData = new byte[length];
                            // The array is pinned so the wrapper can write frame 0's encapsulated
                            // data straight into it, through the address passed as a number.
                            fixed (byte* p = pixelData)
                            {
                                UIntPtr ptr = new UIntPtr(p);
                                dicomObject.GetEncapsulatedFrameData(0, (ulong)ptr, length);
                            }
                            FileStream w = new FileStream(tmpVideoFile, FileMode.Create, FileAccess.Write);
                            w.Write(pixelData, 0, length);
                            w.Close();
                            w.Dispose();
                        }
                        WMPLib.IWMPMedia media = mediaPlayer.newMedia(tmpVideoFile);
                        // Square-pixel video plays inside the view. Any other aspect ratio is
                        // handed to openPlayer.
                        if (media.getItemInfo("PixelAspectRatioX") == "1" && media.getItemInfo("PixelAspectRatioY") == "1")
                        {
                            mediaPlayer.URL = tmpVideoFile;
                            mediaPlayer.BringToFront();
                            mediaPlayer.Visible = true;
                            mediaPlayer.Dock = DockStyle.Fill;
                            mediaPlayer.Refresh();
                            mediaPlayer.Ctlcontrols.play();
                        }
                        else
                            mediaPlayer.openPlayer(tmpVideoFile);
                    }
                    catch (Exception)
                    {
                        // On any failure the image is marked as not a video, so later checks treat
                        // it as a plain file.
                        ImageManipulator.ImageInfo.IsVideo = false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when there is no embedded document, or for a PDF. Returns true once the
        /// save dialog has been shown for any other type, even if the user cancels.
        /// </summary>
        private bool ExtractEmbeddedDocument(minoVel.DCXOBJ dicomObject)
        {
            string ext = EmbeddedExtractor.GetEmbeddedExtension(dicomObject);
            if (ext != String.Empty)
            {
                if (ext.ToUpper().Contains("PDF"))
                {
                    tmpPDFFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS\\EXTRACTED_PDF");
                    if (!Directory.Exists(tmpPDFFile))
                    {
                        Directory.CreateDirectory(tmpPDFFile);
                    }

                    // The PDF name comes from the time of day with ':' and '.' removed. For
                    // example, 14:05:09.1234567 gives encapsulated_1405091234567.pdf. The file is
                    // then opened through the shell.
                    tmpPDFFile = System.IO.Path.Combine(tmpPDFFile, "encapsulated_" + DateTime.Now.TimeOfDay.ToString().Replace(":", "").Replace(".", "") + ".pdf");
                    if (!File.Exists(tmpPDFFile))
                        EmbeddedExtractor.SaveEmbeddedFile(dicomObject, tmpPDFFile);
                    Process.Start(tmpPDFFile);
                }
                else
                {
                    try
                    {
                        SaveFileDialog sf = new SaveFileDialog();
                        // The filter and default name follow the embedded extension. For example,
                        // ".doc" gives "DOC file|*.doc", and "scan.dcm" becomes "scan.doc" while
                        // "scan" becomes "scan.doc".
                        sf.Filter = ext.Replace(".", "").ToUpper() + " file|*" + ext;
                        FileInfo fi = new FileInfo(ImageManipulator.CurrentImagePath);
                        string FileName;
                        if (fi.Extension != String.Empty)
                        {
                            FileName = fi.Name.Replace(fi.Extension, "") + ext;
                        }
                        else
                        {
                            FileName = fi.Name + ext;
                        }
                        sf.FileName = FileName;
                        if (sf.ShowDialog() == DialogResult.OK)
                        {
                            EmbeddedExtractor.SaveEmbeddedFile(dicomObject, sf.FileName);
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageForm mf = new MessageForm(ex.Message, MessageType.Error, MessageButtons.OK, "");
                        mf.ShowDialog();
                    }
                }
            }
            return false;
        }

        private void RefreshImage(bool RedrawImage)
        {
            // Always draws into a new bitmap at the current picture box size, so a resize takes
            // effect.
            Bitmap img = new Bitmap(this.pbDICOMImage.Width, this.pbDICOMImage.Height);
            ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, RedrawImage, true, ref img);
            pbDICOMImage.Image = img;
            this.Refresh();
        }

        private void BeforeTagAdding()
        {
            // Wired in ImageView_Load as the tag viewer's BeforeTagAddingHandler. It flips the
            // panel's visibility.
            pnlDICOMTags.Visible = !pnlDICOMTags.Visible;
        }

        private void ToggleTags()
        {
            string CurrentImagePath = "";
            try
            {
                CurrentImagePath = ImageManipulator.CurrentImagePath;
            }
            catch (Exception ex) { }

            // Expanding hides the image, report and ECG panel, pauses any video, and fills the
            // view with the tag panel, reading the tags once per file. Collapsing restores
            // whichever surface the file uses: the report, the video (resumed), or the image with
            // its ECG panel, redrawn at its size. Focus then returns to the player if visible,
            // otherwise to this view.
            _DICOMTagsExpanded = !_DICOMTagsExpanded;
            if (_DICOMTagsExpanded)
            {
                pbDICOMImage.Visible = false;
                pnlHTMLReport.Visible = false;
                pnlECGAnnotations.Visible = false;

                if (mediaPlayer != null)
                {
                    mediaPlayer.Ctlcontrols.pause();
                    mediaPlayer.Visible = false;
                }
                pnlDICOMTags.Height = this.Height;
                this.dicomTagsList.DICOMObjectEditResize();
                lblDICOMTags.Visible = true;
                if (!_TagsLoaded)
                {
                    minoVel.DCXOBJ myDICOMObject = LoadTagsForDisplay(out bool PermissionShown);
                    if (myDICOMObject != null)
                    {
                        if (Marshal.IsComObject(myDICOMObject)) Marshal.ReleaseComObject(myDICOMObject);
                    }
                }
                pnlDICOMTags.Visible = true;
            }
            else
            {
                pnlDICOMTags.Height = 0;
                lblDICOMTags.Visible = false;
                this.Refresh();
                if (_IsSRReport)
                {
                    pnlHTMLReport.Visible = true;
                }
                else if (ImageManipulator.IsCurrentFileVideo)
                {
                    if (mediaPlayer != null)
                    {
                        mediaPlayer.Dock = DockStyle.Fill;
                        mediaPlayer.Visible = true;
                        mediaPlayer.Ctlcontrols.play();
                    }
                }
                else
                {
                    pbDICOMImage.Visible = true;
                    if (ImageManipulator.IsECG && ImageManipulator.ShowTexts)
                        pnlECGAnnotations.Visible = true;
                    ResetImageSize();
                }
                if (mediaPlayer != null && mediaPlayer.Visible) mediaPlayer.Focus();
                else SetFocusOnMe();
            }

            // The Edit button never shows for a GSPS object, whichever way the panel was toggled.
            if (btnSaveTags.Visible && (ImageManipulator.IsGSPSSelected())) btnSaveTags.Visible = false;
            this.Refresh();
        }

        public void CheckForEditedTags()
        {
            // Ends any edit in progress, locks the list and resets the button text. Changes are
            // written only if the list reports an edit.
            dicomTagsList.FinishEdit();
            dicomTagsList.ReadOnly = true;
            btnSaveTags.Text = "Edit";
            if (dicomTagsList.Edited)
                dicomTagsList.SaveChanges();
        }

        /// <summary>
        /// Opens the file and returns the object, which the caller must release. The tag list is
        /// loaded from the GSPS file when one is selected, with both filters applied. The Edit
        /// button shows only for a read-only list outside GSPS. If the file cannot be opened, the
        /// list is cleared. _TagsLoaded is set in every case, so a failed read is not retried until
        /// the next file load.
        /// </summary>
        private minoVel.DCXOBJ LoadTagsForDisplay(out bool PermissionShown)
        {
            PermissionShown = false;

            minoVel.DCXOBJ myDICOMObject = OpenDICOMFile(out PermissionShown);
            if (myDICOMObject != null)
            {
                string CurrentImagePath = ImageManipulator.CurrentImagePath;

                if (ImageManipulator.IsGSPSSelected())
                {
                    CurrentImagePath = ImageManipulator.GetGSPSFilePath();
                }

                bool EditMode = (dicomTagsList.ReadOnly && !ImageManipulator.IsGSPSSelected());
                btnSaveTags.Visible = EditMode;

                try
                {
                    this.dicomTagsList.LoadTemplate(CurrentImagePath, !EditMode, txtSearch.Text.Replace(" ", ""), txtSearchValue.Text.Replace(" ", ""));
                }
                catch (Exception exc)
                {
                    MessageForm mf = new MessageForm(exc.Message, MessageType.Error, MessageButtons.OK, "");
                    mf.ShowDialog();
                }
            }
            else
            {
                this.dicomTagsList.ClearList();
            }
            _TagsLoaded = true;
            return myDICOMObject;
        }

        private void ImageView_Load(object sender, EventArgs e)
        {
            // Double buffering avoids flicker when frames are redrawn.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;
            _DICOMTagsExpanded = false;
            // The tag panel starts collapsed, and the tag viewer's toggle and add callbacks point
            // back to this view.
            pnlDICOMTags.Height = 0;
            dicomTagsList.ToggleTagsHandler = this.ToggleTags;
            dicomTagsList.BeforeTagAddingHandler = this.BeforeTagAdding;
            this.MouseWheel += MouseWheelHandler;
        }

        public void CreateMediaPlayer()
        {
            // Created once. If creation fails, the player stays null and videos are skipped. The
            // initial size and position are replaced by Dock Fill when a video plays.
            if (mediaPlayer == null)
            {
                try
                {
                    mediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
                    Controls.Add(mediaPlayer);
                    mediaPlayer.Enabled = true;
                    mediaPlayer.Location = new System.Drawing.Point(290, 166);
                    mediaPlayer.Name = "mediaPlayer";
                    mediaPlayer.Size = new System.Drawing.Size(230, 115);
                    mediaPlayer.TabIndex = 113;
                    mediaPlayer.Visible = false;
                    mediaPlayer.enableContextMenu = false;
                    mediaPlayer.MouseDownEvent += mediaPlayer_MouseDownEvent;
                    mediaPlayer.KeyDownEvent += player_KeyDownEvent;
                    Refresh();
                }
                catch (Exception e)
                {
                    mediaPlayer = null;
                }
            }
        }

        private void pbDICOMImage_MouseDown(object sender, MouseEventArgs e)
        {
            // Selects this view first. Left-button presses go to the manipulator's user tool when
            // one is set, and otherwise to a started measurement tool.
            SelectMe();
            if (e.Button == MouseButtons.Left)
            {
                if (ImageManipulator.CurrentUserTool != null)
                {
                    ImageManipulator.CurrentUserTool.MouseDown(e.X, e.Y);
                }
                else
                {
                    if (_ToolsHandler.ToolStarted)
                    {
                        _ToolsHandler.MouseDown(e.Button == MouseButtons.Right, new Point(e.X, e.Y));
                    }

                }
            }
        }

        private void pbDICOMImage_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (ImageManipulator.CurrentUserTool != null)
                {
                    ImageManipulator.CurrentUserTool.MouseUp(e.X, e.Y);
                    // The zoom cursor is refreshed after release, as the tool supplies its cursor
                    // again.
                    if (ImageManipulator.CurrentUserTool is DICOMViewLibrary.ZoomUserTool)
                    {
                        pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
                    }
                }
                else
                {
                    if (_ToolsHandler.ToolStarted)
                    {
                        _ToolsHandler.MouseUp(e.Button == MouseButtons.Right, new Point(e.X, e.Y));
                    }
                }
                // Focus goes back to the hidden text box, so keys keep reaching this view after a
                // mouse action.
                SetFocusOnMe();
            }
        }

        private void pbDICOMImage_MouseMove(object sender, MouseEventArgs e)
        {
            // A started measurement tool receives every move, whatever the buttons. Otherwise only
            // left-button drags reach the user tool. The view redraws only when MouseMoveHandler
            // reports a change.
            if (_ToolsHandler.ToolStarted)
            {
                _ToolsHandler.MouseMove(e.Button == MouseButtons.Right, new Point(e.X, e.Y));
            }
            else
                if (e.Button == MouseButtons.Left)
            {
                if (ImageManipulator.CurrentUserTool != null)
                {
                    Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                    if (ImageManipulator.MouseMoveHandler(e.X, e.Y, ref img))
                    {
                        if (ImageManipulator.CurrentUserTool is DICOMViewLibrary.ZoomUserTool)
                        {
                            pbDICOMImage.Cursor = new Cursor(ImageManipulator.CurrentUserTool.GetCursor());
                            if (ImageManipulator.IsECG)
                                this.lblECGZoom.Text = "Zoom: " + GetZoomInPercents();
                        }
                        _ToolsHandler.ResetScale();
                        this.Refresh();
                    }
                }
            }
        }

        #region Key/Mouse Events
        private void MouseWheelHandler(object sender, MouseEventArgs e)
        {
            if (!_DICOMTagsExpanded)
            {
                // Wheel movement with a negative delta moves to the next frame, and a positive
                // delta moves back. Wheel input is ignored while the tags are expanded.
                if (e.Delta < 0)
                {
                    ScrollImage(true);
                }
                else
                {
                    ScrollImage(false);
                }
            }
        }

        private void player_KeyDownEvent(object sender, AxWMPLib._WMPOCXEvents_KeyDownEvent e)
        {
            // Gives the player the same H toggle as the view, when the shift state is 2.
            if (e.nShiftState == 2 && e.nKeyCode == (int)(System.Windows.Forms.Keys.H))
            {
                this.ToggleTags();
            }
        }

        private void ImageView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+H toggles the header, and Ctrl+T toggles the text overlay with a redraw. Left
            // and Right move between thumbnails, even while the tags are expanded. Up, Down and
            // Delete act only when the tags are collapsed. Delete removes the highlighted
            // measurement when one is entered.
            if (e.Control && e.KeyCode == Keys.H)
            {
                this.ToggleTags();
            }
            else if (e.Control && e.KeyCode == Keys.T)
            {
                if (ImageManipulator.HasImage)
                {
                    ImageManipulator.ShowTexts = !ImageManipulator.ShowTexts;
                    Bitmap img = (Bitmap)this.pbDICOMImage.Image;
                    ImageManipulator.ShowCurrentFrame(this.pbDICOMImage.Width, this.pbDICOMImage.Height, true, true, ref img);
                    pbDICOMImage.Image = img;
                    this.Refresh();
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(false);
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (_ScrollImageThumbnailHandler != null) _ScrollImageThumbnailHandler(true);
            }
            else if (!_DICOMTagsExpanded)
            {
                if (e.KeyCode == Keys.Up)
                {
                    ScrollImage(false);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    ScrollImage(true);
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    if (DrawingToolsLibrary.UIMeasurementBase.IsAnyEntered)
                    {
                        this._ToolsHandler.DeleteHiglightedMeasurement();
                    }
                }

            }
        }

        /// <summary>
        /// A GSPS object can be saved only as text. Otherwise the filter depends on the file type,
        /// and later checks override earlier ones, so report beats video, which beats PDF.
        /// textIndex is the 1-based filter position of the text option: 4 for images and 2
        /// otherwise. For example, picking entry 2 for an image saves a PNG.
        /// </summary>
        private void saveASToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sf = new SaveFileDialog();
            if (ImageManipulator.IsGSPSSelected())
            {
                sf.Filter = "Text file|*.txt";
                sf.FileName = "";
                if (sf.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        _fColl.SaveFileAsText(sf.FileName, ImageManipulator.GetGSPSFilePath());
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                sf.Filter = "JPEG file|*.jpg|PNG file|*.png|BMP file|*.bmp|Text file|*.txt";

                int textIndex = 4;
                string format = "";
                if (ImageManipulator.IsCurrentFilePDF)
                {
                    sf.Filter = "PDF file|*.pdf|Text file|*.txt";
                    textIndex = 2;
                    format = "pdf";
                }

                if (ImageManipulator.IsCurrentFileVideo)
                {
                    sf.Filter = "MPEG file|*.mpeg|Text file|*.txt";
                    textIndex = 2;
                    format = "mpeg";
                }

                if (_IsSRReport)
                {
                    sf.Filter = "HTML file|*.html|Text file|*.txt";
                    textIndex = 2;
                    format = "html";
                }

                sf.FileName = "";
                if (sf.ShowDialog() == DialogResult.OK)
                {
                    if (sf.FilterIndex == textIndex)
                    {
                        try
                        {
                            _fColl.SaveFileAsText(sf.FileName, ImageManipulator.CurrentImagePath);
                        }
                        catch
                        {
                        }
                    }
                    else if (textIndex == 4)
                    {
                        switch (sf.FilterIndex)
                        {
                            case 1:
                                format = "jpg";
                                break;
                            case 2:
                                format = "png";
                                break;
                            case 3:
                                format = "bmp";
                                break;
                        }
                        ImageManipulator.SaveCurrentImageAsFile(sf.FileName, format);
                    }
                    else
                    {
                        switch (format)
                        {
                            case "mpeg":
                                // Saving copies the file extracted at load time, or writes the
                                // report text, rather than reading the DICOM file again.
                                File.Copy(tmpVideoFile, sf.FileName, true);
                                break;
                            case "pdf":
                                File.Copy(tmpPDFFile, sf.FileName, true);
                                break;
                            case "html":
                               File.WriteAllText(sf.FileName, ReportText);
                                break;
                        }
                    }
                }
            }
        }

        private void sendToPACSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one send may run at a time. The server comes from the Tag of the clicked menu
            // entry, and RunSend runs on a background task.
            if(_sendTask!=null)
            {
                MessageForm mf = new MessageForm("Another send is in progress", MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
            }
            else
            {
                serv = (sender as ToolStripMenuItem).Tag as ServerInfo;
                _sendTask = null;
                lock (_sendLock) _sendTask = Task.Factory.StartNew(() => RunSend());
            }
        }

        /// <summary>
        /// Set on the UI thread just before the task starts, and read by RunSend.
        /// </summary>
        private ServerInfo serv;

        /// <summary>
        /// Runs off the UI thread. It sends the GSPS file when one is selected, otherwise the image
        /// file. Any exception message becomes the error text. _sendTask is cleared before the
        /// close callback, so a new send can start as soon as the caller is told.
        /// </summary>
        private void RunSend()
        {
            if(_OnStartFileSent!= null)
            _OnStartFileSent(1);
            bool IsSent = false;
            string err = "";
            try
            {
                string FileToSend = ImageManipulator.CurrentImagePath;
                if (ImageManipulator.IsGSPSSelected())
                {
                    FileToSend = ImageManipulator.GetGSPSFilePath();
                }
                IsSent = PACSInteraction.SendToPACS(new string[]{FileToSend }, _LocalAE, serv.TargetAE, serv.TargetHostName, serv.TargetPort, _TimeOut, serv.UseTLS, _DicomSecurity, _PathToLogs, _OnFileSent);
            }
            catch(Exception exc)
            {
                err = exc.Message;
            }

            lock (_sendLock) _sendTask = null;

            if (_OnCloseFileSent != null)
                _OnCloseFileSent(IsSent, err);
        }

        private void showHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ToggleTags();
        }

        private void showImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ToggleTags();
        }

        private void pbDICOMImage_Resize(object sender, EventArgs e)
        {
            // Wired to the control's own Resize in the designer, so any size change redraws at the
            // new size.
            ResetImageSize();
        }

        private void pbDICOMImage_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void pbDICOMImage_MouseEnter(object sender, EventArgs e)
        {
            // Hovering takes focus for keys, except while the parent shows its contrast panel.
            if (!_Parent.ContrastPanelVisible) this.Focus();
        }

        private void contrastToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.Contrast);
            }
        }

        private void zoomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.Zoom);
            }
        }

        private void panToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.Pan);
            }
        }

        private void ZoomIntoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                Point MouseCursor = Cursor.Position;
                Point MenuCursor = this.mnuTools.SourceControl.PointToClient(MouseCursor);
                // When there is no horizontal shift yet, the view shifts by half the offset from
                // the picture centre to the menu click. For example, with a width of 800 and X
                // 600: (400 - 600) × 0.5 = -100. With a height of 600 and Y 100, the vertical
                // shift is 100.
                if (ImageManipulator.CurrentDisplayParameters.ShiftX == 0)
                {
                    ImageManipulator.CurrentDisplayParameters.ShiftX = (int)((float)(pbDICOMImage.Width / 2 - MenuCursor.X) * 0.5);
                    ImageManipulator.CurrentDisplayParameters.ShiftY = (int)((float)(pbDICOMImage.Height / 2 - MenuCursor.Y) * 0.5);
                }
                _ExecuteImageAction(ImageActions.ZoomIn);
            }
        }

        private void ZoomOut2toolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.ZoomOut);
            }
        }

        private void FitToScreentoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.FitToScreen);
            }
        }

        private void OneToOnetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.OneToOne);
            }
        }
        #endregion
    }
}
