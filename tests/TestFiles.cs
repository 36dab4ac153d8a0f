/*
 * Gives each test class its own temporary folder and helpers that fill it with bitmaps, text files
 * and DICOM files built from dump text by dcmtk's dump2dcm. Finished files are read back through
 * minoVel's DCXOBJ or as dcmdump text that tests search. External tools all go through Run, which
 * returns their combined output and exit code, so a failed call shows its messages in the
 * assertion.
 */
using minoVel;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>A temporary folder with small input files made on demand.</summary>
    public class TestFiles : IDisposable {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TestFiles() { Directory.CreateDirectory(Dir); }

        /// <summary>
        /// The existence check lets Dispose run even when the folder is already gone.
        /// </summary>
        public void Dispose() { if (Directory.Exists(Dir)) Directory.Delete(Dir, true); }

        public string PathOf(params string[] parts) {
            string file = Path.Combine(Dir, Path.Combine(parts));
            // Parent folders are created so that names such as "in/a.dcm" can be written at once.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        public string Folder(params string[] parts) {
            return Directory.CreateDirectory(Path.Combine(Dir, Path.Combine(parts))).FullName;
        }

        public string Image(string name, ImageFormat format, int width = 16, int height = 8) {
            string file = PathOf(name);
            using (Bitmap bmp = new Bitmap(width, height)) {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.SteelBlue);
                bmp.Save(file, format);
            }
            return file;
        }

        public string Text(string name, string text) {
            string file = PathOf(name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>A DICOM file made by dcmtk's dump2dcm from dump lines such as "(0010,0010) PN [Doe^Jane]".</summary>
        public string Dump2Dcm(string name, params string[] lines) {
            // The dump text sits beside the output file and is deleted only after dump2dcm
            // succeeds; on failure it stays until Dispose.
            string dump = PathOf(name + ".txt"), file = PathOf(name);
            File.WriteAllLines(dump, lines);
            string output = Run("dump2dcm", "\"" + dump + "\" \"" + file + "\"", out int exit);
            Assert.True(exit == 0, output);
            File.Delete(dump);
            return file;
        }

        public static DCXOBJ Open(string file) {
            DCXOBJ obj = new DCXOBJClass();
            obj.openFile(file);
            return obj;
        }

        public static string Value(DCXOBJ obj, int tag) {
            DCXELM el = obj.GetElement(tag);
            // Null for a missing element and for one without a value; otherwise the value's
            // ToString.
            return el == null || el.Value == null ? null : el.Value.ToString();
        }

        public static string Value(string file, int tag) { return Value(Open(file), tag); }

        /// <summary>dcmdump's text for the file, strings converted from its character set; fails unless dcmdump reads it without error.</summary>
        public static string Dump(string file) {
            // +U8 makes dcmdump write strings as UTF-8, which matches StandardOutputEncoding in
            // Run.
            string output = Run("dcmdump", "+U8 \"" + file + "\"", out int exit);
            Assert.True(exit == 0, "dcmdump " + file + ": " + output);
            return output;
        }

        public static string Run(string program, string arguments, out int exitCode) {
            // UseShellExecute must be false to redirect the streams; the program is named without
            // a folder, so it must be on the search path.
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (Process p = Process.Start(info)) {
                // Standard output comes first, then standard error, in one string.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return output;
            }
        }

        public string[] FilesUnder(string folder) {
            // folder must have no trailing separator: for folder "C:\t" and file "C:\t\a\b.dcm",
            // Substring drops 5 characters and leaves "a/b.dcm". Ordinal sorting keeps the order
            // the same in every culture.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(folder.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }
    }
}
