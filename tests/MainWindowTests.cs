using DICOMViewControlLibrary;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>The main window as a user meets it: open a folder or a DICOMDIR, see the patient, the series and the first image, scroll.</summary>
    public class MainWindowTests : IDisposable {
        readonly TestFiles files = new TestFiles();
        readonly MainForm form = new MainForm(new string[0]);

        public MainWindowTests() { form.Show(); Application.DoEvents(); }

        public void Dispose() { form.Dispose(); files.Dispose(); }

        internal static T Field<T>(object o, string name) {
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Image n of series 1.9.1.1, 16 x 16, brighter to the right (n = 1) or to the left (n = 2).</summary>
        string Image(string folder, int n) {
            ushort[] px = Enumerable.Range(0, 256).Select(i => (ushort)(100 * (n == 1 ? i % 16 : 15 - i % 16))).ToArray();
            return files.Grey(folder + "/IM" + n, 16, 16, px, ViewerFiles.Ids("PA", "1.9.1", "1.9.1.1", "1.9.1.1." + n)
                .Concat(new[] { "(0020,0011) IS [1]", "(0020,0013) IS [" + n + "]" }).ToArray());
        }

        /// <summary>Brightness of the shown image right of its centre minus left of it.</summary>
        int Slope() {
            Bitmap shown = (Bitmap)Field<PictureBox>(form.ImageView, "pbDICOMImage").Image;
            Assert.NotNull(shown);
            int y = shown.Height / 2, d = Math.Min(shown.Width, shown.Height) / 4, x = shown.Width / 2;
            return shown.GetPixel(x + d, y).G - shown.GetPixel(x - d, y).G;
        }

        void OpensAndScrolls(string path) {
            form.Open(new[] { path });
            Application.DoEvents();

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

        [Fact]
        public void OpensAFolderShowsPatientSeriesAndFirstImageAndScrolls() {
            Image("in", 2);
            Image("in", 1);
            OpensAndScrolls(files.Folder("in"));
        }

        [Fact]
        public void OpensADicomdirTheSameWay() {
            Image("cd/IMG", 1);
            Image("cd/IMG", 2);
            string output = TestFiles.Run("dcmmkdir", "+r +I -Nxc +id \"" + files.Folder("cd") + "\" +D \"" + files.PathOf("cd", "DICOMDIR") + "\"", out int exit);
            Assert.True(exit == 0, output);
            OpensAndScrolls(files.PathOf("cd", "DICOMDIR"));
        }
    }
}
