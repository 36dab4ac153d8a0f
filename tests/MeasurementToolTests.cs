/*
 * Opens a calibrated 16 by 16 CT image in a shown main window and measures on it by raising mouse
 * events on the image view's private picture box. OpenCt loads the image and fetches that box by
 * reflection, so it must run before Draw, whose clicks go to it. Draw turns image pixel
 * coordinates into control coordinates through the manipulator's start point and zoom. It clicks
 * each point, ends the tool and refreshes the study, then returns the newest entry of
 * Study.Measurements.
 */
using DICOMViewerDAL;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>Measuring on the shown image with the mouse, as the image view hands its clicks to the measurement tools.</summary>
    public class MeasurementToolTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        /// <summary>
        /// The form gets no command-line arguments; the constructor shows it and pumps messages so
        /// its controls exist before any test opens a file.
        /// </summary>
        readonly MainForm form = new MainForm(new string[0]);
        PictureBox box;

        public MeasurementToolTests() { form.Show(); Application.DoEvents(); }

        public void Dispose() { form.Dispose(); files.Dispose(); }

        void Mouse(string what, double x, double y) {
            // Calls Control's protected OnMouseMove, OnMouseDown or OnMouseUp straight on the box,
            // so no window message is needed; coordinates are rounded to whole control pixels.
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(x), (int)Math.Round(y), 0) });
        }

        /// <summary>Clicks at the given image pixels and returns the measurement the tool made.</summary>
        Measurement Draw(Study study, int function, params double[][] points) {
            DICOMViewLibrary.ImageManipulator view = form.ImageView.ImageManipulator;
            // Control pixels per image pixel, the product of the image-to-control relation and the
            // display zoom.
            double zoom = view.CurrentRelation * view.CurrentDisplayParameters.Zoom;
            form.ImageView.StartDistance(function);
            foreach (double[] p in points) {
                // For example, image point (2, 3) at zoom 2 with the start point at (40, 20) is
                // clicked at (44, 26).
                double x = view.StartPoint.X + p[0] * zoom, y = view.StartPoint.Y + p[1] * zoom;
                Mouse("Move", x, y);
                Mouse("Down", x, y);
                Mouse("Up", x, y);
            }
            form.ImageView.StopCurrentTool(false);
            // Ending the tool and refreshing the study puts the drawn measurement into
            // study.Measurements, so Last returns the one just made.
            form.ImageView.CurrentToolsHandler.RefreshStudyMeasurements(study);
            return study.Measurements.Last();
        }

        /// <summary>Shows a calibrated CT image and returns its study.</summary>
        Study OpenCt(params string[] lines) {
            // Pixel values run 0, 10, ... 2550 in row order; the added spacing line gives 0.5 mm
            // per pixel on both axes.
            string ct = files.Grey("in/ct.dcm", 16, 16, Enumerable.Range(0, 256).Select(i => (ushort)(10 * i)).ToArray(),
                ViewerFiles.Ids("PC", "1.9.5", "1.9.5.1", "1.9.5.1.1", "CT", ViewerFiles.CT).Concat(new[] { "(0028,0030) DS [0.5\\0.5]" }).Concat(lines).ToArray());
            Study study = form.Open(new[] { ct })[0];
            Application.DoEvents();
            box = (PictureBox)typeof(DICOMViewControlLibrary.ScaledImage).GetField("pbDICOMImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form.ImageView);
            return study;
        }

        [Fact]
        public void MeasuresCalibratedDistanceAndRightAngle() {
            Study study = OpenCt();
            // Only the tool numbers for distance, density and angle are used; the other out values
            // are ignored.
            form.ImageView.ResetToolsByImageMode(out bool cine, out bool layout, out int distance, out int density, out int angle, out bool reset);

            // From (2, 3) to (10, 9) the offsets are 8 and 6 pixels, a length of 10 pixels, which
            // at 0.5 mm per pixel is 5 mm.
            Measurement line = Draw(study, distance, new[] { 2.0, 3.0 }, new[] { 10.0, 9.0 });
            Assert.Equal(5, line.Values[0].Value, 1);
            Assert.Equal("5 mm", line.DisplayString);
            Assert.Equal(new[] { "PC", "1.9.5", "1.9.5.1.1" }, new[] { line.PatientID, line.StudyUID, line.SOPInstanceUID });
            // The second point (4, 4) is the vertex; one arm runs along x to (12, 4), the other
            // along y to (4, 12), so the angle is 90 degrees.
            Measurement right = Draw(study, angle, new[] { 12.0, 4.0 }, new[] { 4.0, 4.0 }, new[] { 4.0, 12.0 });
            Assert.Equal(90, right.Values[0].Value, 0);
        }

        [Fact]
        public void StoredDensityMeasurementIsDrawnAgainAndFollowsZoomAndShift() {
            // Rescale intercept -1024 and slope 1 are added to the image.
            Study study = OpenCt("(0028,1052) DS [-1024]", "(0028,1053) DS [1]");
            form.ImageView.ResetToolsByImageMode(out bool cine, out bool layout, out int distance, out int density, out int angle, out bool reset);
            Measurement stored = Draw(study, density, new[] { 5.0, 6.0 });

            DrawingToolsLibrary.DensityTool tool = ((System.Collections.Generic.List<DrawingToolsLibrary.UIToolInterface>)typeof(DrawingToolsLibrary.ToolsHandler)
                .GetField("_AllMesTools", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form.ImageView.CurrentToolsHandler)).OfType<DrawingToolsLibrary.DensityTool>().First();
            object Field(string name) => typeof(DrawingToolsLibrary.UIToolBase).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tool);
            // Rebuilds a density measurement from the stored one, using the tool's private MCI and
            // myCurrentData fields read from UIToolBase.
            var loaded = new DrawingToolsLibrary.DensityMeasurement(stored, tool, (DrawingToolsLibrary.MeasurementCommonInfo)Field("MCI"), 2,
                (DrawingToolsLibrary.ToolCurrentData)Field("myCurrentData"));
            Assert.Equal(new System.Drawing.Point(10, 12), loaded.CrossPoint.AbsolutePoint);
            loaded.Zoom(1.5);
            loaded.Shift(3, 4);
            loaded.ResetScale(1);
            // The cross point (10, 12) zoomed by 1.5 gives (15, 18), and shifted by (3, 4) gives
            // (18, 22); ResetScale(1) leaves that position.
            Assert.Equal(new System.Drawing.Point(18, 22), loaded.CrossPoint.AbsolutePoint);
        }
    }
}
