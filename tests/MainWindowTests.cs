/*
 * Drives a real, shown MainForm the way a user would and judges the outcome mostly by the pixels
 * of the displayed bitmap. Field reaches private controls and menu items by reflection, and Raise
 * calls protected On* handlers. Each such step is followed by Application.DoEvents so queued
 * messages are processed before asserting. Test images are 16 x 16 grey ramps, and Slope reads the
 * direction of the ramp to tell which image is on screen. xUnit builds a new instance per test, so
 * each test gets its own form and TestFiles scratch area, and both are disposed afterwards.
 */
using DICOMCommon;
using DICOMViewControlLibrary;
using DICOMViewerDAL;
using DICOMViewLibrary;
using minoVel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>The main window as a user meets it: open a folder or a DICOMDIR, see the patient, the series and the first image, scroll;
    /// what the image view's menu and keys ask of the window, the window's own menu, closing a study, presentation states, dropped files,
    /// video and ECG.</summary>
    public class MainWindowTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        readonly MainForm form = new MainForm(new string[0]);

        /// <summary>
        /// Showing the form and pumping messages once lays out its controls before any test reads
        /// sizes or bitmaps.
        /// </summary>
        public MainWindowTests() { form.Show(); Application.DoEvents(); }

        public void Dispose() { form.Dispose(); files.Dispose(); }

        /// <summary>
        /// GetField with NonPublic doesn't return private fields declared on a base class, so the
        /// loop climbs the type chain. A missing name throws MissingFieldException instead of
        /// returning null, so the test fails at the lookup.
        /// </summary>
        internal static T Field<T>(object o, string name) {
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Image n of series 1.9.1.series, 16 x 16, brighter to the right (n = 1) or to the left (n = 2).</summary>
        string Image(string folder, int n, int series = 1) {
            // Pixel i lies in column i % 16. Image 1 holds 100 * column, so column 3 holds 300;
            // image 2 mirrors it, so column 3 holds 1200.
            ushort[] px = Enumerable.Range(0, 256).Select(i => (ushort)(100 * (n == 1 ? i % 16 : 15 - i % 16))).ToArray();
            // The file name joins the series and image numbers (series 1, image 2 gives IM12).
            // Series Number and Instance Number are added to the identifiers.
            return files.Grey(folder + "/IM" + series + n, 16, 16, px, ViewerFiles.Ids("PA", "1.9.1", "1.9.1." + series, "1.9.1." + series + "." + n)
                .Concat(new[] { "(0020,0011) IS [" + series + "]", "(0020,0013) IS [" + n + "]" }).ToArray());
        }

        /// <summary>Brightness of the shown image right of its centre minus left of it.</summary>
        int Slope() {
            Bitmap shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            Assert.NotNull(shown);
            // Both samples lie on the middle row, a quarter of the shorter side left and right of
            // centre. A ramp along the columns gives a clearly positive or negative difference; a
            // ramp turned upright gives nearly zero.
            int y = shown.Height / 2, d = Math.Min(shown.Width, shown.Height) / 4, x = shown.Width / 2;
            return shown.GetPixel(x + d, y).G - shown.GetPixel(x - d, y).G;
        }

        void OpensAndScrolls(string path) {
            form.Open(new[] { path });
            Application.DoEvents();

            // Exactly one patient node and one series thumbnail are expected, so both images must
            // have been grouped into the same series.
            TreeNode patient = Assert.Single(Field<TreeView>(form.PatientView, "tvPatients").Nodes.Cast<TreeNode>());
            Assert.Contains("PA", patient.Text);
            Assert.Single(Field<FlowLayoutPanel>(form.SeriesView, "pnlThumbs").Controls.OfType<DICOMThumbnail>());
            Assert.True(Slope() > 100, "image 1 is shown");
            // What a scroll of the mouse wheel does in a one-cell layout (ScrollImage would report a failure in a modal box).
            form.ImageView.NextFrame();
            Assert.True(Slope() < -100, "image 2 is shown");
            form.ImageView.PreviuosFrame();
            Assert.True(Slope() > 100, "image 1 again");
        }

        static void Raise(Control c, string name, EventArgs e) {
            // Calls the protected On<name> method, which raises the event to the control's
            // handlers as Windows Forms itself would.
            c.GetType().GetMethod("On" + name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
            Application.DoEvents();
        }

        /// <summary>Chooses an item of a control's menu.</summary>
        static void Menu(Control owner, string item) {
            Field<ToolStripMenuItem>(owner, item).PerformClick();
            Application.DoEvents();
        }

        /// <summary>A left click on the shown image at the image's pixel (x, y).</summary>
        void Click(double x, double y) {
            ImageManipulator view = form.ImageView.ImageManipulator;
            // Screen position = StartPoint + image coordinate * zoom. With StartPoint (40, 0) and
            // zoom 20, pixel (2, 3) lands at (80, 60).
            double zoom = view.CurrentRelation * view.CurrentDisplayParameters.Zoom;
            PictureBox box = Field<PictureBox>(form.ImageView, "pbDICOMImage");
            // The pointer moves to the point before pressing and releasing there, as with a real
            // click.
            foreach (string what in new[] { "MouseMove", "MouseDown", "MouseUp" })
                Raise(box, what, new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(view.StartPoint.X + x * zoom), (int)Math.Round(view.StartPoint.Y + y * zoom), 0));
        }

        static void Click(DICOMThumbnail thumbnail) {
            typeof(DICOMThumbnail).GetMethod("pbThumbImage_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(thumbnail, new object[] { thumbnail, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>Does what the user does in the dialog of type T once the window shows it; dispose to stop waiting.</summary>
        static IDisposable WhenShown<T>(Action<T> act) where T : Form {
            // A Windows Forms timer ticks on the UI thread, and a modal dialog's message loop
            // keeps it ticking. That lets the callback find and answer a dialog that the call
            // inside the using block is waiting on.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(d => d.Visible);
                if (dialog == null) return;
                // Stopping before act keeps the action from running twice if act pumps messages or
                // takes longer than the interval.
                timer.Stop();
                act(dialog);
            };
            timer.Start();
            return timer;
        }

        static Button Button(Control c, string text) {
            // Depth-first: a matching button directly in c wins; otherwise each child is searched
            // in turn. The result is null when nothing matches.
            return c.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text) ?? c.Controls.Cast<Control>().Select(d => Button(d, text)).FirstOrDefault(b => b != null);
        }

        static TreeNode Node(TreeNodeCollection nodes, Func<TreeNode, bool> match) {
            foreach (TreeNode n in nodes) {
                // Pre-order search: each node is tested before its children, and the first match
                // in tree order is returned.
                TreeNode found = match(n) ? n : Node(n.Nodes, match);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void OpensAFolderShowsPatientSeriesAndFirstImageAndScrolls() {
            // Image 2 is written before image 1, so showing image 1 first doesn't come from the
            // order in which the files were written.
            Image("in", 2);
            Image("in", 1);
            OpensAndScrolls(files.Folder("in"));
        }

        [Fact]
        public void OpensADicomdirTheSameWay() {
            Image("cd/IMG", 1);
            Image("cd/IMG", 2);
            // dcmmkdir from DCMTK writes a DICOMDIR for the cd folder. Its output becomes the
            // failure message when it exits with a non-zero code.
            string output = TestFiles.Run("dcmmkdir", "+r +I -Nxc +id \"" + files.Folder("cd") + "\" +D \"" + files.PathOf("cd", "DICOMDIR") + "\"", out int exit);
            Assert.True(exit == 0, output);
            OpensAndScrolls(files.PathOf("cd", "DICOMDIR"));
        }

        [Fact]
        public void CinePlaysTheFramesUntilChosenAgainOrScrolled() {
            // Four uniform 4 x 4 frames: pixel i belongs to frame i / 16, so the frames hold 0,
            // 1000, 2000 and 3000.
            form.Open(new[] { files.Grey("in/mf.dcm", 4, 4, Enumerable.Range(0, 64).Select(i => (ushort)(1000 * (i / 16))).ToArray(),
                ViewerFiles.Ids("PM", "1.9.7", "1.9.7.1", "1.9.7.1.1")) });
            Application.DoEvents();
            System.Windows.Forms.Timer timer = Field<System.Windows.Forms.Timer>(form.ImageView, "tmrCine");
            HashSet<int> frames = new HashSet<int>();
            void Play() {
                Menu(form.ImageView, "mnuCine");
                Assert.True(form.ImageView.ImageManipulator.CurrentCineParameters.Playing);
                frames.Clear();
                // Polls for up to five seconds until all four frame indices have been seen,
                // pumping messages so the cine timer can advance.
                for (DateTime end = DateTime.Now.AddSeconds(5); frames.Count < 4 && DateTime.Now < end; Thread.Sleep(5)) {
                    Application.DoEvents();
                    frames.Add(form.ImageView.ImageManipulator.CurrentFrameIndex);
                }
                Assert.Equal(4, frames.Count);
            }

            Play();
            Menu(form.ImageView, "mnuCine");
            Assert.False(timer.Enabled || form.ImageView.ImageManipulator.CurrentCineParameters.Playing);
            PictureBox box = Field<PictureBox>(form.ImageView, "pbDICOMImage");
            // After stopping, the shown bitmap is expected to match the box's size exactly.
            Assert.Equal(box.Size, box.Image.Size);
            Play();
            // Scrolling while cine plays is expected to stop it, just as the second menu click
            // did.
            form.ImageView.ScrollImage(true);
            Assert.False(timer.Enabled || form.ImageView.ImageManipulator.CurrentCineParameters.Playing);
        }

        [Fact]
        public void MeasuresWithTheToolsOfTheMenu() {
            // Values are 10 * i, with rescale slope 1, rescale intercept -1024 and a pixel spacing
            // of 0.5 mm.
            Study study = form.Open(new[] { files.Grey("in/ct.dcm", 16, 16, Enumerable.Range(0, 256).Select(i => (ushort)(10 * i)).ToArray(),
                ViewerFiles.Ids("PC", "1.9.5", "1.9.5.1", "1.9.5.1.1", "CT", ViewerFiles.CT).Concat(new[] { "(0028,0030) DS [0.5\\0.5]", "(0028,1052) DS [-1024]", "(0028,1053) DS [1]" }).ToArray()) })[0];
            Application.DoEvents();

            Menu(form.ImageView, "zoomToolStripMenuItem");
            Menu(form.ImageView, "DistanceToolStripMenuItem");
            // Distance from (2, 3) to (10, 9): dx 8 and dy 6 give 10 pixels, and at 0.5 mm each
            // that is 5 mm.
            Click(2, 3);
            Click(10, 9);
            Menu(form.ImageView, "OpticalDensityToolStripMenuItem");
            // Pixel (8, 8) has i = 136 and value 1360, and 1360 - 1024 = 336 HU.
            Click(8.5, 8.5);
            Menu(form, "_Angle");
            // The tool comes from the window's own menu. Only a vertex at (4, 4), with arms to
            // (12, 4) and (4, 12), gives 90°; either end as the vertex would give 45°.
            Click(12, 4);
            Click(4, 4);
            Click(4, 12);
            // The refresh runs before study.Measurements is read, and the expected strings follow
            // the order in which the tools were used.
            form.ImageView.CurrentToolsHandler.RefreshStudyMeasurements(study);

            Assert.Equal(new[] { "5 mm", "336 HU", "90 °" }, study.Measurements.Select(m => m.DisplayString));
        }

        [Fact]
        public void ScrollToolRotationAndArrowKeysMoveThroughImagesAndSeries() {
            foreach (int series in new[] { 1, 2 }) {
                Image("in", 1, series);
                Image("in", 2, series);
            }
            form.Open(new[] { files.Folder("in") });
            Application.DoEvents();
            PictureBox box = Field<PictureBox>(form.ImageView, "pbDICOMImage");
            string first = form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID;

            // A quarter turn makes the ramp run vertically, so the two samples on the middle row
            // come out nearly equal.
            form.ImageView.ExecuteImageAction(ImageActions.Rotate90);
            Assert.InRange(Slope(), -20, 20);
            form.ImageView.ExecuteImageAction(ImageActions.RotateMinus90);
            Assert.True(Slope() > 100, "image 1 upright again");
            Menu(form.ImageView, "mnuScroll");
            // With the scroll tool, a 30-pixel drag downward is expected to step forward one
            // image.
            Raise(box, "MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            Raise(box, "MouseMove", new MouseEventArgs(MouseButtons.Left, 1, 100, 130, 0));
            Assert.True(Slope() < -100, "a drag down shows image 2");
            DICOMThumbnail next = Field<FlowLayoutPanel>(form.SeriesView, "pnlThumbs").Controls.OfType<DICOMThumbnail>().Single(t => !t.IsSelected);
            Click(next);
            string other = form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID;
            // The arrow keys step between series. Left is expected to show image 1 of the series
            // shown first, not the image 2 the drag left there, and Right returns to the other
            // series.
            Raise(form.ImageView, "KeyDown", new KeyEventArgs(Keys.Left));
            string left = form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID;
            Raise(form.ImageView, "KeyDown", new KeyEventArgs(Keys.Right));

            // Either series may be read, and shown, first.
            Assert.Contains(first, new[] { "1.9.1.1.1", "1.9.1.2.1" });
            Assert.Equal(new[] { first == "1.9.1.1.1" ? "1.9.1.2.1" : "1.9.1.1.1", first, other },
                new[] { other, left, form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID });
        }

        [Fact]
        public void ReloadedStudyOfAPatientNotShownYetAppearsUnderItsPatient() {
            List<HistoryItem> history = new List<HistoryItem>();
            // LoadFiles reads the file without the form, so the patient view receives a study
            // whose patient has no node yet.
            Study study = Assert.Single(new DICOMFilesCollection().LoadFiles(true, new[] { Image("in", 1) }, ref history));

            form.PatientView.ReloadAllCollection(new List<Study> { study });

            TreeNode patient = Assert.Single(Field<TreeView>(form.PatientView, "tvPatients").Nodes.Cast<TreeNode>());
            Assert.Same(study, Assert.Single(patient.Nodes.Cast<TreeNode>()).Tag);
        }

        [Fact]
        public void GoesToAnImageBeforeTheOneShown() {
            Image("in", 2);
            Image("in", 1);
            form.Open(new[] { files.Folder("in") });
            Application.DoEvents();
            form.ImageView.NextFrame();
            Assert.True(Slope() < -100, "image 2 is shown");

            form.ImageView.GoToFile("1.9.1.1.1", 0);
            Assert.True(Slope() > 100, "image 1 is shown");
            Assert.Equal("1.9.1.1.1", form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID);
        }

        [Fact]
        public void ClosingTheShownStudySavesItsMeasurementsAndEditedFilesAndClearsTheViews() {
            // This is a static flag, so it stays false for any later test in the same process.
            GlobalObjects.ViewerOnly = false;
            string original = files.Grey("in/ct.dcm", 16, 16, Enumerable.Range(0, 256).Select(i => (ushort)(10 * i)).ToArray(),
                ViewerFiles.Ids("PC", "1.9.5", "1.9.5.1", "1.9.5.1.1", "CT", ViewerFiles.CT).Concat(new[] { "(0028,0030) DS [0.5\\0.5]" }).ToArray());
            Study study = form.Open(new[] { files.Folder("in") })[0];
            Application.DoEvents();
            Menu(form.ImageView, "DistanceToolStripMenuItem");
            Click(2, 3);
            Click(10, 9);

            Menu(form.ImageView, "showHeaderToolStripMenuItem");
            // Saving the header makes an edited copy, which is listed in study.EditedFiles and
            // expected as a second thumbnail.
            Field<Button>(form.ImageView, "btnSaveTags").PerformClick();
            Application.DoEvents();
            ChangedDICOMImage copy = Assert.Single(study.EditedFiles);
            try {
                Assert.Equal(2, Field<FlowLayoutPanel>(form.SeriesView, "pnlThumbs").Controls.OfType<DICOMThumbnail>().Count());
                TagViewer header = Field<TagViewer>(form.ImageView, "dicomTagsList");
                // 1048592 is the decimal form of 0x00100010, the Patient's Name tag that is
                // checked at the end.
                TreeNode name = Node(Field<TreeView>(header, "tvMain").Nodes, n => n.Tag is System.Xml.XmlNode && DICOMStructure.GetAttributeText((System.Xml.XmlNode)n.Tag, "Tag") == "1048592");
                // The double-click opens EditTagForm. WhenShown types the new name and presses OK
                // while the handler call is still waiting.
                using (WhenShown<EditTagForm>(d => { Field<TextBox>(d, "txtValue").Text = "Edited^Name"; Button(d, "OK").PerformClick(); }))
                    typeof(TagViewer).GetMethod("tvMain_NodeMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(header, new object[] { header, new TreeNodeMouseClickEventArgs(name, MouseButtons.Left, 2, 0, 0) });

                TreeView tree = Field<TreeView>(form.PatientView, "tvPatients");
                Raise(tree, "NodeMouseClick", new TreeNodeMouseClickEventArgs(Node(tree.Nodes, n => n.Tag == study), MouseButtons.Right, 1, 0, 0));
                using (WhenShown<StudiesSaveForm>(d => Button(d, "Save").PerformClick()))
                    Menu(form.PatientView, "closeToolStripMenuItem");

                Assert.Empty(tree.Nodes);
                Assert.False(Field<PictureBox>(form.ImageView, "pbDICOMImage").Visible);
                // Three new files are expected besides the original: a presentation state named
                // GSPS_ holding the 5 mm text, the edited copy named after its SOP Instance UID,
                // and a Key Object Selection document.
                string[] saved = Directory.GetFiles(files.Folder("in")).Where(f => f != original).ToArray();
                string gsps = Assert.Single(saved, f => Path.GetFileName(f).StartsWith("GSPS_"));
                Assert.Contains("(0070,0006) ST [5 mm]", TestFiles.Dump(gsps));
                Assert.Equal("Edited^Name", TestFiles.Value(Path.Combine(files.Dir, "in", copy.SopInstanceUID + ".dcm"), 0x00100010));
                Assert.Contains(saved, f => TestFiles.Dump(f).Contains("=KeyObjectSelectionDocumentStorage"));
                Assert.Equal(3, saved.Length);
            } finally {
                // Deleting in finally keeps the copy from outliving a failing assert.
                File.Delete(copy.NewPath);
            }
        }

        [Fact]
        public void ShowsAPresentationStateSeriesAsTheImageItRefersToWithTheStateApplied() {
            // The image is all zero, so anything non-black in the result comes from the
            // presentation state's graphics.
            files.Grey("in/IM1", 16, 16, new ushort[256], ViewerFiles.Ids("PA", "1.9.1", "1.9.1.1", "1.9.1.1.1").Concat(new[] { "(0020,0011) IS [1]" }).ToArray());
            // This Referenced Image Sequence points at IM1 and is reused by the referenced series,
            // the displayed area and each graphic item.
            string[] refs = ViewerFiles.Seq("0008,1140", new[] { "(0008,1150) UI [" + ViewerFiles.SC + "]", "(0008,1155) UI [1.9.1.1.1]" }).ToArray();
            // Each item is one graphic annotation on layer L1: an unfilled two-point polyline in
            // pixel units. The first runs from (2, 12) to (13, 12), the second from (12, 2) to
            // (12, 13).
            string[] Item(string points) => refs.Concat(new[] { "(0070,0002) CS [L1]" }).Concat(ViewerFiles.Seq("0070,0009", new[] { "(0070,0005) CS [PIXEL]",
                "(0070,0020) US 2", "(0070,0021) US 2", "(0070,0022) FL " + points, "(0070,0023) CS [POLYLINE]", "(0070,0024) CS [N]" })).ToArray();
            // A Grayscale Softcopy Presentation State in its own series 2, selecting the area (1,
            // 1) to (16, 16) scaled to fit, with layer L1 at order 1.
            files.Dump2Dcm("in/PR", ViewerFiles.Ids("PA", "1.9.1", "1.9.1.9", "1.9.1.9.1", "PR", "1.2.840.10008.5.1.4.1.1.11.1").Concat(new[] { "(0020,0011) IS [2]" })
                .Concat(ViewerFiles.Seq("0008,1115", new[] { "(0020,000e) UI [1.9.1.1]" }.Concat(refs).ToArray()))
                .Concat(ViewerFiles.Seq("0070,005a", refs.Concat(new[] { "(0070,0052) SL 1\\1", "(0070,0053) SL 16\\16", "(0070,0100) CS [SCALE TO FIT]", "(0070,0102) IS [1\\1]" }).ToArray()))
                .Concat(ViewerFiles.Seq("0070,0001", Item("2\\12\\13\\12"), Item("12\\2\\12\\13")))
                .Concat(ViewerFiles.Seq("0070,0060", new[] { "(0070,0002) CS [L1]", "(0070,0062) IS [1]" })).ToArray());
            form.Open(new[] { files.Folder("in") });
            Application.DoEvents();
            DICOMThumbnail state = Field<FlowLayoutPanel>(form.SeriesView, "pnlThumbs").Controls.OfType<DICOMThumbnail>().Single(t => ((Series)t.ObjectInfo).Modality == "PR");

            Click(state);

            // The state is expected to be read once and to refer to exactly one image.
            Assert.Single(form.FilesCollection.GetImagesByGSPS(Assert.Single(form.FilesCollection.DICOMPresentationModules)));
            Assert.Equal("1.9.1.1.1", form.ImageView.ImageManipulator.ImageInfo.SOPInstanceUID);
            Assert.True(form.ImageView.ImageManipulator.IsGSPSSelected());
            ImageManipulator view = form.ImageView.ImageManipulator;
            double zoom = view.CurrentRelation * view.CurrentDisplayParameters.Zoom;
            Bitmap shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            int Grey(double x, double y) => shown.GetPixel((int)(view.StartPoint.X + x * zoom), (int)(view.StartPoint.Y + y * zoom)).G;
            // One sample lies on the horizontal line, one on the vertical line and one off both,
            // so only the first two are expected white.
            Assert.Equal(new[] { 255, 255, 0 }, new[] { Grey(7.5, 12.5), Grey(12.5, 7.5), Grey(7.5, 7.5) });
        }

        [Fact]
        public void OpensFilesDroppedOnTheView() {
            string file = Image("in", 1);
            ViewContainer container = Field<ViewContainer>(form, "_Container");
            DragEventArgs Drag(IDataObject data) { return new DragEventArgs(data, 0, 10, 10, DragDropEffects.All, DragDropEffects.None); }

            // Plain text is refused with DragDropEffects.None. A file list is accepted as Copy,
            // and the same event args then go on to DragDrop.
            DragEventArgs text = Drag(new DataObject(DataFormats.Text, "a"));
            Raise(container, "DragEnter", text);
            DragEventArgs dropped = Drag(new DataObject(DataFormats.FileDrop, new[] { file }));
            Raise(container, "DragEnter", dropped);
            Raise(container, "DragDrop", dropped);

            Assert.Equal(new[] { DragDropEffects.None, DragDropEffects.Copy }, new[] { text.Effect, dropped.Effect });
            Assert.Contains("PA", Assert.Single(Field<TreeView>(form.PatientView, "tvPatients").Nodes.Cast<TreeNode>()).Text);
            Assert.True(Slope() > 100, "image 1 is shown");
        }

        [Fact]
        public void AppliesAPresetOfTheCopiedPresetsFile() {
            Image("in", 1);
            form.Open(new[] { files.Folder("in") });
            Application.DoEvents();
            // This presets file is shared and lies outside the test's scratch folder, so its
            // earlier content is kept and put back in finally.
            string presets = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MODALIZERPLUS", "ContrastPresets.xml");
            string before = File.Exists(presets) ? File.ReadAllText(presets) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(presets));
            ToolStripMenuItem image = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
            try {
                File.WriteAllText(presets, "<ContrastPresets><Preset Name=\"Narrow\" WW=\"100\" WC=\"750\" /></ContrastPresets>");
                // Opening the menu is expected to read the presets, since the file is restored
                // before the Narrow item is clicked.
                image.ShowDropDown();
            } finally {
                if (before == null) File.Delete(presets); else File.WriteAllText(presets, before);
            }
            Assert.False(Field<ToolStripMenuItem>(form, "_LUTs").Enabled, "the image has no LUTs");
            Bitmap shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            int y = shown.Height / 2, x = shown.Width / 2, d = Math.Min(shown.Width, shown.Height) / 4;
            // Before the preset is applied, the left sample is mid-grey, clipped to neither black
            // nor white.
            Assert.InRange(shown.GetPixel(x - d, y).G, 1, 254);

            Assert.Single(Field<ToolStripMenuItem>(form, "_Presets").DropDownItems.Cast<ToolStripItem>(), i => i.Text == "Narrow").PerformClick();
            image.HideDropDown();

            shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            // Window width 100 at centre 750 spans 700 to 800. Image 1's left half holds values up
            // to 700 and its right half 800 and above, so the samples clip to black and white.
            Assert.Equal(new[] { 0, 255 }, new int[] { shown.GetPixel(x - d, y).G, shown.GetPixel(x + d, y).G });
        }

        [Fact]
        public void ShowsTheSeriesInTheLayoutChosenFromTheMenu() {
            Image("in", 1);
            Image("in", 2);
            form.Open(new[] { files.Folder("in") });
            Application.DoEvents();
            SeriesLayoutSelector selector = Field<SeriesLayoutSelector>(form, "_Layout");
            TableLayoutPanel grid = Field<TableLayoutPanel>(selector, "tblLayouts");

            Menu(form, "_LayoutItem");
            Assert.True(selector.Visible);
            // Moving the pointer to three eighths of the width and one eighth of the height, then
            // releasing, is expected to choose two columns and one row.
            Raise(grid, "MouseMove", new MouseEventArgs(MouseButtons.None, 0, grid.Width * 3 / 8, grid.Height / 8, 0));
            Raise(grid, "MouseUp", new MouseEventArgs(MouseButtons.Left, 1, grid.Width * 3 / 8, grid.Height / 8, 0));

            Assert.False(selector.Visible);
            Assert.Equal(new[] { 2, 1 }, new[] { form.ImageView.ImageManipulator.Columns, form.ImageView.ImageManipulator.Rows });
            Bitmap shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            int Slope(int cell) {
                // Each cell is sampled around its centre, at a quarter or three quarters of the
                // width, with the two samples an eighth of the width either side.
                int x = shown.Width * (2 * cell + 1) / 4, y = shown.Height / 2, d = shown.Width / 8;
                return shown.GetPixel(x + d, y).G - shown.GetPixel(x - d, y).G;
            }
            Assert.True(Slope(0) > 50 && Slope(1) < -50, "image 1 left of image 2");
        }

        [Fact]
        public void OpensVideoInThePlayersOwnWindow() {
            string file = files.Dump2Dcm("in/video.dcm", ViewerFiles.Ids("PV", "1.9.8", "1.9.8.1", "1.9.8.1.1"));
            // A small text file is embedded as the MPEG stream, so the extracted stream can be
            // compared by its text.
            DCXOBJ video = TestFiles.Open(file);
            ((IDCXOBJ)video).SetVideoStream(files.Text("clip.mpg", "MPEG"), new ENCAPSULATED_VIDEO_PROPS { VideoFormat = VIDEO_FORMAT.MPEG2_AT_MAIN_LEVEL, width = 16, Height = 8, NumberOfFrames = 2 });
            video.saveFile(file);

            form.Open(new[] { file });
            Application.DoEvents();

            // The player's caption is the path of the stream written out of the DICOM file. The
            // player is disposed before that file is read and deleted.
            Form player = Assert.Single(Application.OpenForms.Cast<Form>(), f => f.Text.EndsWith("video.dcm.mpg"));
            player.Dispose();
            Assert.Equal("MPEG", File.ReadAllText(player.Text));
            File.Delete(player.Text);
        }

        [Fact]
        public void PlaysEachOfTwoVideosOfTheSameFileName() {
            try {
                // Both files are named video.dcm in different folders, so both extract to the same
                // name, and each must still play its own content.
                foreach (string study in new[] { "1.9.8", "1.9.7" }) {
                    string file = files.Dump2Dcm(study + "/video.dcm", ViewerFiles.Ids("PV", study, study + ".1", study + ".1.1"));
                    DCXOBJ video = TestFiles.Open(file);
                    ((IDCXOBJ)video).SetVideoStream(files.Text(study + "/clip.mpg", "MPEG " + study), new ENCAPSULATED_VIDEO_PROPS { VideoFormat = VIDEO_FORMAT.MPEG2_AT_MAIN_LEVEL, width = 16, Height = 8, NumberOfFrames = 2 });
                    video.saveFile(file);

                    form.Open(new[] { file });
                    Application.DoEvents();

                    Form player = Assert.Single(Application.OpenForms.Cast<Form>(), f => f.Text.EndsWith("video.dcm.mpg"));
                    player.Dispose();
                    Assert.Equal("MPEG " + study, File.ReadAllText(player.Text));
                }
            } finally {
                // Removes the extracted streams from the user's documents folder even when an
                // assert fails.
                foreach (string extracted in Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EXTRACTED_PDF"), "*video.dcm.mpg"))
                    File.Delete(extracted);
            }
        }

        [Fact]
        public void ShowsTheEcgAnnotationsInsideTheView() {
            form.Open(new[] { files.Ecg("in/ecg.dcm", new short[500], Enumerable.Repeat((short)500, 500).ToArray(),
                ViewerFiles.Ids("PE", "1.9.9", "1.9.9.1", "1.9.9.1.1", "ECG", "1.2.840.10008.5.1.4.1.1.9.1.1")) });
            Application.DoEvents();

            Panel annotations = Field<Panel>(form.ImageView, "pnlECGAnnotations");
            Assert.True(annotations.Visible);
            Assert.Contains("Heart rate: 72 /min", Field<Label>(form.ImageView, "lblECGData").Text);
            // At the view's right edge and as high as the view, where its background, the image's corner, is taken from.
            Assert.Equal(new Rectangle(form.ImageView.ClientSize.Width - annotations.Width, 0, annotations.Width, form.ImageView.ClientSize.Height), annotations.Bounds);
        }
    }
}
