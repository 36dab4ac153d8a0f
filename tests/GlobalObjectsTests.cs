/*
 * Tests the GlobalObjects start and shut-down work against the real user and common application
 * data folders. OnStart places the database, the contrast presets, and the log and exchange
 * folders, while Finishing and DeleteOldTakenImages clean the work folders. Own records each
 * folder a test makes, so Dispose can delete it afterwards. The static TakenImageFolders list is
 * copied when each test instance is built and restored in Dispose.
 */
using DICOMCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>
    /// The start-up and clean-up work in the user's and the machine's folders, which Mono fixes at start-up: each test
    /// removes the folders it created there.
    /// </summary>
    [Collection("Home folder")]
    public class GlobalObjectsTests : IDisposable {
        static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        static readonly string Common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        readonly List<string> created = new List<string>();
        /// <summary>
        /// xUnit builds a new instance for each test, so this copy is taken fresh before every
        /// test.
        /// </summary>
        readonly List<string> takenBefore = GlobalObjects.TakenImageFolders.ToList();
        readonly TestFiles files = new TestFiles();

        /// <summary>The folder, which the test removes at its end unless it was there before.</summary>
        string Own(params string[] parts) {
            // Only folders that are absent now are recorded, so a folder that was already on the
            // machine is never deleted.
            string folder = Path.Combine(parts);
            if (!Directory.Exists(folder))
                created.Add(folder);
            return folder;
        }

        /// <summary>A work folder of the program under the user's folder, made now.</summary>
        string Work(string name) {
            // Both the program folder and the named folder pass through Own, so each is removed if
            // this call made it.
            string folder = Own(Own(Home, "MODALIZERPLUS"), name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Dispose() {
            // Walking the list backwards removes inner folders before their parents. The Exists
            // check skips any folder already removed with its parent.
            foreach (string folder in Enumerable.Reverse(created))
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            GlobalObjects.TakenImageFolders.Clear();
            GlobalObjects.TakenImageFolders.AddRange(takenBefore);
            files.Dispose();
        }

        [Fact]
        public void OnStartPlacesDataFilesAndFolders() {
            // Random names make the product and sub folders new on each run, so OnStart has to
            // create them and Dispose removes them.
            string product = "P" + Path.GetRandomFileName().Replace(".", ""), sub = "S" + Path.GetRandomFileName().Replace(".", "");
            string company = Own(Common, "DALVONEX"), exchange = Own(company, "EXAP");
            string database = Path.Combine(Own(company, sub), "MODALIZERDB.db");
            string presets = Path.Combine(Own(Common, product), "ContrastPresets.xml");
            string logs = Own(Own(Home, "MODALIZERPLUS"), "LOGS");
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            // The current directory is set to the test's base folder, which holds the source
            // database and presets that the assertions compare with.
            Directory.SetCurrentDirectory(programFolder);

            GlobalObjects.OnStart(product, sub);

            Assert.Equal(database, GlobalObjects.DBPath);
            Assert.Equal(File.ReadAllBytes(Path.Combine(programFolder, "MODALIZERPLUS", "MODALIZERDB.db")), File.ReadAllBytes(database));
            Assert.Equal(File.ReadAllText(Path.Combine(programFolder, "ContrastPresets.xml")), File.ReadAllText(presets));
            Assert.Equal(logs, GlobalObjects.PathToLogs);
            Assert.True(Directory.Exists(logs));
            Assert.True(Directory.Exists(exchange));

            // The changed contents must survive a second OnStart, so files that already exist are
            // not overwritten.
            File.WriteAllText(database, "studies");
            File.WriteAllText(presets, "presets");
            GlobalObjects.OnStart(product, sub);
            Assert.Equal("studies", File.ReadAllText(database));
            Assert.Equal("presets", File.ReadAllText(presets));
        }

        [Fact]
        public void FinishingEmptiesWorkFoldersAndRemovesTakenImages() {
            string pdf = Work("EXTRACTED_PDF"), edited = Work("EDITED"), taken = files.Folder("taken", "study");
            File.WriteAllText(Path.Combine(pdf, "report.pdf"), "%PDF");
            Directory.CreateDirectory(Path.Combine(edited, "20240101"));
            File.WriteAllText(Path.Combine(edited, "20240101", "7.txt"), "7");
            File.WriteAllText(Path.Combine(taken, "1.jpg"), "jpg");
            // The parent of taken/study is registered, and Finishing is expected to delete it with
            // everything in it.
            GlobalObjects.TakenImageFolders.Add(Path.GetDirectoryName(taken));

            GlobalObjects.Finishing();

            // The work folders themselves remain but are emptied, and that includes the dated
            // subfolder inside EDITED.
            Assert.Empty(Directory.GetFileSystemEntries(pdf));
            Assert.Empty(Directory.GetFileSystemEntries(edited));
            Assert.False(Directory.Exists(Path.GetDirectoryName(taken)));
        }

        [Fact]
        public void DeleteOldTakenImagesRemovesStudyFolders() {
            string takenImages = Work("TAKEN_IMAGES"), actions = Work("ACTIONS");
            // A study folder with a random name under TAKEN_IMAGES. It must be removed, while
            // TAKEN_IMAGES itself stays and ACTIONS is emptied.
            string study = Own(takenImages, "1.2." + Path.GetRandomFileName().Replace(".", ""));
            Directory.CreateDirectory(study);
            File.WriteAllText(Path.Combine(study, "1.jpg"), "jpg");
            File.WriteAllText(Path.Combine(actions, "action.txt"), "x");

            GlobalObjects.DeleteOldTakenImages();

            Assert.False(Directory.Exists(study));
            Assert.True(Directory.Exists(takenImages));
            Assert.Empty(Directory.GetFileSystemEntries(actions));
        }
    }
}
