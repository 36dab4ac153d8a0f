/*
 * Builds small DICOM files from text dumps and checks Anonymizer.AnonymizeDICOMFiles on them. It
 * covers which identifying values are replaced, and replaced alike across the files of one call,
 * which are emptied or kept, when private tags are dropped, and what an unreadable file does to
 * the batch. Every image carries the same standard and private tags, including a referenced-image
 * sequence whose item holds a private group of its own. Each test adds the extra tags it needs.
 */
using DICOMCommon;
using minoVel;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DICOMViewer.Tests {
    public class AnonymizerTests : IDisposable {
        readonly TestFiles files = new TestFiles();

        public void Dispose() { files.Dispose(); }

        /// <summary>
        /// Each line is one element in dump form: tag, VR, value. The sequence item references SOP
        /// instance 1.9.1.1.2, which AnonymizesFilesWithOneMapping gives to its second file, so
        /// that test can check the reference is remapped along with it.
        /// </summary>
        string Image(string name, string sop, params string[] more) {
            List<string> lines = new List<string> {
                "(0008,0016) UI =SecondaryCaptureImageStorage", "(0008,0018) UI [" + sop + "]", "(0008,0050) SH [ACC-7]",
                "(0008,0080) LO [General Hospital]", "(0008,0090) PN [Who^Doctor]",
                "(0008,1140) SQ (Sequence with undefined length)", "(fffe,e000) na (Item with undefined length)",
                "(0008,1150) UI =SecondaryCaptureImageStorage", "(0008,1155) UI [1.9.1.1.2]", "(0011,0010) LO [ACME]",
                "(0011,1001) LO [inner secret]", "(fffe,e00d) na", "(fffe,e0dd) na",
                "(0009,0010) LO [ACME]", "(0009,1001) LO [secret]", "(0010,0010) PN [Doe^John]", "(0010,0020) LO [PID-7]",
                "(0010,0040) CS [M]", "(0010,1030) DS [70]", "(0020,000d) UI [1.9.1]", "(0020,000e) UI [1.9.1.1]",
                "(0028,0010) US 1", "(7fe0,0010) OW 0102\\0304" };
            lines.AddRange(more);
            return files.Dump2Dcm(name, lines.ToArray());
        }

        [Fact]
        public void AnonymizesFilesWithOneMapping() {
            // The first file carries an age. The second carries a birth date 30 years and a day
            // before today, which becomes the age 030Y while the date itself is emptied.
            string first = Image("first", "1.9.1.1.1", "(0010,1010) AS [043Y]");
            string second = Image("second", "1.9.1.1.2", "(0010,0030) DA [" + DateTime.Today.AddYears(-30).AddDays(-1).ToString("yyyyMMdd") + "]");

            Anonymizer.AnonymizeDICOMFiles(new List<string> { first, second }, false);

            DCXOBJ a = TestFiles.Open(first), b = TestFiles.Open(second);
            // Patient name and ID, accession number, and study and series UIDs get the same new
            // value in both files, so one mapping serves the whole call.
            foreach (int tag in new[] { 0x00100010, 0x00100020, 0x00080050, 0x0020000D, 0x0020000E })
                Assert.Equal(TestFiles.Value(a, tag), TestFiles.Value(b, tag));
            Assert.Equal(7, TestFiles.Value(a, 0x00100010).Length);
            Assert.Equal(15, TestFiles.Value(a, 0x00100020).Length);
            Assert.Equal(9, TestFiles.Value(a, 0x00080050).Length);
            Assert.NotEqual("1.9.1", TestFiles.Value(a, 0x0020000D));
            Assert.NotEqual("1.9.1.1", TestFiles.Value(a, 0x0020000E));
            // Each file's SOP instance UID gets its own new value.
            string secondUid = TestFiles.Value(b, 0x00080018);
            Assert.NotEqual("1.9.1.1.2", secondUid);
            Assert.NotEqual(TestFiles.Value(a, 0x00080018), secondUid);

            string dump = TestFiles.Dump(first);
            // In the first file, the sequence's reference to the second file now holds the second
            // file's new UID. The meta header's (0002,0003) follows the first file's new UID.
            Assert.Contains("(0008,1155) UI [" + secondUid + "]", dump);
            Assert.Contains("(0002,0003) UI [" + TestFiles.Value(a, 0x00080018) + "]", dump);
            // (0012,0062) is set to YES and code value 113100 is written. Institution and
            // referring physician stay present but with no value.
            Assert.Contains("(0012,0062) CS [YES]", dump);
            Assert.Contains("(0008,0100) SH [113100]", dump);
            Assert.Contains("(0008,0080) LO (no value available)", dump);
            Assert.Contains("(0008,0090) PN (no value available)", dump);
            // With private tags kept, sex, weight, the given age, both private groups and pixel
            // data pass through unchanged.
            Assert.Contains("(0010,0040) CS [M]", dump);
            Assert.Contains("(0010,1030) DS [70]", dump);
            Assert.Contains("(0010,1010) AS [043Y]", dump);
            Assert.Contains("(0009,1001) LO [secret]", dump);
            Assert.Contains("(0011,1001) LO [inner secret]", dump);
            Assert.Contains("(7fe0,0010) OW 0102\\0304", dump);
            string secondDump = TestFiles.Dump(second);
            Assert.Contains("(0010,1010) AS [030Y]", secondDump);
            Assert.Contains("(0010,0030) DA (no value available)", secondDump);
        }

        [Fact]
        public void RemovesPrivateTagsOnlyWhenAsked() {
            string file = Image("private", "1.9.1.1.3");

            // true drops private tags, including the odd group nested in the sequence item. The
            // item's standard tags, other standard tags and pixel data stay.
            Anonymizer.AnonymizeDICOMFiles(new List<string> { file }, true);

            string dump = TestFiles.Dump(file);
            Assert.DoesNotContain("(0009,", dump);
            Assert.DoesNotContain("(0011,", dump);
            Assert.Contains("(0008,1150) UI =SecondaryCaptureImageStorage", dump);
            Assert.Contains("(0028,0010) US 1", dump);
            Assert.Contains("(7fe0,0010) OW 0102\\0304", dump);
        }

        [Fact]
        public void RemovingPrivateTagsKeepsStandardOverlayPlanes() {
            // Private groups are the odd-numbered ones in DICOM. Even group 6000 overlay tags
            // therefore stay while group 0009 goes.
            string file = Image("overlay", "1.9.1.1.5", "(6000,0010) US 1", "(6000,0011) US 2", "(6000,0040) CS [G]");

            Anonymizer.AnonymizeDICOMFiles(new List<string> { file }, true);

            string dump = TestFiles.Dump(file);
            Assert.DoesNotContain("(0009,", dump);
            Assert.Contains("(6000,0010) US 1", dump);
            Assert.Contains("(6000,0040) CS [G]", dump);
        }

        [Fact]
        public void UnreadableFileEndsBatchWithItsError() {
            string file = Image("kept", "1.9.1.1.4");
            string text = files.Text("notes.dcm", "not DICOM");

            // The readable file is processed before the text file makes the call throw, and
            // nothing is rolled back. The first file keeps YES in (0012,0062) and the text file is
            // left as it was.
            Assert.ThrowsAny<Exception>(() => Anonymizer.AnonymizeDICOMFiles(new List<string> { file, text }, false));

            Assert.Equal("YES", TestFiles.Value(file, 0x00120062));
            Assert.Equal("not DICOM", File.ReadAllText(text));
        }
    }
}
