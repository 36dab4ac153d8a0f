/*
 * Event handlers for this view. Most context-menu items forward an ImageActions value to the main
 * form's delegate rather than acting directly. The two tag filter boxes reload the tag list on
 * each keystroke. Cine playback is driven by tmrCine, which uses wall-clock time so that late
 * ticks skip frames instead of slowing playback. Navigation to the first, last or a given frame
 * always redraws and then resyncs the measurement tools. SelectMe makes this part of a split
 * screen the active one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DICOMCommon;
using DICOMViewerDAL;
using minoVel;
using System.IO;
using DICOMViewLibrary;
using System.Diagnostics;
using WMPLib;

namespace DICOMViewControlLibrary
{
    public partial class ImageView : DICOMViewControlLibrary.ScaledImage
    {
        /// <summary>
        /// Called on click on Annotations item in the context menu.
        /// </summary>
        private void mnuAnnotations_Click(object sender, EventArgs e)
        {
            // Like the other forwarding handlers, this does nothing when the main form has not set
            // the delegate.
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.ShowAnnotations);
            }
        }

        private void mnuReset_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.ResetImageParams);
            }
        }

        private void mnuScroll_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.ScrollImage);
            }
        }

        /// <summary>
        /// Both filter boxes reload the list with both filters, with spaces removed. The name and
        /// value filters therefore always combine. For example, "Patient Name" filters as
        /// "PatientName". Errors are ignored, and the list stays as it was.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.dicomTagsList.LoadTemplate("", false, txtSearch.Text.Replace(" ", ""), txtSearchValue.Text.Replace(" ",""));
            }
            catch
            {
            }
        }

        private string GetZoomInPercents()
        {
            // Screen-to-image relation times the user zoom, truncated to a whole percent. For
            // example, 0.5 × 1.5 = 0.75 gives "75%", and 0.333 × 1 gives "33%".
            float total = ImageManipulator.CurrentRelation * ImageManipulator.CurrentDisplayParameters.Zoom;
            return ((int)(total * 100)).ToString() + "%";
        }

        /// <summary>
        /// Called to start playing files sequentially.
        /// DisplayTimer.Period can be set additionally.
        /// </summary>
        public void StartCine(int FrameRate)
        {
            // Flips are cleared and the rate is set before playback. The picture box switches to
            // Zoom size mode while playing, and StopPlaying switches it back to Normal.
            this.ResetFlipRotate();
            ImageManipulator.StartCine();
            SetCineTimerPeriod(FrameRate);
            pbDICOMImage.Cursor = Cursors.Default;
            _CINEStartTime = DateTime.Now;
            _FrameInLoopToDisplay = 0;
            pbDICOMImage.SizeMode = PictureBoxSizeMode.Zoom;
        }

        /// <summary>
        /// Stops playing files sequentially.
        /// </summary>
        public void StopPlaying(bool ResetFrames)
        {
            // With ResetFrames set, the total frame index across files is moved to the frame that
            // was showing. The main form is told through _OnCinePause, and the measurements are
            // rebound to that frame.
            tmrCine.Stop();
            ImageManipulator.CurrentCineParameters.Playing = false;
            if (ResetFrames)
            {
                ImageManipulator.TotalFramesIndex = ImageManipulator.CurrentFrameIndex;
            }

            pbDICOMImage.SizeMode = PictureBoxSizeMode.Normal;

            if (_OnCinePause != null)
            {
                _OnCinePause(true);
            }

            _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
        }

        /// <summary>
        /// Starts playing after pause.
        /// </summary>
        public void PlayCine()
        {
            tmrCine.Start();
            ImageManipulator.CurrentCineParameters.Playing = true;
        }

        /// <summary>
        /// Pause play.
        /// </summary>
        public void PauseCine()
        {
            // Unlike StopPlaying, pausing keeps the size mode and the frame indexes, and notifies
            // no one.
            tmrCine.Stop();
            ImageManipulator.CurrentCineParameters.Playing = false;
            _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
        }

        /// <summary>
        /// Called on attempt to change cine rate.
        /// Sets timer for changing period.
        /// </summary>
        public void SetCineTimerPeriod(int FramePerSecond)
        {
            // The timer is held during the change, and the cine clock restarts, so frame slots are
            // counted from the new rate.
            if (ImageManipulator.CurrentCineParameters.Playing)
            {
                tmrCine.Stop();
            }
            ImageManipulator.CurrentCineParameters.CurrentFrameRate = FramePerSecond;
            _CINEStartTime = DateTime.Now;
            _FrameInLoopToDisplay = 0;
            if (ImageManipulator.CurrentCineParameters.Playing)
            {
                tmrCine.Start();
            }
        }

        /// <summary>
        /// Called on attempt to change cine loop.
        /// </summary>
        public void SetCineLoopMode(LoopMode pLoopMode)
        {
            // The cine clock is not reset here, so the current loop position carries over into the
            // new mode.
            if (ImageManipulator.CurrentCineParameters.Playing)
            {
                tmrCine.Stop();
            }
            ImageManipulator.CurrentCineParameters.CurrentLoopMode = pLoopMode;
            if (ImageManipulator.CurrentCineParameters.Playing)
            {
                tmrCine.Start();
            }
        }

        /// <summary>
        /// Go to first file.
        /// </summary>
        public void GoToStart()
        {
            // Each jump redraws, then rebinds the measurements to the frame now showing.
            ImageManipulator.GoToStart();
            RefreshImage(true);
            _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
        }

        /// <summary>
        /// Go to last file.
        /// </summary>
        public void GoToEnd()
        {
            ImageManipulator.GoToEnd();
            RefreshImage(true);
            _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
        }

        /// <summary>
        /// Called to go to particular file/frame.
        /// </summary>
        /// <param name="SopInstanceUID">Sop Instance UID of the file to show.</param>
        /// <param name="FrameNo">Frame number in the file.</param>
        public void GoToFile(string SopInstanceUID, int FrameNo)
        {
            // The search starts at the first frame of the first file, as the one asked for may lie before the one shown.
            Bitmap img = (Bitmap)this.pbDICOMImage.Image;
            // Rewinds without drawing until the file index is 0. It returns if no current image
            // can be set.
            ImageManipulator.GoToStart();
            while (ImageManipulator.CurrentFileIndex > 0)
                ImageManipulator.PreviuosFrame(pbDICOMImage.Width, pbDICOMImage.Height, false, ref img);
            if (!ImageManipulator.SetCurrentImage()) return;
            // before starts one below the current index, so the loop runs at least once. It ends
            // when a step leaves TotalFramesIndex unchanged, meaning the last frame was reached.
            // If nothing matches, the view stays on that last frame without a redraw.
            for (int before = ImageManipulator.TotalFramesIndex - 1; before != ImageManipulator.TotalFramesIndex; )
            {
                if (ImageManipulator.ImageInfo.SOPInstanceUID == SopInstanceUID)
                {
                    if (ImageManipulator.CurrentFrameIndex == FrameNo)
                    {
                        // Loading the file shows its first frame; the frame asked for is shown then.
                        ImageManipulator.GoToStart();
                        LoadCurrentImageFile(!ImageManipulator.LUTSelected, false, null, null);
                        _ToolsHandler.SetFileInfo();
                        GoToFrame(FrameNo);
                        return;
                    }
                }
                before = ImageManipulator.TotalFramesIndex;
                // When the manipulator cannot step within the file, SetCurrentImage is called
                // before the next UID check.
                if (!ImageManipulator.NextFrame(pbDICOMImage.Width, pbDICOMImage.Height, false, ref img)) ImageManipulator.SetCurrentImage();
            }
        }


        /// <summary>
        /// Go to particular frame.
        /// </summary>
        public void GoToFrame(int FrameNo)
        {
            // The frame number is clamped into range. For example, with 5 frames, 9 becomes 4 and
            // -2 becomes 0.
            if (FrameNo > ImageManipulator.FramesCount - 1)
            {
                FrameNo = ImageManipulator.FramesCount - 1;
            }
            else if (FrameNo < 0)
            {
                FrameNo = 0;
            }
            ImageManipulator.GoToFrame(FrameNo);
            RefreshImage(true);
            _ToolsHandler.SetFrame(ImageManipulator.CurrentFrameIndex);
        }



        /// <summary>
        /// Function estimates the frame to display. 
        /// </summary>
        private void DisplayRequiredFrameOnCINE()
        {
            // Converts elapsed time into a frame slot within one loop. For example, with a 1000 ms
            // loop, 100 ms frames and 2350 ms elapsed, 350 / 100 gives slot 3. If the slot equals
            // the last one shown, nothing happens on this tick.
            TimeSpan ts = DateTime.Now - _CINEStartTime;
            double millisec = ts.TotalMilliseconds;
            int FrameInLoopToDisplay = (int)((millisec % ImageManipulator.CurrentCineParameters.CurrentLoopTime) / ImageManipulator.CurrentCineParameters.CurrentFrameTime);
            if (_FrameInLoopToDisplay == FrameInLoopToDisplay) return;

            // A smaller slot than last time means the loop wrapped. In Repeat mode, playback
            // restarts at frame 0 going forward. In any other mode it bounces: forward play jumps
            // to the last frame and turns backward, and backward play jumps to frame 0 and turns
            // forward.
            bool FrameLoopRestarted = (FrameInLoopToDisplay < _FrameInLoopToDisplay);
            int newFrameIndex = ImageManipulator.CurrentFrameIndex;
            if (FrameLoopRestarted)
            {
                if (ImageManipulator.CurrentCineParameters.CurrentLoopMode == LoopMode.Repeat)
                {
                    newFrameIndex = 0;
                    if (ImageManipulator.CurrentCineParameters.CurrentCineAction == CineAction.Backward)
                    {
                        ImageManipulator.CurrentCineParameters.CurrentCineAction = CineAction.Forward;
                    }
                }
                else
                {
                    if (ImageManipulator.CurrentCineParameters.CurrentCineAction == CineAction.Backward)
                    {
                        newFrameIndex = 0;
                        ImageManipulator.CurrentCineParameters.CurrentCineAction = CineAction.Forward;
                    }
                    else
                    {
                        newFrameIndex = ImageManipulator.FramesCount - 1;
                        ImageManipulator.CurrentCineParameters.CurrentCineAction = CineAction.Backward;
                    }
                }
                _CINEStartTime = DateTime.Now;
                _FrameInLoopToDisplay = 0;
            }
            else
            {
                if (ImageManipulator.CurrentCineParameters.CurrentCineAction == CineAction.Forward)
                {
                    // The view moves by as many frames as slots have passed. For example, from
                    // slot 3 to slot 5 at frame 7 going forward, the frame becomes 9. This is how
                    // late ticks skip frames.
                    newFrameIndex = ImageManipulator.CurrentFrameIndex + (FrameInLoopToDisplay - _FrameInLoopToDisplay);
                    _FrameInLoopToDisplay = FrameInLoopToDisplay;
                }
                else
                {
                    newFrameIndex = ImageManipulator.CurrentFrameIndex - (FrameInLoopToDisplay - _FrameInLoopToDisplay);
                    _FrameInLoopToDisplay = FrameInLoopToDisplay;
                }
            }
            // Any exception from setting the index or fetching the bitmap is ignored, and that
            // tick shows nothing new.
            try
            {
                ImageManipulator.CurrentFrameIndex = newFrameIndex;
                pbDICOMImage.Image = ImageManipulator.GetCurrentFrameBitmap();
            }
            catch(Exception ex) { }
        }

        private void mnuCine_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.Cine);
            }
        }

        private void tmrCine_Tick(object sender, EventArgs e)
        {
            DisplayRequiredFrameOnCINE();
        }

        private void wbReport_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string url = e.Url.ToString();
            if (url.Contains("file:///"))
            {
                try
                {
                    try
                    {
                        url = url.Replace("file:///", "");
                        if (File.Exists(url))
                        {
                            _Parent.LoadFromDragDrop(new string[] { url }, false, false, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageForm mf = new MessageForm(ex.Message, MessageType.Error, MessageButtons.OK, "");
                        mf.ShowDialog();
                    }
                }
                finally
                {
                    e.Cancel = true;
                }
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ToggleTags();
        }

        private void mediaPlayer_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
        {
            SelectMe();
            // Button 2 opens the report menu at the click point, offset by the player's position
            // within this control.
            if (e.nButton == 2)
            {
                mnuHTML.Show(mediaPlayer, e.fX + mediaPlayer.Left, e.fY + mediaPlayer.Top);
            }
        }

        private void DistanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.Distance);
            }
        }

        private void OpticalDensityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_ExecuteImageAction != null)
            {
                _ExecuteImageAction(ImageActions.StartOpticalDensity);
            }
        }

        private void openFoldertoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // For a selected GSPS object, its own file's folder is opened instead of the image's.
            // Process.Start opens the folder through the shell.
            string CurrentPath = ImageManipulator.CurrentImagePath;

            if (ImageManipulator.IsGSPSSelected())
            {
                CurrentPath = ImageManipulator.GetGSPSFilePath();
            }

            FileInfo fi = new FileInfo(CurrentPath);
            Process.Start(fi.Directory.FullName);
        }

        private void txtSearchValue_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.dicomTagsList.LoadTemplate("", false, txtSearch.Text.Replace(" ", ""), txtSearchValue.Text.Replace(" ", ""));
            }
            catch
            {
            }
        }

        private void btnClearValueFilter_Click(object sender, EventArgs e)
        {
            SelectMe();
            // Clearing the text fires TextChanged, which reloads the tag list without this filter.
            txtSearchValue.Text = "";
            txtSearchValue.Focus();
        }

        private void btnClearNameFilter_Click(object sender, EventArgs e)
        {
            SelectMe();
            txtSearch.Text = "";
            txtSearch.Focus();
        }

        /// <summary>
        /// Makes an editable copy of the current file. The copy is written to a fixed folder under
        /// the user's Personal folder, and both filters are cleared. The copy is recorded in the
        /// study's EditedFiles, so later loads treat it as editable. It is added to the study and
        /// shown as a new series through _AddSeriesToView. The tag list is then loaded from the
        /// copy and made writable, with the Edit button and its context menu removed. Any error is
        /// shown in a message box.
        /// </summary>
        private void btnSaveTags_Click(object sender, EventArgs e)
        {
            try
            {
                SelectMe();
                string outdirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS\\EDITED");
                if (!Directory.Exists(outdirectory))
                {
                    Directory.CreateDirectory(outdirectory);
                }

                if(txtSearch.Text.Trim() != "")
                    txtSearch.Text = "";

                if(txtSearchValue.Text.Trim() != "")
                    txtSearchValue.Text = "";

                // The series count is incremented before the copy is created. For example, a study
                // with 3 series gives the copy number 4.
                ChangedDICOMImage cdi = new ChangedDICOMImage(ImageManipulator.CurrentImagePath, outdirectory, ++_CurrentStudy.SeriesCount);
                _CurrentStudy.EditedFiles.Add(cdi);

                IThumbnail scn  = _fColl.AddFileToStudy(cdi.NewPath, _CurrentStudy);

                if (_AddSeriesToView != null)
                _AddSeriesToView(scn);

                dicomTagsList.LoadTemplate(cdi.NewPath, true, "", "");
                dicomTagsList.ReadOnly = false;
                btnSaveTags.Visible = false;
                dicomTagsList.ContextMenuStrip = null;
            }
            catch (Exception ex)
            {

                MessageForm mf = new MessageForm(ex.Message, MessageType.Error, MessageButtons.OK, "");
                mf.ShowDialog();
            }
        }

        private void flipHorizontallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FlipHorizontally();
        }

        private void flipVerticallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FlipVertically();
        }

        private void rotate90DegToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Rotate90();
        }

        private void rotate90DegToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            RotateMinus90();
        }

        private void deleteTagToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.dicomTagsList.DeleteSelectedTag();
        }

        /// <summary>
        /// Many labels, text boxes and menus in this view share this handler, so clicking anywhere
        /// selects the view.
        /// </summary>
        private void pnlECGAnnotations_Click(object sender, EventArgs e)
        {
            SelectMe();
        }

        #region Form_events
        /// <summary>
        /// The file index read before SelectSplitPart runs, so the same position can be reloaded
        /// after selection.
        /// </summary>
        private int MyCurTotalFr;

        /// <summary>
        /// Makes this view the selected screen part.
        /// </summary>
        public void SelectMe()
        {
            // Only an inactive view does work here. After the parent makes this view the selected
            // part, a saved file index above 0 is written back as TotalFramesIndex and the file is
            // reloaded. At index 0, nothing is reloaded.
            if(!_IsActive)
            {
                MyCurTotalFr = ImageManipulator.CurrentFileIndex;
                _Parent.SelectSplitPart(this);
                if(MyCurTotalFr>0)
                {
                    ImageManipulator.TotalFramesIndex = MyCurTotalFr;
                    LoadCurrentImageFile(!ImageManipulator.LUTSelected, false, null, null);
                    _ToolsHandler.SetFileInfo();
                }

            }
        }

        private void ImageView_MouseDown(object sender, MouseEventArgs e)
        {
            SelectMe();
        }

        private void lblTip_Click(object sender, EventArgs e)
        {
            SelectMe();
        }

        /// <summary>
        /// The split-screen text asks the user to select the part first, since a thumbnail click
        /// loads into the selected part.
        /// </summary>
        public void SetTipText(bool IsSplitted)
        {
            lblTip.Text = IsSplitted ? "Drag DICOM file here from Windows Explorer or select this screen part and click on the image thumbnai" : "Drag DICOM file here from Windows Explorer or click on the image thumbnail";
        }
        #endregion
    }
}
