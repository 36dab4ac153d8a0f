/*
 * Runs the RemoveInterop program's Main in-process against a throwaway install folder and checks
 * what it does to files and to the registry. The constructor builds the folder and registers shell
 * open commands for two file types. Each test may first delete a subfolder, then calls Run with
 * the install path or with nothing, and reads the files back through Read. Dispose removes the
 * registry trees and the whole temporary folder, so every test starts from the same state.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DICOMViewer.Tests {
    public class RemoveInteropTests : IDisposable {
        static readonly string[] FileTypes = { "DCM file", "DICOM file" };
        readonly string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string install;

        public RemoveInteropTests() {
            install = Path.Combine(temp, "DICOM Viewer");
            Directory.CreateDirectory(Path.Combine(install, "Interop"));
            Directory.CreateDirectory(Path.Combine(install, "x64"));
            // The two copies differ in content, "new" inside Interop and "old" at the top, so an
            // assertion can tell whether the top copy was replaced.
            File.WriteAllText(Path.Combine(install, "Interop", "Interop.minoVel.dll"), "new");
            File.WriteAllText(Path.Combine(install, "Interop.minoVel.dll"), "old");
            File.WriteAllText(Path.Combine(install, "x64", "obrelix.dll"), "obrelix");
            // Each type gets an open command key holding a value named "command", which the
            // program is expected to remove.
            foreach (string type in FileTypes)
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(type + @"\shell\open\command"))
                    key.SetValue("command", "viewer.exe \"%1\"");
        }

        public void Dispose() {
            foreach (string type in FileTypes)
                Registry.ClassesRoot.DeleteSubKeyTree(type, false);
            Directory.Delete(temp, true);
        }

        static void Run(params string[] args) {
            MethodInfo main = Assembly.Load("RemoveInterop").GetType("RemoveInterop.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // args is wrapped in an object array so that Invoke passes it as Main's one string[]
            // parameter instead of spreading it; Run() passes an empty array.
            main.Invoke(null, new object[] { args });
        }

        string Read(params string[] parts) {
            string file = Path.Combine(install, Path.Combine(parts));
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        static void AssertCommandsRemoved() {
            // OpenSubKey gives null for a missing key, and GetValue would then fail the test, so
            // this passes only while the key stays and just its value is gone.
            foreach (string type in FileTypes)
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(type + @"\shell\open\command"))
                    Assert.Null(key.GetValue("command"));
        }

        [Fact]
        public void ReplacesInteropCopiesToolkitAndRemovesCommands() {
            Run(install);
            Assert.Equal("new", Read("Interop.minoVel.dll"));
            Assert.Null(Read("Interop", "Interop.minoVel.dll"));
            Assert.Equal("obrelix", Read("obrelix.dll"));
            AssertCommandsRemoved();
        }

        [Fact]
        public void WithoutInteropFolderOnlyCopiesToolkit() {
            Directory.Delete(Path.Combine(install, "Interop"), true);
            Run(install);
            Assert.Equal("old", Read("Interop.minoVel.dll"));
            Assert.Equal("obrelix", Read("obrelix.dll"));
        }

        [Fact]
        public void WithoutX64FolderOnlyReplacesInterop() {
            Directory.Delete(Path.Combine(install, "x64"), true);
            Run(install);
            Assert.Equal("new", Read("Interop.minoVel.dll"));
            Assert.Null(Read("obrelix.dll"));
        }

        [Fact]
        public void WithoutArgumentOnlyRemovesCommands() {
            Run();
            Assert.Equal("old", Read("Interop.minoVel.dll"));
            Assert.Equal("new", Read("Interop", "Interop.minoVel.dll"));
            Assert.Null(Read("obrelix.dll"));
            AssertCommandsRemoved();
        }

        [Fact]
        public void JoinsPathSplitOverArguments() {
            // The folder is named "DICOM Viewer", so splitting on spaces gives at least two
            // arguments, such as "...\DICOM" and "Viewer", which the program must join back into
            // one path.
            Run(install.Split(' '));
            Assert.Equal("new", Read("Interop.minoVel.dll"));
            Assert.Equal("obrelix", Read("obrelix.dll"));
        }
    }
}
