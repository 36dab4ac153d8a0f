/*
 * Builds small DICOM files through the TestFiles and ViewerFiles helpers, feeds them to a MainForm
 * or to the library classes directly, and asserts on the results: the patient, study, series and
 * image catalogue, observer notifications, history entries, measurement values, drawn presentation
 * states, edited tag tables, edited copies and text dumps. xUnit makes a new instance for each
 * test, so every test starts with its own helper and form, and Dispose releases both afterwards.
 * The static Functions array is the one piece shared between tests, and every call to it sets an
 * image with SetFileInfo before calculating. Some tests run external DCMTK tools through
 * TestFiles.Run and treat a zero exit code as success.
 */
using DICOMViewerDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>The files the viewer reads and what it makes of them: the catalogue, the observers, history,
    /// measurements, presentation states, tag editing, edited copies and text dumps.</summary>
    public class ViewerTests : IDisposable {
        /// <summary>
        /// Writes every input file a test needs and hands back its path; Dir, Folder and PathOf
        /// resolve names beneath it.
        /// </summary>
        readonly TestFiles files = new TestFiles();
        /// <summary>
        /// Starts with an empty argument array, so files only reach this form through Open. The
        /// form built in OpensFilesFolderAndDicomdir passes start-up paths instead.
        /// </summary>
        readonly MainForm form = new MainForm(new string[0]);

        /// <summary>
        /// The form is released before the helper that holds the files it has read.
        /// </summary>
        public void Dispose() {
            form.Dispose();
            files.Dispose();
        }

        /// <summary>
        /// Returns a 2x2 greyscale file with pixel values 0, 100, 200 and 300 and the four
        /// identifying UIDs. Any further tags are given as dump lines such as "(0020,0011) IS [2]".
        /// </summary>
        string Image(string name, string patient, string study, string series, string sop, params string[] more) {
            return files.Grey(name, 2, 2, new ushort[] { 0, 100, 200, 300 }, ViewerFiles.Ids(patient, study, series, sop).Concat(more).ToArray());
        }

        /// <summary>
        /// Returns a 4x4 CT image of patient PC in study 1.9.5, with pixel i holding 1000 + 10 * i.
        /// Index 9 (column 1, row 2) therefore holds 1090, which is the value the density test
        /// reads.
        /// </summary>
        string Ct(string name, string series, string sop, params string[] more) {
            return files.Grey(name, 4, 4, Enumerable.Range(0, 16).Select(i => (ushort)(1000 + 10 * i)).ToArray(),
                ViewerFiles.Ids("PC", "1.9.5", series, sop, "CT", ViewerFiles.CT).Concat(more).ToArray());
        }

        /// <summary>
        /// Runs dcmmkdir on the folder and writes DICOMDIR inside it. A non-zero exit fails the
        /// test, and the tool's output becomes the message.
        /// </summary>
        void Dicomdir(string folder) {
            string output = TestFiles.Run("dcmmkdir", "+r +I -Nxc +id \"" + folder + "\" +D \"" + Path.Combine(folder, "DICOMDIR") + "\"", out int exit);
            Assert.True(exit == 0, output);
        }

        /// <summary>
        /// Sorting makes the assertion independent of the order in which studies are found. A null
        /// list stays null, so a test can tell "nothing found" apart from an empty result.
        /// </summary>
        static string[] Uids(List<Study> studies) {
            return studies == null ? null : studies.Select(s => s.StudyInstanceUID).OrderBy(s => s).ToArray();
        }

        // J1
        [Fact]
        public void OpensFilesFolderAndDicomdir() {
            string a1 = Image("in/a1.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1");
            string a2 = Image("in/sub/a2.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.2");
            string b1 = Image("in/b1.dcm", "PB", "1.9.2", "1.9.2.1", "1.9.2.1.1");
            // The test expects this text file among the images to be skipped: it never shows up in
            // the history.
            files.Text("in/notes.txt", "not DICOM");
            Image("cd/IMG/IM1", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.1");
            Image("cd/IMG/IM2", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.2");
            Dicomdir(files.Folder("cd"));
            // IM3 is written after the DICOMDIR was built, so the DICOMDIR does not list it.
            // Patient PD never enters the catalogue when cd is opened, which the patient count of
            // 3 confirms.
            Image("cd/IMG/IM3", "PD", "1.9.4", "1.9.4.1", "1.9.4.1.1");

            // Paths given to the constructor are opened once the form is shown, and DoEvents lets
            // that work run before History is read.
            using (MainForm started = new MainForm(new[] { a1, b1 })) {
                started.Show();
                System.Windows.Forms.Application.DoEvents();
                Assert.Equal(new[] { a1, b1 }, started.History.Select(h => h.Path));
            }
            Assert.Equal(new[] { "1.9.1" }, Uids(form.Open(new[] { a1 })));
            Assert.Equal(new[] { "1.9.1", "1.9.2" }, Uids(form.Open(new[] { a2, b1 })));
            // Opening the folder finds in/sub/a2.dcm too, so the search goes into subfolders.
            Assert.Equal(new[] { "1.9.1", "1.9.2" }, Uids(form.Open(new[] { files.Folder("in") })));
            Assert.Equal(new[] { "1.9.3" }, Uids(form.Open(new[] { Path.Combine(files.Dir, "cd", "DICOMDIR") })));
            // Opening the folder cd returns only 1.9.3 and not IM3's study 1.9.4, so a folder that
            // holds a DICOMDIR is read through it.
            Assert.Equal(new[] { "1.9.3" }, Uids(form.Open(new[] { files.Folder("cd") })));

            Assert.Equal(new[] { a1, a2, b1, a1, b1, a2 }, form.History.Take(6).Select(h => h.Path));
            // The two cd opens add IM1 and IM2 once each, so all four entries are sorted before
            // comparing.
            Assert.Equal(new[] { "IM1", "IM1", "IM2", "IM2" }, form.History.Skip(6).Select(h => Path.GetFileName(h.Path)).OrderBy(p => p));
            // The patients are PA, PB and PC; PD was never read.
            Assert.Equal(3, form.FilesCollection.GetPatients().Count);
        }

        [Fact]
        public void DicomdirFileIdsBecomePaths() {
            Image("cd/IMG/IM1DCM", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.1");
            Image("cd/IMG/IM2", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.2");
            Image("cd/IMG/IM3XDCM", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.3");
            // IM4DCM keeps its name: a file has it.
            Image("cd/IMG/IM4DCM", "PC", "1.9.3", "1.9.3.1", "1.9.3.1.4");
            string dicomdir = Path.Combine(files.Folder("cd"), "DICOMDIR");
            Dicomdir(files.Folder("cd"));
            // A file ID with a dot (as some media carry) stands in for IM3XDCM, at the same length.
            Encoding latin1 = Encoding.GetEncoding(28591);
            // Code page 28591 maps each byte to one char and back, so the rest of the binary
            // DICOMDIR is written out byte for byte.
            File.WriteAllText(dicomdir, File.ReadAllText(dicomdir, latin1).Replace("IMG\\IM3XDCM", "IMG\\IM3.DCM"), latin1);
            // On disk IM1DCM becomes IM1.DCM while the DICOMDIR still says IM1DCM. The loader must
            // find the dotted name for an undotted ID, and must also accept the dotted ID written
            // for IM3.
            File.Move(files.PathOf("cd", "IMG", "IM1DCM"), files.PathOf("cd", "IMG", "IM1.DCM"));
            File.Move(files.PathOf("cd", "IMG", "IM3XDCM"), files.PathOf("cd", "IMG", "IM3.DCM"));

            List<string> paths = form.FilesCollection.LoadDICOMDIR(dicomdir, files.Folder("cd"));

            // Each of the four records resolves to a real file under its name on disk.
            Assert.Equal(new[] { "IM1.DCM", "IM2", "IM3.DCM", "IM4DCM" }, paths.Select(Path.GetFileName).OrderBy(p => p));
            Assert.All(paths, p => Assert.True(File.Exists(p), p));
        }

        [Fact]
        public void SkipsWhatIsNotDicomAndEmptyFolders() {
            string text = files.Text("in/notes.txt", "not DICOM");

            // A single non-DICOM file gives an empty list, while folders with no DICOM in them
            // give null (next two lines).
            Assert.Empty(form.Open(new[] { text }));
            Assert.Null(form.Open(new[] { files.Folder("empty") }));
            Assert.Null(form.Open(new[] { files.Folder("in") }));
            // Files that fail to open leave no history entry.
            Assert.Empty(form.History);
        }

        // J2
        [Fact]
        public void BrowsesPatientsStudiesSeriesAndImages() {
            // The files are written out of order, with series numbers 10, 2 and 1, and both
            // instances of series 2 in reverse order.
            Image("in/s10.dcm", "PA", "1.9.1", "1.9.1.10", "1.9.1.10.1", "(0020,0011) IS [10]");
            Image("in/s2b.dcm", "PA", "1.9.1", "1.9.1.2", "1.9.1.2.2", "(0020,0011) IS [2]", "(0020,0013) IS [2]");
            Image("in/s2a.dcm", "PA", "1.9.1", "1.9.1.2", "1.9.1.2.1", "(0020,0011) IS [2]", "(0020,0013) IS [1]");
            Image("in/s1.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1", "(0020,0011) IS [1]");
            form.Open(new[] { files.Folder("in") });

            Patient patient = Assert.Single(form.FilesCollection.GetPatients());
            Study study = Assert.Single(patient.GetStudies());
            List<Series> series = form.FilesCollection.GetSeriesByStudy(study);
            // Series are ordered by number as integers, so "10" comes after "2".
            Assert.Equal(new[] { "1", "2", "10" }, series.Select(s => s.SeriesNumber));
            // SeriesCount is 10, the highest series number, not the three series present.
            Assert.Equal(10, study.SeriesCount);
            // series[1] is series 2. Its thumbnails are sorted by instance number, so s2a
            // (instance 1) comes before s2b, even though s2b was written first.
            List<IThumbnail> thumbnails = series[1].GetChildren();
            Assert.Equal(new[] { "1", "2" }, thumbnails.Select(t => t.GetDisplayText()));
            ImageFile image = Assert.Single(thumbnails[1].GetImages());
            Assert.Equal("1.9.1.2.2", image.SOPInstanceUID);
            Assert.Equal(new[] { "1.9.1.2.1", "1.9.1.2.2" }, series[1].GetImages().Select(i => i.SOPInstanceUID));
            Assert.Equal(4, study.GetImages().Count);
            // The test images carry no study time, so that field is empty between its separators.
            Assert.Contains(" | Study time:  | ", study.GetDisplayText());
        }

        [Fact]
        public void SplitsCtSeriesIntoSequencesAndSortsThem() {
            // c1 to c3 share an orientation, but c1 spells it "1.0\\0.0...". They still form one
            // sequence, and it is labelled with the short spelling.
            Ct("in/c1.dcm", "1.9.5.1", "1.9.5.1.1", "(0020,0011) IS [1]", "(0020,0032) DS [0\\0\\30]", "(0020,0037) DS [1.0\\0.0\\0.0\\0.0\\1.0\\0.0]", "(0020,1041) DS [1]");
            Ct("in/c2.dcm", "1.9.5.1", "1.9.5.1.2", "(0020,0011) IS [1]", "(0020,0032) DS [0\\0\\-10.5]", "(0020,0037) DS [1\\0\\0\\0\\1\\0]", "(0020,1041) DS [3]");
            Ct("in/c3.dcm", "1.9.5.1", "1.9.5.1.3", "(0020,0011) IS [1]", "(0020,0032) DS [0\\0\\20]", "(0020,0037) DS [1\\0\\0\\0\\1\\0]", "(0020,1041) DS [2]");
            Ct("in/c4.dcm", "1.9.5.1", "1.9.5.1.4", "(0020,0011) IS [1]", "(0020,1041) DS [9.5]");
            Ct("in/c5.dcm", "1.9.5.1", "1.9.5.1.5", "(0020,0011) IS [1]", "(0020,1041) DS [-2.5]");
            Ct("in/c6.dcm", "1.9.5.2", "1.9.5.2.2", "(0020,0011) IS [2]", "(0020,0013) IS [12]");
            Ct("in/c7.dcm", "1.9.5.2", "1.9.5.2.1", "(0020,0011) IS [2]", "(0020,0013) IS [3]");
            // All seven CT files belong to study 1.9.5, so a single study comes back.
            Study study = Assert.Single(form.Open(new[] { files.Folder("in") }));

            List<Series> series = form.FilesCollection.GetSeriesByStudy(study);
            List<Sequence> sequences = series[0].GetChildren().Cast<Sequence>().ToList();

            Assert.True(study.IsCTorMR);
            // The sequence without an orientation (c4, c5) comes first, with an empty label.
            Assert.Equal(new[] { "", "1\\0\\0\\0\\1\\0" }, sequences.Select(s => s.ImageOrientationPatient));
            // With no position present, slices are ordered by slice location: -2.5 (c5) before 9.5
            // (c4).
            Assert.Equal(new[] { "1.9.5.1.5", "1.9.5.1.4" }, sequences[0].GetImages().Select(i => i.SOPInstanceUID));
            // The z positions -10.5, 20 and 30 put c2, c3, c1 in that order. Their slice locations
            // 3, 2 and 1 would give the reverse, so position takes precedence over slice location.
            Assert.Equal(new[] { "1.9.5.1.2", "1.9.5.1.3", "1.9.5.1.1" }, sequences[1].GetImages().Select(i => i.SOPInstanceUID));
            // A series without CT geometry is ordered by instance number as integers, 3 before 12.
            Assert.Equal(new[] { "1.9.5.2.1", "1.9.5.2.2" }, series[1].GetImages().Select(i => i.SOPInstanceUID));
            ImageFile image = sequences[1].GetImages()[0];
            // For row cosines (1,0,0) and column cosines (0,1,0), the test expects R and L at the
            // horizontal edges and A and P at the vertical ones.
            Assert.Equal(new[] { "R", "L", "A", "P" }, new[] { image.ImgOrientXLeft, image.ImgOrientXRight, image.ImgOrientYUp, image.ImgOrientYDown });
        }

        [Fact]
        public void KeepsASmallOrientationComponent() {
            // The column direction (0, 0.05, -0.99875) is almost all z, with a small y part.
            string tilted = Ct("in/c1.dcm", "1.9.5.1", "1.9.5.1.1", "(0020,0037) DS [1\\0\\0\\0\\0.05\\-0.99875]");

            ImageFile image = Assert.Single(form.Open(new[] { tilted })[0].GetImages());

            // Both axes are kept, the larger one first: H/F from the z part, then A/P from the
            // 0.05 y part.
            Assert.Equal(new[] { "HA", "FP" }, new[] { image.ImgOrientYUp, image.ImgOrientYDown });
        }

        [Fact]
        public void ReadsNumbersTheSameInAnyCulture() {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the decimal separator is a comma, so culture-dependent parsing would
            // misread "0.5" and similar values.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try {
                string c1 = Ct("in/c1.dcm", "1.9.5.1", "1.9.5.1.1", "(0020,0032) DS [0\\0\\2]");
                string c2 = Ct("in/c2.dcm", "1.9.5.1", "1.9.5.1.2", "(0020,0032) DS [0\\0\\0.5]", "(0028,0030) DS [0.5\\0.25]",
                    "(0028,1052) DS [-1024.5]", "(0028,1053) DS [1.5]");

                List<ImageFile> images = form.Open(new[] { c1, c2 })[0].GetImages();

                // c2 (z 0.5) sorts before c1 (z 2) only if "0.5" is read as one half.
                Assert.Equal(new[] { "1.9.5.1.2", "1.9.5.1.1" }, images.Select(i => i.SOPInstanceUID));
                // The spacing "0.5\\0.25" gives X 0.25 and Y 0.5, so the second value is the
                // column spacing.
                Assert.Equal(new[] { 0.25, 0.5, -1024.5, 1.5 }, new[] { images[0].PixelSpacingX, images[0].PixelSpacingY, images[0].RescaleInterceptValue, images[0].RescaleSlopeValue });
            } finally {
                // The thread's culture is put back even on failure, so later tests run under the
                // culture they started with.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // J3
        [Fact]
        public void TellsTheViewsWhatWasRead() {
            List<string> said = new List<string>();
            string selected = null;
            // Each handler records its event and the SOP UID, so the assertion checks both which
            // handlers were called and in what order.
            ViewerInteractions view = new ViewerInteractions {
                AddFirstImageHandler = i => said.Add("first " + i.SOPInstanceUID), AddImageHandler = i => said.Add("image " + i.SOPInstanceUID),
                AddSeriesHandler = i => said.Add("series " + i.SOPInstanceUID), AddInactiveFileHandler = i => said.Add("inactive " + i.SOPInstanceUID),
                AddSequenceHandler = i => said.Add("sequence " + i.SOPInstanceUID), AddSequenceFrameHandler = i => said.Add("frame " + i.SOPInstanceUID),
                SelectStudyHandler = i => selected = i.StudyInstanceUID
            };
            form.FilesCollection.ViewerInteractionsHandler.RegisterObserver(view);
            // a1 and a2 share a series, a3 is a second series in the same study, and b1 belongs to
            // another patient's study.
            string[] plain = {
                Image("in/a1.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1"), Image("in/a2.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.2"),
                Image("in/a3.dcm", "PA", "1.9.1", "1.9.1.2", "1.9.1.2.1"), Image("in/b1.dcm", "PB", "1.9.2", "1.9.2.1", "1.9.2.1.1") };
            // c1 and c2 share an orientation and c3 has a different one, all within one CT series.
            string[] ct = {
                Ct("ct/c1.dcm", "1.9.5.1", "1.9.5.1.1", "(0020,0037) DS [1\\0\\0\\0\\1\\0]"), Ct("ct/c2.dcm", "1.9.5.1", "1.9.5.1.2", "(0020,0037) DS [1\\0\\0\\0\\1\\0]"),
                Ct("ct/c3.dcm", "1.9.5.1", "1.9.5.1.3", "(0020,0037) DS [0\\1\\0\\0\\0\\-1]") };

            Study b = form.Open(plain).Single(s => s.StudyInstanceUID == "1.9.2");
            // Wraps study 1.9.2 in a ViewerInfo with the study as AdditionalInfo and sends
            // SelectStudyInTreeView through the same handler the observer is registered with.
            ViewerInfo info = new ViewerInfo(b.PatientInfo.PatientID, b.PatientInfo.GetDisplayText(), b.StudyInstanceUID, b.GetDisplayText(), "", "", false, "", "", "");
            info.AdditionalInfo = b;
            form.FilesCollection.ViewerInteractionsHandler.NotifyObservers(info, ViewerAction.SelectStudyInTreeView);
            // This notification reaches only SelectStudyHandler and adds nothing to the list.
            Assert.Equal("1.9.2", selected);
            form.Open(ct);

            // The first file read raises "first", and later files in the same series raise
            // "image". A new series in the same study raises "series", and a file of another study
            // raises "inactive". In the CT series, a same-orientation slice raises "frame" and a
            // new orientation raises "sequence".
            Assert.Equal(new[] { "first 1.9.1.1.1", "image 1.9.1.1.2", "series 1.9.1.2.1", "inactive 1.9.2.1.1",
                "first 1.9.5.1.1", "frame 1.9.5.1.2", "sequence 1.9.5.1.3" }, said);
        }

        // J4
        [Fact]
        public void KeepsHistoryOfFilesOpened() {
            string a1 = Image("in/a1.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1", "(0008,0020) DA [20240131]", "(0020,0013) IS [7]");

            form.Open(new[] { a1 });

            HistoryItem item = Assert.Single(form.History);
            // The helper names patient PA "PA^Test". The entry copies its fields from the file's
            // tags.
            Assert.Equal(new[] { a1, "PA^Test", "PA", "1.9.1", "20240131", "1.9.1.1.1", "7" },
                new[] { item.Path, item.Patient_Name, item.Patient_ID, item.Study_Instance_UID, item.Study_Date, item.SOPInstanceUID, item.InstanceNumber });
            Assert.Equal(HistoryActionType.File, item.ActionType);
            // The opening time follows "Opened: ", so only the fixed prefix is compared.
            Assert.StartsWith("File: " + a1 + "\r\nName - PA^Test   Id - PA   Study date: 20240131   Instance number: 7\r\nOpened: ", item.GetInfoString());
            // Today ignores the two dates passed in.
            Assert.True(item.SuitForPeriod(HistoryPeriod.Today, DateTime.MinValue, DateTime.MinValue));
            // A range from yesterday to today includes an entry opened during the test. The range
            // on the next line ends yesterday, so it leaves the entry out.
            Assert.True(item.SuitForPeriod(HistoryPeriod.LastWeek, DateTime.Today.AddDays(-1), DateTime.Today));
            Assert.False(item.SuitForPeriod(HistoryPeriod.LastWeek, DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1)));
        }

        string Us(string name, string sop) {
            // A single ultrasound region covering pixels 0 to 3 on both axes, with units code 3 on
            // both and 0.1 and 0.2 as the x and y size of a pixel.
            string[] region = { "(0018,6012) US 1", "(0018,6014) US 1", "(0018,6018) UL 0", "(0018,601a) UL 0", "(0018,601c) UL 3",
                "(0018,601e) UL 3", "(0018,6024) US 3", "(0018,6026) US 3", "(0018,602c) FD 0.1", "(0018,602e) FD 0.2" };
            // The pixels are all zero, and the region sequence (0018,6011) is attached to an
            // ultrasound file of study 1.9.5.
            return files.Grey(name, 4, 4, new ushort[16], ViewerFiles.Ids("PC", "1.9.5", "1.9.5.3", sop, "US", "1.2.840.10008.5.1.4.1.1.6.1")
                .Concat(ViewerFiles.Seq("0018,6011", region)).ToArray());
        }

        /// <summary>An analysis function as the drawing tools make each of theirs.</summary>
        static AnalysisFunction Function(CalculationType type, MeasurementSpecs spec, MeasurementTools tool, string units) {
            DBMeasurementSpec dbSpec = new DBMeasurementSpec(spec, tool, units);
            // Each function gets a calculator made by CalculatorFactory for its type, plus a tool
            // record carrying the unit label.
            return new AnalysisFunction((int)type, new DBMeasurementTool(tool, dbSpec), tool.ToString(), "", CalculatorFactory.CreateCalculator(type));
        }

        /// <summary>
        /// These instances are shared and keep the last image given to SetFileInfo. Tests index
        /// them as 0 distance, 1 region distance, 2 uncalibrated distance, 3 density in HU and 4
        /// angle.
        /// </summary>
        static readonly AnalysisFunction[] Functions = {
            Function(CalculationType.Distance, MeasurementSpecs.Distance, MeasurementTools.Lines, "mm"),
            Function(CalculationType.Distance_USRegion, MeasurementSpecs.Distance, MeasurementTools.Lines, "mm"),
            Function(CalculationType.Distance_NotCalibrated, MeasurementSpecs.Distance_NotCalibrated, MeasurementTools.Lines, "px"),
            Function(CalculationType.OpticalDensity_HU, MeasurementSpecs.OpticalDensity_HU, MeasurementTools.ROIs, "HU"),
            Function(CalculationType.Angle, MeasurementSpecs.Angle, MeasurementTools.Angles, "deg") };

        Dictionary<string, ImageFile> OpenImages(params string[] paths) {
            // Keyed by SOP UID; ToDictionary throws if two opened images share one.
            return form.Open(paths).SelectMany(s => s.GetImages()).ToDictionary(i => i.SOPInstanceUID);
        }

        // J5
        [Fact]
        public void MeasuresDistancesAnglesAndDensity() {
            Dictionary<string, ImageFile> images = OpenImages(
                Ct("in/ct.dcm", "1.9.5.1", "1.9.5.1.1", "(0028,0030) DS [0.5\\0.25]", "(0028,1052) DS [-1024]", "(0028,1053) DS [2]"),
                Us("in/us.dcm", "1.9.5.3.1"), Image("in/ot.dcm", "PC", "1.9.5", "1.9.5.4", "1.9.5.4.1"));
            // Picks the Calculate overload from the point count (1, 2 or 3) after pointing the
            // function at the image.
            double Measure(int function, string sop, params PointF[] p) {
                Functions[function].SetFileInfo(images[sop]);
                return p.Length == 1 ? Functions[function].Calculate(p[0]).Value : p.Length == 2 ? Functions[function].Calculate(p[0], p[1]).Value
                    : Functions[function].Calculate(p[0], p[1], p[2]).Value;
            }

            // With spacing "0.5\\0.25", (0,0) to (4,3) is 4 * 0.25 = 1 across and 3 * 0.5 = 1.5
            // down, so the distance is sqrt(1 + 2.25), about 1.803.
            Assert.Equal(Math.Sqrt(1 + 1.5 * 1.5), Measure(0, "1.9.5.1.1", new PointF(0, 0), new PointF(4, 3)), 6);
            // In region units, 3 * 0.1 = 0.3 and 2 * 0.2 = 0.4, a length of 0.5. It is reported as
            // 5 in mm, so the units code 3 is taken as centimetres.
            Assert.Equal(5, Measure(1, "1.9.5.3.1", new PointF(0, 0), new PointF(3, 2)), 5);
            // In pixels, (0,1) to (3,5) is 3 across and 4 down, so the distance is 5.
            Assert.Equal(5, Measure(2, "1.9.5.4.1", new PointF(0, 1), new PointF(3, 5)), 6);
            // (1.7, 2.2) falls in column 1, row 2, where the stored value is 1090; slope 2 and
            // intercept -1024 give 1156.
            Assert.Equal(1090 * 2 - 1024, Measure(3, "1.9.5.1.1", new PointF(1.7f, 2.2f)));
            // Arms to (10,0) and (0,10) from the origin meet at a right angle.
            Assert.Equal(90, Measure(4, "1.9.5.4.1", new PointF(10, 0), new PointF(0, 0), new PointF(0, 10)));
            Measurement m = new Measurement(Functions[0], images["1.9.5.1.1"].FilePath, "PC", "1.9.5", "1.9.5.1", "1.9.5.1.1", ViewerFiles.CT, 0);
            m.AddValue(0, Measure(0, "1.9.5.1.1", new PointF(0, 0), new PointF(4, 3)));
            // The value 1.803 is shown with one decimal and the unit label.
            Assert.Equal("1.8 mm", m.DisplayString);
        }

        [Fact]
        public void OffersTheMeasurementsEachImageAllows() {
            Dictionary<string, ImageFile> images = OpenImages(
                Ct("in/ct.dcm", "1.9.5.1", "1.9.5.1.1", "(0028,0030) DS [0.5\\0.25]", "(0028,1052) DS [-1024]", "(0028,1053) DS [2]"),
                Ct("in/od.dcm", "1.9.5.1", "1.9.5.1.2", "(0028,1052) DS [0]", "(0028,1053) DS [1]", "(0028,1054) LO [OD]"),
                Us("in/us.dcm", "1.9.5.3.1"), Image("in/ot.dcm", "PC", "1.9.5", "1.9.5.4", "1.9.5.4.1", "(0028,0030) DS [0.5]"));
            string Offered(string sop) {
                // Points every function at the image and keeps those whose IsAvailable is true,
                // joining their IDs with spaces.
                return string.Join(" ", Functions.Where(f => { f.SetFileInfo(images[sop]); return f.IsAvailable; }).Select(f => f.ID));
            }

            // The calibrated CT offers one set of IDs, the ultrasound image, the OD-rescaled CT
            // and the file with a single spacing value each offer another, as asserted.
            Assert.Equal("0 3 6", Offered("1.9.5.1.1"));
            Assert.Equal("2 6", Offered("1.9.5.3.1"));
            Assert.Equal("1 6", Offered("1.9.5.1.2"));
            Assert.Equal("1 6", Offered("1.9.5.4.1"));
            // The last Offered call left every function on the non-ultrasound image 1.9.5.4.1.
            // There, a region distance comes back as -1.
            Assert.Equal(-1, Functions[1].Calculate(new PointF(0, 0), new PointF(4, 0)).Value);
        }

        [Fact]
        public void DensityFollowsThePixelLayout() {
            string[] ids = ViewerFiles.Ids("PC", "1.9.5", "1.9.5.1", "1.9.5.1.1", "CT", ViewerFiles.CT);
            // One row of two signed 12-bit pixels stored in 16 bits, with identity rescale.
            string signed = files.Dump2Dcm("in/signed.dcm", ids.Concat(new[] { "(0028,0002) US 1", "(0028,0004) CS [MONOCHROME2]",
                "(0028,0010) US 1", "(0028,0011) US 2", "(0028,0100) US 16", "(0028,0101) US 12", "(0028,0102) US 11", "(0028,0103) US 1",
                "(0028,1052) DS [0]", "(0028,1053) DS [1]", "(7fe0,0010) OW 0ffe\\f7ff" }).ToArray());
            Functions[3].SetFileInfo(OpenImages(signed)["1.9.5.1.1"]);

            // 0x0ffe keeps 12 bits, 0xffe, and read as signed that is -2.
            Assert.Equal(-2, Functions[3].Calculate(new PointF(0, 0)).Value);
            // 0xf7ff masked to 12 bits is 0x7ff, which is 2047; the upper bits are ignored.
            Assert.Equal(2047, Functions[3].Calculate(new PointF(1, 0)).Value);
            // Column 2 lies outside the two-column image, so the result is NaN.
            Assert.True(double.IsNaN(Functions[3].Calculate(new PointF(2, 0)).Value));
        }

        [Fact]
        public void MeasuresAnglesUpTo180Degrees() {
            // The arms point to (10,0) and (-10,-10), 135 degrees apart; swapping the end points
            // gives the same angle.
            Assert.Equal(135, Functions[4].Calculate(new PointF(10, 0), new PointF(0, 0), new PointF(-10, -10)).Value);
            Assert.Equal(135, Functions[4].Calculate(new PointF(-10, -10), new PointF(0, 0), new PointF(10, 0)).Value);
            // The second arm is about 5.71 degrees short of straight, so the exact value is about
            // 174.29. The exact match with 174 shows the result is rounded to whole degrees.
            Assert.Equal(174, Functions[4].Calculate(new PointF(10, 0), new PointF(0, 0), new PointF(-10, -1)).Value);
        }

        static string[] Refs(params string[] sops) {
            // One item per SOP UID, each with the SC class UID and the instance UID.
            return ViewerFiles.Seq("0008,1140", sops.Select(sop => new[] { "(0008,1150) UI [" + ViewerFiles.SC + "]", "(0008,1155) UI [" + sop + "]" }).ToArray()).ToArray();
        }

        /// <summary>A presentation state on the first image of series 1.9.1.1: a line along row 12 from column 2 to 13.</summary>
        string PresentationState(string name) {
            // A graphic in PIXEL units with two points, (2,12) and (13,12), drawn as an unfilled
            // POLYLINE.
            string[] line = { "(0070,0005) CS [PIXEL]", "(0070,0020) US 2", "(0070,0021) US 2", "(0070,0022) FL 2\\12\\13\\12",
                "(0070,0023) CS [POLYLINE]", "(0070,0024) CS [N]" };
            return files.Dump2Dcm(name, ViewerFiles.Ids("PA", "1.9.1", "1.9.1.9", "1.9.1.9.1", "PR", "1.2.840.10008.5.1.4.1.1.11.1")
                .Concat(ViewerFiles.Seq("0008,1115", new[] { "(0020,000e) UI [1.9.1.1]" }.Concat(Refs("1.9.1.1.1")).ToArray()))
                .Concat(ViewerFiles.Seq("0070,005a", Refs("1.9.1.1.1").Concat(new[] { "(0070,0052) SL 1\\1", "(0070,0053) SL 16\\16",
                    "(0070,0100) CS [SCALE TO FIT]", "(0070,0102) IS [1\\1]" }).ToArray()))
                .Concat(ViewerFiles.Seq("0070,0001", Refs("1.9.1.1.1").Concat(new[] { "(0070,0002) CS [L1]" }).Concat(ViewerFiles.Seq("0070,0009", line)).ToArray()))
                .Concat(ViewerFiles.Seq("0070,0060", new[] { "(0070,0002) CS [L1]", "(0070,0062) IS [1]" })).ToArray());
        }

        string Black(string name, string sop) {
            // A 16x16 all-zero image in series 1; the instance number is the last character of the
            // SOP UID, so "1.9.1.1.2" becomes 2.
            return files.Grey(name, 16, 16, new ushort[256], ViewerFiles.Ids("PA", "1.9.1", "1.9.1.1", sop).Concat(new[] { "(0020,0011) IS [1]",
                "(0020,0013) IS [" + sop.Last() + "]" }).ToArray());
        }

        /// <summary>The image as the viewer shows it in a box of its size, with the presentation state given.</summary>
        static Bitmap View(ImageFile image, DICOMPresentationModule dpm) {
            DICOMViewLibrary.ImageManipulator view = new DICOMViewLibrary.ImageManipulator(false);
            view.SetImagesCollection(new List<ImageFile> { image });
            view.SetCurrentImage();
            // The bitmap is the image's own size, so each image pixel is one bitmap pixel and
            // graphic coordinates can be read off directly.
            Bitmap bmp = new Bitmap(image.Columns, image.Rows);
            view.ViewCurrentFile(image.Columns, image.Rows, false, false, dpm, ref bmp);
            return bmp;
        }

        /// <summary>
        /// Reads the green channel as the grey level of the rendered pixel.
        /// </summary>
        static int Grey(Bitmap b, int x, int y) { return b.GetPixel(x, y).G; }

        // J6
        [Fact]
        public void ReadsLinksDrawsAndSavesPresentationStates() {
            Black("in/1.dcm", "1.9.1.1.1");
            Black("in/2.dcm", "1.9.1.1.2");
            string pr = PresentationState("in/pr.dcm");
            Study study = Assert.Single(form.Open(new[] { files.Folder("in") }));
            DICOMPresentationModule dpm = Assert.Single(study.DICOMPresentationModules);
            List<ImageFile> images = form.FilesCollection.GetSeriesByStudy(study)[0].GetChildren().SelectMany(t => t.GetImages()).ToList();

            Assert.Equal(pr, dpm.FilePath);
            // Only the image the state references gets the module.
            Assert.Equal(new[] { 1, 0 }, images.Select(i => i.MyDICOMPresentationModules.Count));
            Assert.Equal("1.9.1.1.1", Assert.Single(form.FilesCollection.GetImagesByGSPS(dpm)).SOPInstanceUID);
            Bitmap shown = View(images[0], dpm);
            // Both end points of the line, (2,12) and (13,12), are drawn at 255; the row above and
            // the column past the end stay black.
            Assert.Equal(new[] { 255, 255, 0, 0 }, new[] { Grey(shown, 2, 12), Grey(shown, 13, 12), Grey(shown, 7, 11), Grey(shown, 14, 12) });
            // The second image is not referenced, so the same state draws nothing on it.
            Assert.Equal(0, Grey(View(images[1], dpm), 7, 12));

            // A vertical uncalibrated line from (3,4) to (3,14) on the second image, stored with
            // the study before saving.
            Measurement line = new Measurement(Functions[2], images[1].FilePath, "PA", "1.9.1", "1.9.1.1", "1.9.1.1.2", ViewerFiles.SC, 0);
            line.AddPoint(3, 4);
            line.AddPoint(3, 14);
            line.AddValue(0, 10);
            study.Measurements.Add(line);
            string saved = study.SaveMeasurementsAsPresentationModule(files.Folder("out"), true, false);

            // dcmp2pgm must be able to render the saved state over the second image.
            string output = TestFiles.Run("dcmp2pgm", "-p \"" + saved + "\" \"" + images[1].FilePath + "\" \"" + files.PathOf("out.pgm") + "\"", out int exit);
            Assert.True(exit == 0, output);
            // The saved polyline carries the measurement's two points.
            Assert.Contains("(0070,0022) FL 3\\4\\3\\14", TestFiles.Dump(saved));
            Assert.Contains("(0070,0011) FL 53\\14", TestFiles.Dump(saved));
            // Reopening the saved file gives back a module that draws the line on the second image
            // only: (3,9) lies halfway along it.
            DICOMPresentationModule read = form.Open(new[] { saved })[0].DICOMPresentationModules.Single(m => m.FilePath == saved);
            Assert.Equal(new[] { 255, 0 }, new[] { Grey(View(images[1], read), 3, 9), Grey(View(images[0], read), 3, 9) });
        }

        static DataRow Row(TagsListHandler tags, string tag) {
            // Deleted rows are skipped, because reading a field of a deleted DataRow throws.
            // Single fails if the tag is missing or appears twice.
            return tags.TagsTable.Rows.Cast<DataRow>().Single(r => r.RowState != DataRowState.Deleted && (string)r["Tag enum"] == tag);
        }

        // J7
        [Fact]
        public void EditsAndSavesTags() {
            string file = Image("in/a.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1", "(0008,0080) LO [Old Hospital]");
            TagsListHandler tags = new TagsListHandler();

            // Loads every tag of the file as a row of TagsTable; Row then finds tags by their "Tag
            // enum" text.
            tags.LoadTemplate(file, false, false, false, false);
            Assert.Equal(new[] { "PA^Test", "PN" }, new[] { "Value", "VR" }.Select(c => Row(tags, "(0010,0010)")[c].ToString()));
            Row(tags, "(0010,0010)")["Value"] = "New^Name";
            // A parent of -1 adds the tag at the top level, and the return value is the new row's
            // RowIndex, used on the next line to set its value.
            int added = tags.AddTag(0x00100030, -1);
            tags.TagsTable.Rows.Cast<DataRow>().Single(r => (int)r["RowIndex"] == added)["Value"] = "19700101";
            tags.DeleteTag((int)Row(tags, "(0008,0080)")["RowIndex"], true);
            tags.DICOMObjectSaveTags(files.PathOf("out.dcm"), false);

            string dump = TestFiles.Dump(files.PathOf("out.dcm"));
            Assert.Contains("(0010,0010) PN [New^Name]", dump);
            Assert.Contains("(0010,0030) DA [19700101]", dump);
            Assert.DoesNotContain("(0008,0080)", dump);
            // The pixel data survives the save: 0, 100, 200 and 300 written as 16-bit hex words.
            Assert.Contains("(7fe0,0010) OW 0000\\0064\\00c8\\012c", dump);
        }

        [Fact]
        public void EditsTagsInsideSequences() {
            // A one-item sequence, nested below as the first element of the second item of
            // (0008,1140).
            string[] nested = ViewerFiles.Seq("0008,0082", new[] { "(0008,0100) SH [X]" }).ToArray();
            string file = files.Dump2Dcm("in/a.dcm", new[] { "(0008,0018) UI [1.9.1.1.1]" }
                .Concat(ViewerFiles.Seq("0008,1140", new[] { "(0008,1155) UI [1.2]" }, nested.Concat(new[] { "(0008,1155) UI [1.3]" }).ToArray()))
                .Concat(ViewerFiles.Seq("0008,1115", new[] { "(0020,000e) UI [1.4]" })).ToArray());
            TagsListHandler tags = new TagsListHandler();
            tags.LoadTemplate(file, false, false, false, false);
            // Rows are listed in tag order, so (0008,1115) precedes (0008,1140). Each nesting
            // level is a prefix of the item number and ">", and hex digits appear in upper case.
            Assert.Equal(new[] { "(0008,0018)", "(0008,1115)", "1> (0020,000E)", "(0008,1140)", "1> (0008,1155)", "2> (0008,0082)",
                "2>1> (0008,0100)", "2> (0008,1155)" }, tags.TagsTable.Rows.Cast<DataRow>().Select(r => (string)r["Tag enum"]));

            // The new tag goes into the last item (2), which lacks it, and its row is appended
            // after that item's rows.
            tags.AddTag(0x00081150, (int)Row(tags, "(0008,1140)")["RowIndex"]);
            tags.AddTag(0x00081150, (int)Row(tags, "(0008,1115)")["RowIndex"]);
            // Deleting the sequence also removes its child rows, including the one just added.
            tags.DeleteTag((int)Row(tags, "(0008,1115)")["RowIndex"], true);
            Assert.Equal(new[] { "(0008,0018)", "(0008,1140)", "1> (0008,1155)", "2> (0008,0082)", "2>1> (0008,0100)", "2> (0008,1155)", "2> (0008,1150)" },
                tags.TagsTable.Rows.Cast<DataRow>().Select(r => (string)r["Tag enum"]));
            tags.DICOMObjectSaveTags(files.PathOf("out.dcm"), false);

            // Keeps the nested lines and the (0008,1xxx) lines, then strips the "# length, count,
            // name" trailer so only tag, VR and value are compared.
            string[] dump = TestFiles.Dump(files.PathOf("out.dcm")).Split('\n').Where(l => l.StartsWith(" ") || l.StartsWith("(0008,1")).Select(l => Regex.Replace(l, @"\s+#\s*(u/l|\d+),.*$", "").Trim()).ToArray();
            // In the file the added empty (0008,1150) sits before (0008,1155) in item 2, because
            // elements are written in tag order although the table lists it last.
            Assert.Equal(new[] { "(0008,1140) SQ (Sequence with undefined length #=2)", "(fffe,e000) na (Item with undefined length #=1)",
                "(0008,1155) UI [1.2]", "(fffe,e00d) na (ItemDelimitationItem)",
                "(fffe,e000) na (Item with undefined length #=3)", "(0008,0082) SQ (Sequence with undefined length #=1)",
                "(fffe,e000) na (Item with undefined length #=1)", "(0008,0100) SH [X]", "(fffe,e00d) na (ItemDelimitationItem)",
                "(fffe,e0dd) na (SequenceDelimitationItem)", "(0008,1150) UI (no value available)", "(0008,1155) UI [1.3]", "(fffe,e00d) na (ItemDelimitationItem)" }, dump);
        }

        [Fact]
        public void SavesWithADeletionNotYetAccepted() {
            string file = files.Dump2Dcm("in/a.dcm", new[] { "(0008,0018) UI [1.9.1.1.1]" }
                .Concat(ViewerFiles.Seq("0008,1140", new[] { "(0008,1150) UI [1.1]", "(0008,1155) UI [1.2]" })).ToArray());
            TagsListHandler tags = new TagsListHandler();
            tags.LoadTemplate(file, false, false, false, false);

            // Passing false still drops the element from the saved file, while its sibling in the
            // same item stays.
            tags.DeleteTag((int)Row(tags, "1> (0008,1155)")["RowIndex"], false);
            tags.DICOMObjectSaveTags(files.PathOf("out.dcm"), false);

            string dump = TestFiles.Dump(files.PathOf("out.dcm"));
            Assert.Contains("(0008,1150) UI [1.1]", dump);
            Assert.DoesNotContain("(0008,1155)", dump);
        }

        [Fact]
        public void AddsATagToACopiedSequence() {
            string file = files.Dump2Dcm("in/a.dcm", new[] { "(0008,0018) UI [1.9.1.1.1]" }
                .Concat(ViewerFiles.Seq("0008,1115", new[] { "(0020,000e) UI [1.4]" })).Concat(new[] { "(0010,0010) PN [PA^Test]" }).ToArray());
            TagsListHandler tags = new TagsListHandler();
            tags.LoadTemplate(file, false, false, false, false);

            // The copy, with its child, is placed right after the original sequence.
            tags.DuplicateSequence((int)Row(tags, "(0008,1115)")["RowIndex"]);
            DataRow copy = tags.TagsTable.Rows.Cast<DataRow>().Last(r => (string)r["Tag enum"] == "(0008,1115)");
            // The tag goes only into the copy; the original keeps its single child, and
            // (0010,0010) stays last.
            tags.AddTag(0x00081150, (int)copy["RowIndex"]);

            Assert.Equal(new[] { "(0008,0018)", "(0008,1115)", "1> (0020,000E)", "(0008,1115)", "1> (0020,000E)", "1> (0008,1150)", "(0010,0010)" },
                tags.TagsTable.Rows.Cast<DataRow>().Select(r => (string)r["Tag enum"]));
        }

        [Fact]
        public void AddsAnItemAfterTheTenth() {
            string file = files.Dump2Dcm("in/a.dcm", new[] { "(0008,0018) UI [1.9.1.1.1]" }
                .Concat(ViewerFiles.Seq("0008,1140", Enumerable.Range(1, 10).Select(i => new[] { "(0008,1155) UI [1.2." + i + "]" }).ToArray())).ToArray());
            TagsListHandler tags = new TagsListHandler();
            tags.LoadTemplate(file, false, false, false, false);

            // Every one of the ten items already has (0008,1155), so the new tag lands in a new
            // eleventh item. Its two-digit number appears in the label.
            int added = tags.AddTag(0x00081155, (int)Row(tags, "(0008,1140)")["RowIndex"]);

            Assert.Equal("11> (0008,1155)", tags.TagsTable.Rows.Cast<DataRow>().Single(r => (int)r["RowIndex"] == added)["Tag enum"]);
        }

        // J8
        [Fact]
        public void CopiesAnEditedImageIntoANewSeriesAndRejectsTheOriginal() {
            string original = Image("in/a.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1", "(0020,0011) IS [4]", "(0008,1030) LO [Chest]");
            Study study = form.Open(new[] { original })[0];
            // The returned list is not kept. With the original in series 4, the increment on the
            // next line yields series number 5, as asserted.
            form.FilesCollection.GetSeriesByStudy(study);

            // The copy goes to the edited folder with a new series UID and SOP UID.
            ChangedDICOMImage copy = new ChangedDICOMImage(original, files.Folder("edited"), ++study.SeriesCount);
            study.EditedFiles.Add(copy);
            Series series = form.FilesCollection.AddFileToStudy(copy.NewPath, study);
            // Writes the edited copy and a key object document under out; the returned list holds
            // only the copy's path.
            List<string> saved = IOCMHandler.SaveIOCMObjects(study.EditedFiles, files.Folder("out"), true);

            Assert.Equal(new[] { "5", copy.SeriesUID }, new[] { series.SeriesNumber, series.SeriesInstanceUID });
            // The original file keeps its series and SOP UIDs.
            Assert.Equal(new[] { "1.9.1.1", "1.9.1.1.1" }, new[] { TestFiles.Value(original, 0x0020000E), TestFiles.Value(original, 0x00080018) });
            string dump = TestFiles.Dump(Assert.Single(saved));
            // The copy ends up at out/<series UID>/<SOP UID>.dcm.
            Assert.Equal(Path.Combine(files.Dir, "out", copy.SeriesUID, copy.SopInstanceUID + ".dcm"), copy.FinalPath);
            // The copy keeps the study UID, takes series number 5 and its own SOP UID, refers back
            // to the original, and has a new study description.
            foreach (string line in new[] { "(0008,1030) LO [Generated by MODALIZERPLUS]", "(0020,000d) UI [1.9.1]",
                "(0020,0011) IS [5]", "(0008,0018) UI [" + copy.SopInstanceUID + "]", "(0008,1155) UI [1.9.1.1.1]" })
                Assert.Contains(line, dump);
            // Every .dcm under out other than the copy is the key object document.
            string ko = Directory.GetFiles(files.Folder("out"), "*.dcm", SearchOption.AllDirectories).Single(f => f != copy.FinalPath);
            dump = TestFiles.Dump(ko);
            Assert.Contains("=KeyObjectSelectionDocumentStorage", dump);
            // The key object document refers to the original image, as the test name describes.
            Assert.Contains("(0008,1155) UI [1.9.1.1.1]", dump);
            // The study now holds both the original and the copy.
            Assert.Equal(2, study.GetImages().Count);
        }

        // J9
        [Fact]
        public void DumpsFilesAsText() {
            string a1 = Image("in/a1.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.1");
            string a2 = Image("in/a2.dcm", "PA", "1.9.1", "1.9.1.1", "1.9.1.1.2");

            form.FilesCollection.SaveFileAsText(files.PathOf("one.txt"), a1);
            // One text file per image is written to out.
            form.FilesCollection.SaveFilesAsText(files.Folder("out"), form.Open(new[] { a1, a2 })[0].GetImages());

            Assert.Contains("1.9.1.1.1", File.ReadAllText(files.PathOf("one.txt")));
            // Each text file is named after the image file with ".txt" appended.
            Assert.Equal(new[] { "a1.dcm.txt", "a2.dcm.txt" }, files.FilesUnder(files.Folder("out")));
            Assert.Contains("1.9.1.1.2", File.ReadAllText(files.PathOf("out", "a2.dcm.txt")));
        }
    }
}
