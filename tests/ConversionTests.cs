/*
 * Exercises DICOMFileWriter over manual procedures built from files made in a temporary folder. It
 * checks what each kind of media becomes, how images are encoded, the flat, local-archive and
 * DICOMDIR layouts, tag templates, overwrite prompts and a failed conversion. Procedure builds
 * each procedure and also makes it GlobalObjects.CurrentProcedure, and Parameters writes to out
 * under the test folder. Results are read back as dumps or as single tag values. Dispose resets
 * the static overwrite prompt because it is process-wide.
 */
using DICOMCommon;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace DICOMViewer.Tests {
    public class ConversionTests : IDisposable {
        /// <summary>
        /// Secondary Capture Image Storage, the SOP class the JPEG input is expected to get.
        /// </summary>
        const string SecondaryCapture = "1.2.840.10008.5.1.4.1.1.7";
        readonly TestFiles files = new TestFiles();
        readonly string output;

        public ConversionTests() {
            output = Path.Combine(files.Dir, "out");
            // The PDF report is rendered from ConvertReport.rdlc in the working directory, which ships beside the library.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(DICOMFileWriter).Assembly.Location));
        }

        public void Dispose() {
            // A test that sets the static prompt would otherwise leave it set for later tests.
            DICOMFileWriter._ObtainOverrideActionFromUser = null;
            files.Dispose();
        }

        /// <summary>
        /// SeriesNumber 5 is the base the asserted series numbers build on. In the first test,
        /// images get 5, the SR report 6, the PDF 8 and the video 9. With a PDF report, both PDFs
        /// get 7. In the DICOMDIR layout, images and report go to SE005 and SE006.
        /// </summary>
        static ManualProcedure Procedure(string report, params string[] media) {
            ProcedureInfo info = new ProcedureInfo { AccNo = "ACC7", SeriesNumber = 5 };
            info.PatientInfo.Patient_Name = "Müller^Jane";
            info.PatientInfo.Patient_ID = "PID7";
            ManualProcedure procedure = new ManualProcedure(info);
            foreach (string file in media) {
                // The video file holds only four bytes of text, so its properties come from
                // SetVideoProperties. MPEG2 there gives the MPEG-2 transfer syntax asserted later,
                // and ?. leaves other media untouched.
                BaseMedia m = MediaFactory.CreateFromFile(file, false);
                (m as VideoMedia)?.SetVideoProperties(40, 8, 16, 2, 1, 1, VideoFormat.MPEG2);
                procedure.AddMedia(m);
            }
            if (report != null)
                procedure.AddReport(report, false);
            // Each call replaces the global current procedure, so when a test builds two
            // procedures the later one is current.
            GlobalObjects.CurrentProcedure = procedure;
            return procedure;
        }

        ConversionParameters Parameters(ConversionFormat format = ConversionFormat.Automatic) {
            return new ConversionParameters {
                outputFolder = output, convFormat = format, compressionQuality = 90, reportTitle = "Findings"
            };
        }

        /// <summary>
        /// Compares the part against every offset from 0 to all.Length - part.Length; for example,
        /// a 10-byte file and a 4-byte part check offsets 0 to 6. A part one byte longer than the
        /// file gives an empty range and false, and a longer part makes Range throw.
        /// </summary>
        static bool Holds(string file, byte[] part) {
            byte[] all = File.ReadAllBytes(file);
            return Enumerable.Range(0, all.Length - part.Length + 1).Any(i => all.Skip(i).Take(part.Length).SequenceEqual(part));
        }

        [Fact]
        public void WritesStudyOfImagesVideoPdfAndReport() {
            string jpeg = files.Image("a.jpg", ImageFormat.Jpeg), png = files.Image("b.png", ImageFormat.Png);
            // The capitalised .Pdf still makes an encapsulated PDF. Its 13 bytes are an odd
            // length, which the pad byte checked below depends on.
            string video = files.Text("v.mpg", "MPEG"), pdf = files.Text("doc.Pdf", "%PDF-1.4 odd.");
            // notes.txt is passed as media but produces no output file, so the study holds four
            // media outputs plus the SR.
            ManualProcedure procedure = Procedure("All clear.", jpeg, png, video, pdf, files.Text("notes.txt", "x"));
            List<int> progress = new List<int>();

            DICOMFileWriter.WriteDICOMFiles(procedure, Parameters(), progress.Add);

            Assert.Equal(new[] { "BasicTextSR.dcm", "a.jpg.dcm", "b.png.dcm", "doc.Pdf.dcm", "v.mpg.dcm" }, files.FilesUnder(output));
            Assert.Equal(new[] { 1, 2, 3 }, progress);
            ProcedureInfo info = procedure.GetProcedureInfo();
            Assert.Equal(5, info.NumOfImages);
            // The four series are images 5, SR 6, PDF 8 and video 9.
            Assert.Equal(4, info.NumOfSeries);
            Assert.Equal(output, info.OutputPath);
            // GetFilesToSend lists exactly the written files, as full paths; order is ignored.
            Assert.Equal(files.FilesUnder(output).Select(f => Path.Combine(output, f)).OrderBy(f => f),
                procedure.GetFilesToSend().OrderBy(f => f));
            foreach (string file in procedure.GetFilesToSend()) {
                string dump = TestFiles.Dump(file);
                Assert.Contains("[Müller^Jane]", dump);
                Assert.Contains("[PID7]", dump);
                Assert.Contains("[ACC7]", dump);
                Assert.Contains("[" + info.StudyInstanceUID + "]", dump);
            }

            string jpegOut = Path.Combine(output, "a.jpg.dcm");
            // Automatic keeps a JPEG input as JPEG Baseline with its file bytes embedded
            // unchanged. The PNG is decoded and stored uncompressed as explicit little-endian RGB.
            Assert.Contains("=JPEGBaseline", TestFiles.Dump(jpegOut));
            Assert.True(Holds(jpegOut, File.ReadAllBytes(jpeg)), "the JPEG file is stored as it is");
            Assert.Equal(SecondaryCapture, procedure.GetMediaByFilePath(jpeg).SOPClassUID);
            Assert.Equal("DRW", TestFiles.Value(jpegOut, 0x00080064));
            string pngDump = TestFiles.Dump(Path.Combine(output, "b.png.dcm"));
            Assert.Contains("=LittleEndianExplicit", pngDump);
            Assert.Contains("(0028,0004) CS [RGB]", pngDump);
            Assert.Equal("5", TestFiles.Value(jpegOut, 0x00200011));

            string videoDump = TestFiles.Dump(Path.Combine(output, "v.mpg.dcm"));
            // This transfer syntax comes from the MPEG2 format set in Procedure.
            Assert.Contains("=MPEG2MainProfile@MainLevel", videoDump);
            Assert.Contains("(0020,0011) IS [9]", videoDump);

            string pdfOut = Path.Combine(output, "doc.Pdf.dcm");
            Assert.Equal("1.2.840.10008.5.1.4.1.1.104.1", TestFiles.Value(pdfOut, 0x00080016));
            Assert.Equal("8", TestFiles.Value(pdfOut, 0x00200011));
            // The encapsulated document lists the PDF's bytes in hex, separated by backslashes,
            // then one 00 that pads the 13-byte file to an even 14.
            Assert.Contains("(0042,0011) OB " + string.Join("\\", File.ReadAllBytes(pdf).Select(x => x.ToString("x2"))) + "\\00 ", TestFiles.Dump(pdfOut));

            string sr = Path.Combine(output, "BasicTextSR.dcm");
            Assert.Equal("SR", TestFiles.Value(sr, 0x00080060));
            Assert.Equal("6", TestFiles.Value(sr, 0x00200011));
            string srDump = TestFiles.Dump(sr);
            // The SR holds the title from the parameters and the report text given to Procedure.
            Assert.Contains("[Findings]", srDump);
            Assert.Contains("[All clear.]", srDump);
        }

        [Theory]
        [InlineData(ConversionFormat.JPEG, "in.bmp", "=JPEGBaseline")]
        [InlineData(ConversionFormat.Uncompressed, "in.jpg", "=LittleEndianExplicit")]
        public void FormatDecidesHowImagesAreEncoded(ConversionFormat format, string name, string transferSyntax) {
            // An explicit format overrides the input: the BMP becomes JPEG Baseline, and the JPEG
            // is decoded and stored uncompressed.
            string image = files.Image(name, name.EndsWith("bmp") ? ImageFormat.Bmp : ImageFormat.Jpeg);
            ManualProcedure procedure = Procedure(null, image);

            DICOMFileWriter.WriteDICOMFiles(procedure, Parameters(format), null);

            Assert.Contains(transferSyntax, TestFiles.Dump(Path.Combine(output, name + ".dcm")));
            // Outside out/, only the input remains, so conversion leaves no other file in the test
            // folder.
            Assert.Equal(new[] { name }, files.FilesUnder(files.Dir).Where(f => !f.StartsWith("out/")));
        }

        [Fact]
        public void WritesLocalArchiveLayoutWithPdfReport() {
            string taken = files.Text(Path.Combine("TAKEN_IMAGES", "scan.pdf"), "%PDF-1.4 scanned page\n");
            ManualProcedure procedure = Procedure("Report text here", taken);
            ConversionParameters parameters = Parameters();
            parameters.useLocalArchive = true;
            parameters.repFormat = ReportFormat.PDF;

            DICOMFileWriter.WriteDICOMFiles(procedure, parameters, null);

            ProcedureInfo info = procedure.GetProcedureInfo();
            // In the local-archive layout the study folder is named by its study UID, each series
            // folder by its series UID and each file by its SOP instance UID.
            Assert.Equal(Path.Combine(output, info.StudyInstanceUID), info.OutputPath);
            string[] written = procedure.GetFilesToSend();
            Assert.Equal(2, written.Length);
            foreach (string file in written) {
                string series = TestFiles.Value(file, 0x0020000E), instance = TestFiles.Value(file, 0x00080018);
                Assert.Equal(Path.Combine(info.OutputPath, series, instance + ".dcm"), file);
                Assert.Equal("7", TestFiles.Value(file, 0x00200011));
                // Dumping each file checks that it parses as DICOM; the result is not used.
                TestFiles.Dump(file);
            }
            // written[1] must be the rendered report, whose PDF holds the report text as ASCII,
            // and written[0] the scanned PDF. So GetFilesToSend lists the media before the report
            // here.
            Assert.True(Holds(written[1], Encoding.ASCII.GetBytes("Report text here")), "the report's PDF holds its text");
            Assert.True(Holds(written[0], Encoding.ASCII.GetBytes("scanned page")));
            // No other file lands anywhere under the study folder.
            Assert.Equal(written.Length, Directory.GetFiles(info.OutputPath, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void WritesDicomdirLayoutWithOneMultiFrameImage() {
            string first = files.Image("1.png", ImageFormat.Png), second = files.Image("2.jpg", ImageFormat.Jpeg);
            ManualProcedure procedure = Procedure("Seen.", first, second);
            procedure.GetMediaByFilePath(second).Comment = "second view";
            ConversionParameters parameters = Parameters(ConversionFormat.JPEG);
            parameters.conversionAction = ConversionAction.CreateDICOMDIR;
            parameters.isMultiframe = true;

            DICOMFileWriter.WriteDICOMFiles(procedure, parameters, null);

            // Folders are PT001/ST001/SE<series>, and files carry no extension. With isMultiframe,
            // both images become the one file IMG00001 in SE005, with 2 frames.
            Assert.Equal(new[] { "PT001/ST001/SE005/IMG00001", "PT001/ST001/SE006/REPORT" }, files.FilesUnder(output));
            string image = Path.Combine(output, "PT001", "ST001", "SE005", "IMG00001");
            string dump = TestFiles.Dump(image);
            Assert.Contains("=JPEGBaseline", dump);
            Assert.Contains("(0028,0008) IS [2]", dump);
            // The second media's comment is written as a frame comment in the multi-frame file.
            Assert.Contains("(0020,9158) LT [second view]", dump);
            // The first media's output path points at the shared multi-frame file.
            Assert.Equal(image, procedure.GetMediaByFilePath(first).OutputPath);
        }

        /// <summary>After a study's multi-frame image, the next study prepared by its procedure takes its own image size.</summary>
        [Fact]
        public void MultiFrameImageOfTheNextStudyMayHaveAnotherSize() {
            ConversionParameters parameters = Parameters(ConversionFormat.JPEG);
            parameters.isMultiframe = true;
            // The first study uses files.Image's default size and the next uses 8 by 8 images. The
            // next study is written through PrepareStudy(...).WriteDICOMFiles() instead of the
            // static writer.
            DICOMFileWriter.WriteDICOMFiles(Procedure(null, files.Image("1.png", ImageFormat.Png), files.Image("2.png", ImageFormat.Png)), parameters, null);
            ManualProcedure next = Procedure(null, files.Image("3.png", ImageFormat.Png, 8, 8), files.Image("4.png", ImageFormat.Png, 8, 8));
            parameters.outputFolder = Path.Combine(files.Dir, "next");

            next.PrepareStudy(parameters, null).WriteDICOMFiles();

            string image = next.GetFilesToSend().Single();
            // Columns come out as 8, with 2 frames in the one file.
            Assert.Equal("8", TestFiles.Value(image, 0x00280011));
            Assert.Equal("2", TestFiles.Value(image, 0x00280008));
        }

        [Fact]
        public void CopiesTagTemplatesIntoOutputs() {
            // Templates are DICOM files made from dumps. The general one holds modality and
            // institution; the image one holds body part and study description.
            string general = files.Dump2Dcm("general.dcm", "(0008,0060) CS [XC]", "(0008,0080) LO [General Hospital]");
            string forImages = files.Dump2Dcm("image.dcm", "(0018,0015) CS [HAND]", "(0008,1030) LO [Hand photo]");
            string jpeg = files.Image("a.jpg", ImageFormat.Jpeg);
            ManualProcedure procedure = Procedure("Fine.", jpeg);
            ConversionParameters parameters = Parameters();
            parameters.useTemplate = true;
            parameters.templatePath = general;
            parameters.imageTemplatePath = forImages;
            // The SR template file does not exist. The report is still written, with the general
            // template's tags and without the image template's.
            parameters.SRTemplatePath = Path.Combine(files.Dir, "missing.dcm");

            DICOMFileWriter.WriteDICOMFiles(procedure, parameters, null);

            string image = Path.Combine(output, "a.jpg.dcm"), report = Path.Combine(output, "BasicTextSR.dcm");
            Assert.Equal("XC", TestFiles.Value(image, 0x00080060));
            Assert.Equal("General Hospital", TestFiles.Value(image, 0x00080080));
            Assert.Equal("HAND", TestFiles.Value(image, 0x00180015));
            Assert.Equal("Hand photo", TestFiles.Value(image, 0x00081030));
            Assert.Equal("Müller^Jane", TestFiles.Value(image, 0x00100010));
            Assert.Equal("General Hospital", TestFiles.Value(report, 0x00080080));
            Assert.Null(TestFiles.Value(report, 0x00180015));
            ProcedureInfo info = procedure.GetProcedureInfo();
            // Copied template values are read back into the procedure info, and the study
            // description becomes the requested procedure description.
            Assert.Equal("XC", info.Modality);
            Assert.Equal("HAND", info.BodyPartExamined);
            Assert.Equal("Hand photo", info.RequestedProcedureDescription);
        }

        [Fact]
        public void AsksBeforeOverwritingFiles() {
            string a = files.Image("a.jpg", ImageFormat.Jpeg), b = files.Image("b.jpg", ImageFormat.Jpeg), c = files.Image("c.jpg", ImageFormat.Jpeg);
            // Output is empty on this first run, so the three files are written with no existing
            // file to overwrite.
            DICOMFileWriter.WriteDICOMFiles(Procedure(null, a, b, c), Parameters(), null);
            string oldStudy = TestFiles.Value(Path.Combine(output, "a.jpg.dcm"), 0x0020000D);
            // Answers are taken in order. No for a.jpg.dcm keeps the old file. YesToAll for
            // b.jpg.dcm overwrites it and then c.jpg.dcm without asking again, which is why only
            // two names are asked about.
            Queue<OverrideAction> answers = new Queue<OverrideAction>(new[] { OverrideAction.No, OverrideAction.YesToAll });
            List<string> asked = new List<string>();
            DICOMFileWriter._ObtainOverrideActionFromUser = file => { asked.Add(Path.GetFileName(file)); return answers.Dequeue(); };

            ManualProcedure again = Procedure(null, a, b, c);
            DICOMFileWriter.WriteDICOMFiles(again, Parameters(), null);

            Assert.Equal(new[] { "a.jpg.dcm", "b.jpg.dcm" }, asked);
            Assert.Equal(oldStudy, TestFiles.Value(Path.Combine(output, "a.jpg.dcm"), 0x0020000D));
            string newStudy = again.GetProcedureInfo().StudyInstanceUID;
            Assert.Equal(newStudy, TestFiles.Value(Path.Combine(output, "b.jpg.dcm"), 0x0020000D));
            Assert.Equal(newStudy, TestFiles.Value(Path.Combine(output, "c.jpg.dcm"), 0x0020000D));
            // Only overwritten files are listed to send; the kept a.jpg.dcm is not.
            Assert.Equal(new[] { "b.jpg.dcm", "c.jpg.dcm" }, again.GetFilesToSend().Select(Path.GetFileName));

            // Cancel on the first existing file stops the run. Nothing is listed to send, and
            // b.jpg.dcm still holds the second run's study.
            DICOMFileWriter._ObtainOverrideActionFromUser = file => OverrideAction.Cancel;
            ManualProcedure cancelled = Procedure(null, a, b);
            DICOMFileWriter.WriteDICOMFiles(cancelled, Parameters(), null);
            Assert.Empty(cancelled.GetFilesToSend());
            Assert.Equal(newStudy, TestFiles.Value(Path.Combine(output, "b.jpg.dcm"), 0x0020000D));
        }

        [Fact]
        public void UnreadableImageStopsConversion() {
            string broken = files.Text("broken.jpg", "not an image");
            ManualProcedure procedure = Procedure(null, broken);

            // A text file named .jpg cannot be decoded, so the writer throws before writing any
            // output or listing any file to send.
            Assert.ThrowsAny<Exception>(() => DICOMFileWriter.WriteDICOMFiles(procedure, Parameters(), null));

            Assert.Empty(files.FilesUnder(output));
            Assert.Empty(procedure.GetFilesToSend());
        }
    }
}
