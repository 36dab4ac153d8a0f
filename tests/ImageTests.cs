/*
 * Tests the image view end to end through MainForm and ImageManipulator. Helper files with a
 * 500/1001 window are opened through the form and drawn by a Viewport into a bitmap whose green
 * channel is read back as grey. The tests cover window, zoom, fit and pan, flips and rotation,
 * stepping through frames and files, grids, a growing sequence, the scroll and cine tools,
 * thumbnails and saved images. They also cover annotations, JPEG, ECG and files without pixels.
 * Most checks read the middle of each quarter, so a 64 x 64 image with four quarter values shows
 * where each part ended up.
 */
using DICOMViewerDAL;
using DICOMViewLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>Images as the viewer shows them: window, zoom, pan, flips, rotation, grid, frames, tools,
    /// thumbnails, snapshots, annotations, JPEG and ECG.</summary>
    public class ImageTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own form, which Dispose
        /// releases with the test files.
        /// </summary>
        readonly MainForm form = new MainForm(new string[0]);

        public void Dispose() {
            form.Dispose();
            files.Dispose();
        }

        /// <summary>Window 500/1001 in the file: stored 100, 250, 500 and 1500 are shown as grey 26, 64, 128 and 255.</summary>
        static readonly string[] Window = { "(0028,1050) DS [500]", "(0028,1051) DS [1001]" };

        /// <summary>A 64 x 64 image whose quarters hold 100 (top left), 250 (top right), 500 (bottom left) and 1500.</summary>
        string Quarters(string name = "in/q.dcm", params string[] more) {
            // Pixel i lies at row i / 64 and column i % 64. For example, i = 2100 is row 32,
            // column 52, in the bottom right quarter, so it holds 1500.
            ushort[] pixels = Enumerable.Range(0, 64 * 64).Select(i => (ushort)(i / 64 < 32 ? (i % 64 < 32 ? 100 : 250) : (i % 64 < 32 ? 500 : 1500))).ToArray();
            return files.Grey(name, 64, 64, pixels, ViewerFiles.Ids("PA", "1.9.1", "1.9.1.1", "1.9.1.1.1").Concat(Window).Concat(more).ToArray());
        }

        /// <summary>An 8 x 8 image whose frames are each of one value.</summary>
        string Frames(string name, string sop, int number, params ushort[] values) {
            // Each value fills 64 pixels, one 8 x 8 frame, so the values 100 and 250 give 128
            // pixels and two frames. Every such file also gets series 2, the given instance number
            // and a (0008,2144) value of 10, which the cine test reads as its frame rate.
            return files.Grey(name, 8, 8, values.SelectMany(v => Enumerable.Repeat(v, 64)).ToArray(), ViewerFiles.Ids("PA", "1.9.1", "1.9.1.2", sop)
                .Concat(Window).Concat(new[] { "(0020,0011) IS [2]", "(0020,0013) IS [" + number + "]", "(0008,2144) IS [10]" }).ToArray());
        }

        List<ImageFile> Images(params string[] paths) {
            // The form's series may hold other images, so only those from the given paths are
            // kept, in the order the series return them.
            return form.Open(paths).SelectMany(s => s.GetImages()).Where(i => paths.Contains(i.FilePath)).ToList();
        }

        /// <summary>A viewport as the image view drives the manipulator.</summary>
        sealed class Viewport {
            /// <summary>
            /// Each draw uses this box size and the bitmap in Bmp, which the manipulator may
            /// replace through ref.
            /// </summary>
            public readonly ImageManipulator M;
            public Bitmap Bmp;
            public readonly int W, H;

            public Viewport(int w, int h, bool annotations = false) {
                W = w;
                H = h;
                M = new ImageManipulator(annotations);
            }

            public Viewport Show(List<ImageFile> images) {
                M.SetImagesCollection(images);
                return Load(false);
            }

            /// <summary>
            /// Each load makes a fresh bitmap of the box size and draws the current file into it
            /// through SetCurrentImage and ViewCurrentFile.
            /// </summary>
            public Viewport Load(bool setWindow) {
                M.SetCurrentImage();
                Bmp = new Bitmap(W, H);
                M.ViewCurrentFile(W, H, setWindow, false, null, ref Bmp);
                return this;
            }

            /// <summary>
            /// Redraws the current frame after display parameters were changed directly on the
            /// manipulator.
            /// </summary>
            public void Redraw() { M.ShowCurrentFrame(W, H, true, true, ref Bmp); }

            /// <summary>
            /// When NextFrame returns false, the viewport reloads through SetCurrentImage, which is
            /// how stepping reaches the next file in StepsThroughFramesAndFiles. The window is
            /// taken from the file only when no LUT is selected.
            /// </summary>
            public void Next() { if (!M.NextFrame(W, H, true, ref Bmp)) Load(!M.LUTSelected); }

            public void Previous() { if (!M.PreviuosFrame(W, H, true, ref Bmp)) Load(!M.LUTSelected); }

            /// <summary>
            /// Reads the green channel as the grey value.
            /// </summary>
            public int Grey(int x, int y) { return Bmp.GetPixel(x, y).G; }

            /// <summary>Greys at the middle of the top left, top right, bottom left and bottom right quarters of the box.</summary>
            public int[] Quarters() { return new[] { Grey(W / 4, H / 4), Grey(3 * W / 4, H / 4), Grey(W / 4, 3 * H / 4), Grey(3 * W / 4, 3 * H / 4) }; }
        }

        // J10
        [Fact]
        public void ShowsAFrameThroughItsWindow() {
            Viewport view = new Viewport(64, 64).Show(Images(Quarters()));

            Assert.Equal(new[] { 26, 64, 128, 255 }, view.Quarters());
            Assert.Equal(new[] { 500.0, 1001 }, new[] { view.M.CurrentDisplayParameters.WindowCenter, view.M.CurrentDisplayParameters.WindowWidth });
            // Centre 1000 with width 1 makes a hard threshold: 100, 250 and 500 go black, and only
            // 1500 stays white.
            view.M.CurrentDisplayParameters.WindowCenter = 1000;
            view.M.CurrentDisplayParameters.WindowWidth = 1;
            view.Redraw();
            Assert.Equal(new[] { 0, 0, 0, 255 }, view.Quarters());
            // ResetDisplayParemeters goes back to the file's own window, not to the values set
            // just before.
            view.M.ResetDisplayParemeters(ref view.Bmp);
            Assert.Equal(new[] { 26, 64, 128, 255 }, view.Quarters());
        }

        // J11
        [Fact]
        public void ZoomsFitsAndPans() {
            Viewport view = new Viewport(128, 128).Show(Images(Quarters()));
            // The 64 x 64 image sits at 1:1 in the middle of the 128 box, spanning 32 to 96. Point
            // (10,10) is outside and black, (48,48) is image pixel 16 in the top left quarter
            // (26), and (80,80) is pixel 48 in the bottom right (255).
            Assert.Equal(new[] { 0, 26, 255 }, new[] { view.Grey(10, 10), view.Grey(48, 48), view.Grey(80, 80) });

            // After Zoom(100), the box's quarters match the image's quarters, so the image now
            // covers all 128 pixels.
            view.M.Zoom(100, ref view.Bmp);
            Assert.Equal(new[] { 26, 64, 128, 255 }, view.Quarters());
            view.M.OneToOne(ref view.Bmp);
            Assert.Equal(new[] { 0, 26, 255 }, new[] { view.Grey(10, 10), view.Grey(48, 48), view.Grey(80, 80) });
            view.M.FitToScreen(ref view.Bmp);
            Assert.Equal(new[] { 26, 64, 128, 255 }, view.Quarters());
            // Fitting 64 pixels into 128 gives a relation of 2.
            Assert.Equal(2, view.M.CurrentRelation);

            view.M.Zoom(100, ref view.Bmp);
            // At double size the image centre lies at box pixel 64, so 60 is still in the top left
            // (26) and 68 in the bottom right (255).
            Assert.Equal(new[] { 26, 255 }, new[] { view.Grey(60, 60), view.Grey(68, 68) });
            view.M.StartPan();
            view.M.CurrentUserTool.MouseDown(64, 64);
            // A 32 pixel drag to the right sets ShiftX to 32, so (68,60) now shows what was at
            // (36,60) and reads 26, like (60,60).
            Assert.True(view.M.MouseMoveHandler(96, 64, ref view.Bmp));
            Assert.Equal(new[] { 26, 26 }, new[] { view.Grey(60, 60), view.Grey(68, 60) });
            Assert.Equal(32, view.M.CurrentDisplayParameters.ShiftX);
        }

        [Fact]
        public void ShrinksLargeImagesToTheBoxUnlessOneToOne() {
            Viewport view = new Viewport(32, 32).Show(Images(Quarters(), Quarters("in/q2.dcm")));
            // Shrinking 64 pixels into a 32 box gives a relation of 0.5 and a scaled width of 32.
            Assert.Equal(new[] { 0.5f, 32 }, new[] { view.M.CurrentRelation, view.M.CurrentScaledWidth });
            Assert.Equal(new[] { 26, 64, 128, 255 }, view.Quarters());

            view.M.OneToOne(ref view.Bmp);
            // Next moves from q.dcm to the second file, q2.dcm.
            view.Next();

            // The 1:1 choice carries over to the next file, which shows at relation 1 and its full
            // width of 64.
            Assert.Equal(new[] { 1, 1f, 64 }, new[] { view.M.CurrentFileIndex, view.M.CurrentRelation, view.M.CurrentScaledWidth });
        }

        [Fact]
        public void RefusesZoomBeyondItsLimits() {
            Viewport view = new Viewport(128, 128).Show(Images(Quarters()));

            // A zoom of -100 would go below the lowest zoom, so Zoom stays 1 and the picture stays
            // at 1:1, as in ZoomsFitsAndPans.
            view.M.Zoom(-100, ref view.Bmp);

            Assert.Equal(1, view.M.CurrentDisplayParameters.Zoom);
            Assert.Equal(new[] { 0, 26 }, new[] { view.Grey(10, 10), view.Grey(48, 48) });
        }

        [Fact]
        public void FlipsAndRotates() {
            Viewport view = new Viewport(64, 64).Show(Images(Quarters()));

            // Quarters are listed top left, top right, bottom left, bottom right. A horizontal
            // flip swaps left and right, so 26, 64, 128, 255 becomes 64, 26, 255, 128.
            view.M.FlipHorizontally(ref view.Bmp);
            Assert.Equal(new[] { 64, 26, 255, 128 }, view.Quarters());
            view.M.FlipHorizontally(ref view.Bmp);
            view.M.FlipVertically(ref view.Bmp);
            Assert.Equal(new[] { 128, 255, 26, 64 }, view.Quarters());
            view.M.FlipVertically(ref view.Bmp);
            // Each flip is undone by repeating it before the next check. Rotate90 turns clockwise,
            // so the bottom left 128 moves to the top left and the top left 26 to the top right.
            view.M.Rotate90(ref view.Bmp);
            Assert.Equal(new[] { 128, 26, 255, 64 }, view.Quarters());
            view.M.RotateMinus90(ref view.Bmp);
            view.M.RotateMinus90(ref view.Bmp);
            // One turn forward and two back leave a net turn of -90, which is kept as Rotate 270.
            Assert.Equal(new[] { 64, 255, 26, 128 }, view.Quarters());
            Assert.Equal(270, view.M.CurrentDisplayParameters.Rotate);
        }

        // J10 grid
        [Fact]
        public void LaysFramesOutInAGrid() {
            List<ImageFile> images = Images(Frames("in/a.dcm", "1.9.1.2.1", 1, 100, 250), Frames("in/b.dcm", "1.9.1.2.2", 2, 500));
            // Three 8 x 8 cells side by side in a 24 x 8 box, with texts off so each cell holds
            // only pixels.
            Viewport view = new Viewport(24, 8, true);
            view.M.ShowTexts = false;
            view.M.Columns = 3;
            view.M.Rows = 1;
            view.Show(images);

            // The cells show a's two frames and then b's single frame, read at the middle of each
            // cell: x = 4, 12 and 20.
            Assert.Equal(new[] { 26, 64, 128 }, new[] { view.Grey(4, 4), view.Grey(12, 4), view.Grey(20, 4) });
            // Next moves the grid on by one frame, not by a page, and the last cell, with nothing
            // left to show, stays black.
            view.Next();
            Assert.Equal(new[] { 64, 128, 0 }, new[] { view.Grey(4, 4), view.Grey(12, 4), view.Grey(20, 4) });
        }

        // J12
        [Fact]
        public void StepsThroughFramesAndFiles() {
            List<ImageFile> images = Images(Frames("in/a.dcm", "1.9.1.2.1", 1, 100, 250, 500), Frames("in/b.dcm", "1.9.1.2.2", 2, 1500, 100));
            Viewport view = new Viewport(8, 8).Show(images);
            List<string> seen = new List<string>();
            // Each note records the file index, the frame within the file, the running frame index
            // over all files and the grey. For example, "1.0=3:255" is b's first frame, the fourth
            // in all.
            void Note() { seen.Add(view.M.CurrentFileIndex + "." + view.M.CurrentFrameIndex + "=" + view.M.TotalFramesIndex + ":" + view.Grey(4, 4)); }

            Note();
            for (int i = 0; i < 4; i++) { view.Next(); Note(); }
            // A fifth Next at the last frame stays there, so the same entry repeats.
            view.Next(); Note();
            // Stepping back from b's first frame lands on a's first frame (0.0), not on its last.
            for (int i = 0; i < 2; i++) { view.Previous(); Note(); }

            Assert.Equal(new[] { "0.0=0:26", "0.1=1:64", "0.2=2:128", "1.0=3:255", "1.1=4:26", "1.1=4:26", "1.0=3:255", "0.0=0:26" }, seen);
            Assert.Equal(5, view.M.TotalFramesCount);
            // GoToFrame moves within the current file, here a, and GoToFrame(1) shows 250 as grey
            // 64.
            view.M.GoToFrame(2);
            view.M.GoToFrame(1);
            view.Redraw();
            Assert.Equal(new[] { 1, 1, 64 }, new[] { view.M.CurrentFrameIndex, view.M.TotalFramesIndex, view.Grey(4, 4) });
            // GoToEnd and GoToStart go to the ends of the current file: frames 2 and 0 of a.
            view.M.GoToEnd();
            Assert.Equal(new[] { 2, 2 }, new[] { view.M.CurrentFrameIndex, view.M.TotalFramesIndex });
            view.M.GoToStart();
            Assert.Equal(new[] { 0, 0 }, new[] { view.M.CurrentFrameIndex, view.M.TotalFramesIndex });
        }

        [Fact]
        public void KeepsItsPlaceWhileTheSequenceGrows() {
            string a = Frames("in/a.dcm", "1.9.1.2.1", 1, 100, 250, 500), b = Frames("in/b.dcm", "1.9.1.2.2", 2, 1500);
            Viewport view = new Viewport(8, 8, true);
            view.M.ShowTexts = false;
            view.Show(Images(b));

            // Once a is put in front, b becomes file 1, and its first frame is frame 3 of the
            // sequence, after a's three.
            view.M.AddImageToSequenceCollection(Images(a, b));

            Assert.Equal(new[] { 1, 0, 3 }, new[] { view.M.CurrentFileIndex, view.M.CurrentFrameIndex, view.M.TotalFramesIndex });
            view.Previous();
            Assert.Equal(new[] { 0, 0, 26 }, new[] { view.M.CurrentFileIndex, view.M.TotalFramesIndex, view.Grey(4, 4) });
            // With b alone again, the place goes back to file 0, which has one frame.
            view.M.AddImageToSequenceCollection(Images(b));
            Assert.Equal(new[] { 0, 0, 1 }, new[] { view.M.CurrentFileIndex, view.M.TotalFramesIndex, view.M.FramesCount });
        }

        [Fact]
        public void ShowsAGridAndAGrowingSequenceWithoutAnnotations() {
            string a = Frames("in/a.dcm", "1.9.1.2.1", 1, 100, 250, 500), b = Frames("in/b.dcm", "1.9.1.2.2", 2, 1500);
            Viewport view = new Viewport(16, 8);
            view.M.ShowTexts = true;
            view.M.Columns = 2;
            view.M.Rows = 1;
            view.Show(Images(b));
            // Built without annotations, the viewport shows plain pixels even with ShowTexts on:
            // b's one frame fills the left cell (255), and the right cell stays black.
            Assert.Equal(new[] { 16, 255, 0 }, new[] { view.Bmp.Width, view.Grey(4, 4), view.Grey(12, 4) });

            view.M.AddImageToSequenceCollection(Images(a, b));
            view.Previous();
            // After a is added, Previous reaches a, whose frames 0 and 1 fill the two cells.
            Assert.Equal(new[] { 0, 26, 64 }, new[] { view.M.CurrentFileIndex, view.Grey(4, 4), view.Grey(12, 4) });
        }

        [Fact]
        public void ScrollsAndKeepsCineParameters() {
            List<ImageFile> images = Images(Frames("in/a.dcm", "1.9.1.2.1", 1, 100, 250, 500));
            Viewport view = new Viewport(8, 8).Show(images);
            List<bool> scrolls = new List<bool>();

            // The scroll tool's callback is swapped for one that records each step and moves the
            // viewport.
            view.M.StartScroll();
            ((ScrollUserTool)view.M.CurrentUserTool).ScrollImage = next => { scrolls.Add(next); if (next) view.Next(); else view.Previous(); };
            view.M.CurrentUserTool.MouseDown(0, 50);
            view.M.MouseMoveHandler(0, 60, ref view.Bmp);
            view.M.MouseMoveHandler(0, 75, ref view.Bmp);
            view.M.MouseMoveHandler(0, 50, ref view.Bmp);
            // Dragging down from y 50 to 60 gives one forward step, going on to 75 gives none, and
            // coming back to 50 gives one backward step, which leaves frame 0.
            Assert.Equal(new[] { true, false }, scrolls);
            Assert.Equal(0, view.M.CurrentFrameIndex);

            view.M.StartCine();
            CineParameters cine = view.M.CurrentCineParameters;
            // A rate of 10 frames a second gives 1000 / 10 = 100 ms a frame and 3 x 100 = 300 ms
            // for a's three frames.
            Assert.Equal(new[] { 10.0, 100, 300 }, new[] { cine.CurrentFrameRate, cine.CurrentFrameTime, cine.CurrentLoopTime });
            view.M.CurrentCineParameters.CurrentFrameRate = 20;
            view.M.CurrentCineParameters.Playing = true;
            view.M.CurrentCineParameters.CurrentCineAction = CineAction.Backward;
            // At 20 frames a second this becomes 50 ms a frame and 150 ms a loop.
            Assert.Equal(new[] { 50.0, 150 }, new[] { view.M.CurrentCineParameters.CurrentFrameTime, view.M.CurrentCineParameters.CurrentLoopTime });
            Assert.True(view.M.CurrentCineParameters.Playing);
            // Reloading the file puts the cine action back to Forward.
            view.Load(true);
            Assert.Equal(CineAction.Forward, view.M.CurrentCineParameters.CurrentCineAction);
        }

        // J13
        [Fact]
        public void MouseToolsChangeWindowAndZoom() {
            Viewport view = new Viewport(128, 128).Show(Images(Quarters()));

            view.M.StartContrast();
            view.M.CurrentUserTool.MouseDown(10, 10);
            Assert.True(view.M.MouseMoveHandler(10, 50, ref view.Bmp));
            // A drag of 40 pixels down moves the centre by 40 x 1001 / 256, about 156.4, to about
            // 656.4, while the width stays 1001.
            Assert.Equal(new[] { 500 + 40 * 1001 / 256.0, 1001 }, new[] { view.M.CurrentDisplayParameters.WindowCenter, view.M.CurrentDisplayParameters.WindowWidth });
            // With the higher centre, the 250 quarter at (80,48) now reads 24 instead of 64.
            Assert.Equal(new[] { 0, 24, 255 }, new[] { view.Grey(10, 10), view.Grey(80, 48), view.Grey(80, 80) });
            view.M.CurrentUserTool.MouseUp(10, 50);
            // After MouseUp, further moves change nothing and return false.
            Assert.False(view.M.MouseMoveHandler(50, 90, ref view.Bmp));

            view.M.FitToScreen(ref view.Bmp);
            view.M.StartZoom();
            view.M.CurrentUserTool.MouseDown(10, 10);
            Assert.True(view.M.MouseMoveHandler(10, 20, ref view.Bmp));
            // From the fitted size, a 10 pixel drag down raises the zoom to 1.1. That makes 128 x
            // 1.1 = 140.8, and the scaled width is expected as 140.
            Assert.Equal(1.1f, view.M.CurrentDisplayParameters.Zoom, 3);
            Assert.Equal(140, view.M.CurrentScaledWidth);

            // Each tool must give a cursor from which a Windows Forms cursor with a handle can be
            // made.
            foreach (Action start in new Action[] { view.M.StartContrast, view.M.StartZoom, view.M.StartPan, view.M.StartScroll }) {
                start();
                using (System.Windows.Forms.Cursor cursor = new System.Windows.Forms.Cursor(view.M.CurrentUserTool.GetCursor()))
                    Assert.NotEqual(IntPtr.Zero, cursor.Handle);
            }
            // StartScroll was the last tool started, so resetting the scroll tool returns true and
            // leaves no current tool.
            Assert.True(view.M.ResetCurrentUserTool(UserTools.Scroll));
            Assert.Null(view.M.CurrentUserTool);
        }

        // J15
        [Fact]
        public void MakesThumbnailsSnapshotsAndImageFiles() {
            // (0028,6010) is the representative frame number, and 2 picks the second frame, 250,
            // so the thumbnail reads 64.
            ImageFile image = Images(files.Grey("in/m.dcm", 8, 8, new ushort[] { 100, 250, 500 }.SelectMany(v => Enumerable.Repeat(v, 64)).ToArray(),
                ViewerFiles.Ids("PA", "1.9.1", "1.9.1.2", "1.9.1.2.1").Concat(Window).Concat(new[] { "(0028,6010) US 2" }).ToArray()))[0];
            string quarters = Quarters("in/q.dcm", "(0010,0010) PN [Doe^Jane]");
            Viewport view = new Viewport(8, 8).Show(new List<ImageFile> { image });
            Assert.Equal(64, view.M.GetThumbnailFrame(4, 4).GetPixel(2, 2).G);

            Bitmap small = new Bitmap(32, 32);
            // A separate manipulator draws the quarters file into a 32 x 32 bitmap at half size,
            // so the quarter middles lie at 8 and 24.
            new ImageManipulator(false).LoadDICOMFile(Images(quarters)[0], 0, 32, 32, true, null, ref small);
            Assert.Equal(new byte[] { 26, 64, 128, 255 }, new[] { small.GetPixel(8, 8).G, small.GetPixel(24, 8).G, small.GetPixel(8, 24).G, small.GetPixel(24, 24).G });

            view = new Viewport(128, 128, true).Show(Images(quarters));
            view.M.SaveSnapShot(files.PathOf("snap.png"));
            view.M.SaveCurrentImageAsFile(files.PathOf("view.png"), "png");
            view.M.SaveCurrentImageAsFile(files.PathOf("view.jpg"), "jpg");
            view.M.SaveCurrentImageAsFile(files.PathOf("view.bmp"), "bmp");

            // The snapshot is the image at its own 64 x 64 size, while the saved view keeps the
            // 128 box with the image centred.
            using (Bitmap snap = new Bitmap(files.PathOf("snap.png")))
                Assert.Equal(new[] { 64, 64, 26, 255 }, new[] { snap.Width, snap.Height, snap.GetPixel(16, 16).G, snap.GetPixel(48, 48).G });
            // The shown bitmap has bright text in its top left corner, but the saved view has none
            // there, so the file gets the pixels without annotations.
            Assert.True(Bright(view.Bmp, 0, 0, 32, 32) > 0);
            using (Bitmap saved = new Bitmap(files.PathOf("view.png"))) {
                Assert.Equal(new[] { 128, 128, 26, 255 }, new[] { saved.Width, saved.Height, saved.GetPixel(48, 48).G, saved.GetPixel(80, 80).G });
                Assert.Equal(0, Bright(saved, 0, 0, 32, 32));
            }
            using (Image jpg = Image.FromFile(files.PathOf("view.jpg")))
                Assert.Equal(ImageFormat.Jpeg, jpg.RawFormat);
            using (Image bmp = Image.FromFile(files.PathOf("view.bmp")))
                Assert.Equal(ImageFormat.Bmp, bmp.RawFormat);
        }

        [Fact]
        public void DrawsTheThumbnailOfTheFileItShows() {
            Viewport view = new Viewport(32, 32).Show(Images(Quarters()));
            Bitmap thumbnail = new Bitmap(32, 32);

            // With the thumbnail flag set, ViewCurrentFile draws the current file shrunk into the
            // 32 x 32 bitmap, with quarter middles at 8 and 24.
            view.M.ViewCurrentFile(32, 32, false, true, null, ref thumbnail);

            Assert.Equal(new byte[] { 26, 64, 128, 255 }, new[] { thumbnail.GetPixel(8, 8).G, thumbnail.GetPixel(24, 8).G, thumbnail.GetPixel(8, 24).G, thumbnail.GetPixel(24, 24).G });
        }

        /// <summary>The number of near-white pixels in the rectangle.</summary>
        static int Bright(Bitmap b, int x, int y, int w, int h) {
            // Pixels with green above 200 are counted as bright; on the black surround these are
            // text or marks.
            int n = 0;
            for (int i = x; i < x + w; i++)
                for (int j = y; j < y + h; j++)
                    if (b.GetPixel(i, j).G > 200) n++;
            return n;
        }

        // J16
        [Fact]
        public void DrawsTheAnnotationsOfTheFile() {
            Viewport view = new Viewport(128, 128, true).Show(Images(Quarters("in/q.dcm", "(0008,0080) LO [General Hospital]")));

            // Annotations show as bright pixels in the top left, top right and bottom left
            // corners.
            Assert.True(Bright(view.Bmp, 0, 0, 32, 32) > 0);
            Assert.True(Bright(view.Bmp, 96, 0, 32, 32) > 0);
            Assert.True(Bright(view.Bmp, 0, 96, 32, 32) > 0);
            view.M.ShowTexts = false;
            // With texts off and the non-diagnostic warning on, the corners go dark and some pixel
            // on row 28 turns strongly red.
            view.M.ShowNonDiagWarning = true;
            view.Redraw();
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Bright(view.Bmp, 0, 0, 32, 32), Bright(view.Bmp, 96, 0, 32, 32), Bright(view.Bmp, 0, 96, 32, 32) });
            Assert.Contains(Enumerable.Range(0, 128).Select(x => view.Bmp.GetPixel(x, 28)), c => c.R > 100 && c.G < 20);
        }

        // J14
        [Fact]
        public void ShowsJpegImages() {
            string file = files.Jpeg("in/j.dcm", Color.Red, 32, 16, "PatientID=PA", "StudyInstanceUID=1.9.1", "SeriesInstanceUID=1.9.1.4", "SOPInstanceUID=1.9.1.4.1");
            ImageFile image = Images(file)[0];
            Assert.True(image.IsJPEG);

            Viewport view = new Viewport(32, 16).Show(new List<ImageFile> { image });
            Bitmap thumbnail = new Bitmap(32, 32);
            JPEGImage.DrawImageFromMemory(image, ref thumbnail);

            Assert.InRange(view.Bmp.GetPixel(16, 8).R, 200, 255);
            Assert.InRange(view.Bmp.GetPixel(16, 8).G, 0, 60);
            // The 32 x 16 picture drawn into the 32 x 32 thumbnail leaves row 2 black above it and
            // shows red in the middle.
            Assert.Equal(new byte[] { 0, 0, 0 }, new[] { thumbnail.GetPixel(16, 2).R, thumbnail.GetPixel(16, 2).G, thumbnail.GetPixel(16, 2).B });
            Assert.InRange(thumbnail.GetPixel(16, 16).R, 200, 255);
        }

        [Fact]
        public void SelectsNoPresentationStateFromAnEmptyList() {
            string jpeg = files.Jpeg("in/j.dcm", Color.Red, 32, 16, "PatientID=PA", "StudyInstanceUID=1.9.1", "SeriesInstanceUID=1.9.1.4", "SOPInstanceUID=1.9.1.4.1");
            foreach (KeyValuePair<IBaseImage, string> image in new Dictionary<IBaseImage, string> { { new JPEGImage(), jpeg }, { new DCXImage(), Quarters() } }) {
                // Both image kinds are loaded with an empty presentation list, so none can be
                // selected and the path is "".
                image.Key.LoadFile(image.Value, "1.9.1.4.1", new List<DICOMPresentationModule>());

                Assert.False(image.Key.IsGSPSSelected());
                Assert.Equal("", image.Key.GetGSPSFilePath());
            }
        }

        // J17
        [Fact]
        public void DrawsEcgWaveforms() {
            // Two leads of 500 samples each: the first is all zero and the second all 500.
            string file = files.Ecg("in/ecg.dcm", new short[500], Enumerable.Repeat((short)500, 500).ToArray(),
                ViewerFiles.Ids("PA", "1.9.1", "1.9.1.5", "1.9.1.5.1", "ECG", "1.2.840.10008.5.1.4.1.1.9.1.1"));
            ImageFile image = Images(file)[0];
            Assert.True(image.IsECG);

            Viewport view = new Viewport(200, 200).Show(new List<ImageFile> { image });
            // Taking the darkest of three pixels in a column counts a trace that lies one pixel
            // off y, and a value below 160 counts as a line.
            int Darkest(int x, int y) { return Math.Min(view.Grey(x, y - 1), Math.Min(view.Grey(x, y), view.Grey(x, y + 1))); }

            Assert.True(view.M.IsECG);
            // At the default gain, traces are found near y 50 and 110, and none at 150 or 70.
            Assert.Equal(new[] { true, true, false, false }, new[] { Darkest(100, 50) < 160, Darkest(100, 110) < 160, Darkest(100, 150) < 160, Darkest(100, 70) < 160 });
            Assert.Contains("Heart rate: 72 /min", view.M.GetPropertyInImage("ECGData"));
            Assert.Equal("Sinus rhythm", view.M.GetPropertyInImage("Diagnostics"));
            Assert.True(view.M.SetPropertyInImage("ECGGainType", "Gain20"));
            view.Redraw();
            // With Gain20 a trace shows at y 70, and none at 110.
            Assert.Equal(new[] { true, false }, new[] { Darkest(100, 70) < 160, Darkest(100, 110) < 160 });
        }

        [Fact]
        public void ShowsLogosForFilesWithoutPixels() {
            // Two files without pixel data, which the viewer is expected to class as SR and PDF.
            string sr = files.Dump2Dcm("in/sr.dcm", ViewerFiles.Ids("PA", "1.9.1", "1.9.1.6", "1.9.1.6.1", "SR", "1.2.840.10008.5.1.4.1.1.88.11"));
            string pdf = files.Dump2Dcm("in/pdf.dcm", ViewerFiles.Ids("PA", "1.9.1", "1.9.1.7", "1.9.1.7.1", "DOC", "1.2.840.10008.5.1.4.1.1.104.1")
                .Concat(new[] { "(0042,0012) LO [application/pdf]", "(0042,0011) OB 25\\50\\44\\46" }).ToArray());
            List<ImageFile> images = Images(sr, pdf);
            Assert.Equal(new[] { "SR", "PDF" }, images.Select(i => i.IsSR ? "SR" : i.IsPDF ? "PDF" : "?"));

            foreach (ImageFile image in images) {
                Viewport view = new Viewport(100, 100).Show(new List<ImageFile> { image });
                Bitmap thumbnail = new Bitmap(32, 32);
                new ImageManipulator(false).LoadDICOMFile(image, 0, 32, 32, true, null, ref thumbnail);
                Assert.False(view.M.HasImage);
                // Neither file has an image; the view bitmap is replaced by one 256 wide and the
                // thumbnail by one 64 wide.
                Assert.Equal(new[] { 256, 64 }, new[] { view.Bmp.Width, thumbnail.Width });
            }
        }

        [Fact]
        public void ShowsNoImageForAFileWithoutPixelsLoadedAlone() {
            ImageFile sr = Images(files.Dump2Dcm("in/sr.dcm", ViewerFiles.Ids("PA", "1.9.1", "1.9.1.6", "1.9.1.6.1", "SR", "1.2.840.10008.5.1.4.1.1.88.11")))[0];
            Bitmap shown = new Bitmap(100, 100);

            new ImageManipulator(false).LoadDICOMFile(sr, 0, 100, 100, false, null, ref shown);

            // Even a plain load, not as a thumbnail, replaces the 100 x 100 bitmap with one 256
            // wide.
            Assert.Equal(256, shown.Width);
        }
    }
}
