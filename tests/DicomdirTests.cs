/*
 * Tests DICOMDIRHandler and the CD checks in GlobalObjects on small generated files. Source images
 * are sorted into bins and rebuilt into a PTnnn/STnnn/SEnnn/IMGnnnnn tree. A DICOMDIR is then
 * written, the viewer files are copied, and the tests check whether a DICOMDIR belongs to this
 * viewer. The CD test calls BuildBins, RebuildFolder, CreateDICOMDIR and CopyViewerToDestination
 * in that order. The GlobalObjects flags are static, so Dispose clears them after each test.
 */
using DICOMCommon;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DICOMViewer.Tests {
    public class DicomdirTests : IDisposable {
        readonly TestFiles files = new TestFiles();

        public void Dispose() {
            // IsFromCD sets these static flags, so they are cleared here to keep them from
            // reaching other tests.
            GlobalObjects.ViewerOnly = GlobalObjects.FromCDViewer = false;
            files.Dispose();
        }

        /// <summary>
        /// Builds a minimal secondary capture image whose patient ID is patient and whose name is
        /// patient^Pat. Its SOP instance UID is the series UID, a dot and number, so each new
        /// number gives a new instance.
        /// </summary>
        string Image(string name, string patient, string study, string series, int number) {
            return files.Dump2Dcm(name, "(0008,0016) UI =SecondaryCaptureImageStorage", "(0008,0018) UI [" + series + "." + number + "]",
                "(0008,0060) CS [OT]", "(0010,0010) PN [" + patient + "^Pat]", "(0010,0020) LO [" + patient + "]",
                "(0020,000d) UI [" + study + "]", "(0020,000e) UI [" + series + "]", "(0028,0010) US 8", "(0028,0011) US 8",
                "(7fe0,0010) OW 0000");
        }

        [Fact]
        public void BuildsViewerCd() {
            string source = files.Folder("source"), cd = files.Folder("cd"), viewer = files.Folder("viewer");
            Image("source/1.dcm", "PA", "1.9.2", "1.9.2.1", 1);
            Image("source/2.dcm", "PA", "1.9.2", "1.9.2.1", 2);
            Image("source/sub/3.dcm", "PB", "1.9.3", "1.9.3.1", 3);
            // A non-DICOM file in the source, which the expected CD listing leaves out.
            files.Text("source/readme.txt", "not DICOM");
            // Only the executable and the interop library are expected on the CD; run.log is not.
            foreach (string name in new[] { "DICOMViewer.exe", "Interop.minoVel.dll", "run.log" })
                files.Text("viewer/" + name, name);
            DICOMDIRHandler handler = new DICOMDIRHandler();

            handler.BuildBins(source);
            handler.RebuildFolder(source, cd);
            DICOMDIRHandler.CreateDICOMDIR(cd);
            DICOMDIRHandler.CopyViewerToDestination(viewer, cd);
            GlobalObjects.IsFromCD(Path.Combine(cd, "DICOMDIR"));

            // Name, studies, series and images per patient: PA has two images in one series, and
            // PB has one image, taken from a subfolder.
            Assert.Equal(new[] { "PA^Pat 1 1 2", "PB^Pat 1 1 1" }, handler.PatientFolderInfoList.Select(p =>
                p.Patient_Name + " " + p.NumberOfStudies + " " + p.NumberOfSeries + " " + p.NumberOfImages).OrderBy(p => p));
            Assert.Equal(new[] { "DICOMDIR", "DICOMViewer.exe", "MODALIZERPLUS/Interop.minoVel.dll", "PT001/ST001/SE001/IMG00001",
                "PT001/ST001/SE001/IMG00002", "PT002/ST001/SE001/IMG00001" }, files.FilesUnder(cd));
            // The source still holds all four of its files afterwards, so the rebuild copies
            // rather than moves.
            Assert.Equal(4, files.FilesUnder(source).Length);
            Assert.Equal("PB", TestFiles.Value(Path.Combine(cd, "PT002", "ST001", "SE001", "IMG00001"), 0x00100020));
            string dump = TestFiles.Dump(Path.Combine(cd, "DICOMDIR"));
            Assert.Contains("(0004,1130) CS [RZ MODALIZERPLUS]", dump);
            Assert.Contains("(0004,1500) CS [PT002\\ST001\\SE001\\IMG00001]", dump);
            // One IMAGE directory record for each of the three images.
            Assert.Equal(3, dump.Split('\n').Count(l => l.Contains("(0004,1430) CS [IMAGE]")));
            Assert.True(GlobalObjects.ViewerOnly);
            Assert.True(GlobalObjects.FromCDViewer);
        }

        [Fact]
        public void SortsSlicesByPositionWhereCommaIsTheDecimalSeparator() {
            DICOMBin bin = new DICOMBin();
            foreach (string z in new[] { "10", "1.5", "-2.25" })
                bin.AddDICOMObject(TestFiles.Open(files.Dump2Dcm(z + ".dcm", "(0008,0016) UI =SecondaryCaptureImageStorage", "(0020,0032) DS [0\\0\\" + z + "]")));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the dot groups thousands, so a parse bound to the current culture would
            // read 1.5 as 15 and -2.25 as -225, and would sort 1.5 after 10. The expected order
            // -2.25, 1.5, 10 holds only if the positions are parsed independently of the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try {
                bin.SortDICOMObjects();
            } finally {
                // The earlier culture is put back even when sorting throws, so later tests on this
                // thread keep it.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "0\\0\\-2.25", "0\\0\\1.5", "0\\0\\10" }, Enumerable.Range(0, 3).Select(i => TestFiles.Value(bin.GetByIndex(i), 0x00200032)));
        }

        [Fact]
        public void RebuildsFolderInPlace() {
            string source = files.Folder("CD_DICOMDIR");
            Image("CD_DICOMDIR/a.dcm", "PA", "1.9.4", "1.9.4.1", 4);
            Image("CD_DICOMDIR/b.dcm", "PA", "1.9.4", "1.9.4.1", 5);
            Image("CD_DICOMDIR/old/c.dcm", "PA", "1.9.4", "1.9.4.2", 6);
            files.Text("CD_DICOMDIR/DICOMDIR", "kept");

            // Source and destination are the same folder here.
            new DICOMDIRHandler().RebuildFolder(source, source);

            // The image under old/ belongs to a second series, so it becomes SE002 and its old
            // folder is removed. The DICOMDIR already in the folder is left as it was.
            Assert.Equal(new[] { "DICOMDIR", "PT001/ST001/SE001/IMG00001", "PT001/ST001/SE001/IMG00002", "PT001/ST001/SE002/IMG00001" },
                files.FilesUnder(source));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(source, "DICOMDIR")));
            Assert.False(Directory.Exists(Path.Combine(source, "old")));
        }

        [Fact]
        public void RebuildStopsAtFileWithoutPatientId() {
            string source = files.Folder("source");
            // The file holds only a SOP class and an instance UID, with no patient ID, so the
            // rebuild has to stop with its message.
            files.Dump2Dcm("source/1.dcm", "(0008,0016) UI =SecondaryCaptureImageStorage", "(0008,0018) UI [1.9.5.1.1]");

            Exception error = Assert.ThrowsAny<Exception>(() => new DICOMDIRHandler().RebuildFolder(source, files.Folder("cd")));

            Assert.Equal("Patient ID doesn't exist in DICOM files!!!", error.Message);
        }

        [Fact]
        public void IsFromCdOnlyForOwnDicomdir() {
            // IsFromCD must clear ViewerOnly in three cases: a DICOMDIR with another file set ID,
            // a file with the right ID but another name, and a path that does not exist.
            string other = files.Dump2Dcm("other/DICOMDIR", "(0004,1130) CS [OTHER CD]");
            string renamed = files.Dump2Dcm("cd.dcm", "(0004,1130) CS [RZ MODALIZERPLUS]");

            foreach (string path in new[] { other, renamed, Path.Combine(files.Dir, "missing", "DICOMDIR") }) {
                GlobalObjects.ViewerOnly = true;
                GlobalObjects.IsFromCD(path);
                Assert.False(GlobalObjects.ViewerOnly, path);
            }
        }
    }
}
