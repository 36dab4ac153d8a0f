using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>The DICOM files the viewer tests read, made with dcmtk: grey images with known pixels, a JPEG image,
    /// an ECG and a presentation state.</summary>
    static class ViewerFiles {
        public const string CT = "1.2.840.10008.5.1.4.1.1.2", SC = "1.2.840.10008.5.1.4.1.1.7";

        /// <summary>Dump lines naming the patient, study, series and instance of a file.</summary>
        public static string[] Ids(string patient, string study, string series, string sop, string modality = "OT", string sopClass = SC) {
            return new[] { "(0008,0016) UI [" + sopClass + "]", "(0008,0018) UI [" + sop + "]", "(0008,0060) CS [" + modality + "]",
                "(0010,0010) PN [" + patient + "^Test]", "(0010,0020) LO [" + patient + "]", "(0020,000d) UI [" + study + "]",
                "(0020,000e) UI [" + series + "]" };
        }

        /// <summary>A MONOCHROME2 image of 16 bits, unsigned, with the given pixel values (frame after frame, row by row).</summary>
        public static string Grey(this TestFiles files, string name, int rows, int cols, ushort[] pixels, params string[] lines) {
            int frames = pixels.Length / (rows * cols);
            return WithWords(files, name, pixels, words => files.Dump2Dcm(name, lines.Concat(new[] { "(0028,0002) US 1", "(0028,0004) CS [MONOCHROME2]",
                "(0028,0008) IS [" + frames + "]", "(0028,0010) US " + rows, "(0028,0011) US " + cols, "(0028,0100) US 16", "(0028,0101) US 16",
                "(0028,0102) US 15", "(0028,0103) US 0", "(7fe0,0010) OW " + words }).ToArray()));
        }

        /// <summary>Makes a file from dump lines whose 16-bit words are given as "=" and the name of a file holding them.</summary>
        static string WithWords(TestFiles files, string name, IEnumerable<ushort> words, Func<string, string> make) {
            string raw = files.PathOf(name + ".raw");
            File.WriteAllBytes(raw, words.SelectMany(w => new[] { (byte)w, (byte)(w >> 8) }).ToArray());
            string file = make("=" + raw);
            File.Delete(raw);
            return file;
        }

        /// <summary>A JPEG baseline image (img2dcm) of one colour; keys as "PatientID=P1".</summary>
        public static string Jpeg(this TestFiles files, string name, Color colour, int width, int height, params string[] keys) {
            string jpg = files.PathOf(name + ".jpg");
            using (Bitmap b = new Bitmap(width, height)) {
                using (Graphics g = Graphics.FromImage(b)) g.Clear(colour);
                b.Save(jpg, ImageFormat.Jpeg);
            }
            string file = files.PathOf(name);
            string output = TestFiles.Run("img2dcm", "\"" + jpg + "\" \"" + file + "\" " + string.Join(" ", keys.Select(k => "-k \"" + k + "\"")), out int exit);
            Assert.True(exit == 0, output);
            return file;
        }

        /// <summary>A sequence of dump lines with the items given, each item a list of dump lines.</summary>
        public static IEnumerable<string> Seq(string tag, params string[][] items) {
            yield return "(" + tag + ") SQ (Sequence with undefined length)";
            foreach (string[] item in items) {
                yield return "(fffe,e000) na (Item with undefined length)";
                foreach (string line in item) yield return line;
                yield return "(fffe,e00d) na (ItemDelimitationItem)";
            }
            yield return "(fffe,e0dd) na (SequenceDelimitationItem)";
        }

        /// <summary>A 12-lead ECG whose rhythm waveform has two leads of signed 16-bit samples at 500 Hz, one
        /// microvolt a unit, and one measurement annotation.</summary>
        public static string Ecg(this TestFiles files, string name, short[] lead1, short[] lead2, params string[] lines) {
            string[] Channel(string label) => new[] { "(003a,0203) SH [" + label + "]", "(003a,0210) DS [1]" }
                .Concat(Seq("003a,0211", new[] { "(0008,0100) SH [uV]", "(0008,0102) SH [UCUM]", "(0008,0104) LO [microvolt]" })).ToArray();
            string[] measurement = new[] { "(0040,a30a) DS [72]" }
                .Concat(Seq("0040,a043", new[] { "(0008,0100) SH [8867-4]", "(0008,0102) SH [LN]", "(0008,0104) LO [Heart rate]" }))
                .Concat(Seq("0040,08ea", new[] { "(0008,0100) SH [/min]", "(0008,0102) SH [UCUM]", "(0008,0104) LO [per minute]" })).ToArray();
            return WithWords(files, name, lead1.Zip(lead2, (a, b) => new[] { (ushort)a, (ushort)b }).SelectMany(w => w), data => {
                string[] group = new[] { "(003a,0004) CS [ORIGINAL]", "(003a,0005) US 2", "(003a,0010) UL " + lead1.Length, "(003a,001a) DS [500]" }
                    .Concat(Seq("003a,0200", Channel("Lead I"), Channel("Lead II")))
                    .Concat(new[] { "(5400,1004) US 16", "(5400,1006) CS [SS]", "(5400,1010) OW " + data }).ToArray();
                return files.Dump2Dcm(name, lines.Concat(Seq("5400,0100", group)).Concat(Seq("0040,b020", measurement,
                    new[] { "(0070,0006) ST [Sinus rhythm]" })).ToArray());
            });
        }
    }
}
