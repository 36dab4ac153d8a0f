/*
 * Holds process-wide state shared across the plugins, plus the start-up and shutdown steps for
 * local files. OnStart runs first: it fixes the database file location under the common
 * application data folder, seeding it from a local copy when absent. It also creates the logs and
 * exchange folders and the per-product folder with its contrast presets file. IsFromCD sets the
 * viewer-only flags from a DICOMDIR. Finishing and DeleteOldTakenImages empty temporary folders
 * under the user's documents, keeping three fixed folders and deleting the rest outright.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace DICOMCommon
{
    public static class GlobalObjects
    {
        //database back door
        public static bool DataBaseAvailable = true;

        // logs folder
        public static string PathToLogs;

        // taken capture path
        public static string PathToSnapShots;

        public static bool IsSnapShotVersion;

        public static bool IsStartFromQueryVersion;

        /// <summary>
        /// Both this and FromCDViewer are set by IsFromCD.
        /// </summary>
        public static bool ViewerOnly = false;

        public static bool FromCDViewer = false;

        //license manager
        public static bool HasLicense = true;

        /// <summary>
        /// Folders added here are emptied by Finishing. Missing folders are skipped there, and a
        /// folder added twice is simply processed twice.
        /// </summary>
        public static List<string> TakenImageFolders = new List<string>();

        /// <summary>
        /// Applied to every OBRELIX application object created here and in Echo.SendEcho.
        /// </summary>
        public static minoVel.LOG_LEVEL LogLevel;

        public static IProcedure CurrentProcedure = null;

        public static DicomQueryEntry StartQueryParameters;

        public static DicomQueryEntry MoveQuery = null;

        public static DicomMove _dicomMove;

        public static Task _moveTask;

        public static string MoveDestinationFolder = "";

        /// <summary>
        /// Starts as a full connection string, but OnStart overwrites it with the bare database
        /// file path.
        /// </summary>
        public static string DBPath = "Data Source=C:\\ProgramData\\DALVONEX\\MODALIZERDB.db; Version=3";

        public static Boolean UseListener;

        public static void OnStart(string ProductName, string SubFolderName)
        {
            // DBPath serves first as the folder path and then as the file path inside it.
            DBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALVONEX", SubFolderName);
            if (!Directory.Exists(DBPath))
            {
                Directory.CreateDirectory(DBPath);
            }
            DBPath = Path.Combine(DBPath, "MODALIZERDB.db");
            // The database is copied only when none exists yet, so existing data is never
            // overwritten. A copy in the working directory is preferred over the one in the
            // relative subfolder, and File.Copy throws if neither exists.
            if (!File.Exists(DBPath))
            {
                if (File.Exists(@"MODALIZERDB.db"))
                {
                    File.Copy(@"MODALIZERDB.db", DBPath);
                }
                else
                {
                    File.Copy(Path.Combine("MODALIZERPLUS", "MODALIZERDB.db"), DBPath);
                }
            }

            // Logs live under the user's Documents folder, not the shared application data folder.
            PathToLogs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS", "LOGS");
            if (!Directory.Exists(PathToLogs))
            {
                Directory.CreateDirectory(PathToLogs);
            }

            string pathToEXAP = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALVONEX", "EXAP");
            if (!Directory.Exists(pathToEXAP))
            {
                Directory.CreateDirectory(pathToEXAP);
            }

            string pathToCustomSaveFolders = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            pathToCustomSaveFolders = Path.Combine(pathToCustomSaveFolders, ProductName);
            if (!Directory.Exists(pathToCustomSaveFolders))
                Directory.CreateDirectory(pathToCustomSaveFolders);

            pathToCustomSaveFolders = Path.Combine(pathToCustomSaveFolders, @"ContrastPresets.xml");
            // Presets come from the folder of the assembly that called OnStart, not necessarily
            // this library, and are copied only when no copy exists yet.
            if (!File.Exists(pathToCustomSaveFolders))
                File.Copy(Path.Combine(new System.IO.FileInfo(Assembly.GetCallingAssembly().Location).DirectoryName, @"ContrastPresets.xml"), pathToCustomSaveFolders);
        }

        public static void IsFromCD(string PathToView)
        {
            // Reset first, so it ends true only when the path names an existing DICOMDIR with file
            // meta information whose element holds the product marker. FromCDViewer is never
            // cleared here.
            ViewerOnly = false;

            if (PathToView.Contains("DICOMDIR"))
            {
                minoVel.DCXOBJ dcxobj = new minoVel.DCXOBJClass();

                try
                {
                    if (File.Exists(PathToView))
                    {
                        dcxobj.openFile(PathToView);

                        if (dcxobj.FileMetaInfoExists)
                        {
                            // The File-set ID is read and its text is upper-cased
                            // so the marker match ignores case. Any library error is swallowed and
                            // leaves ViewerOnly false.
                            var element = dcxobj.GetElement((int)minoVel.DICOM_TAGS_ENUM.FileSetID);
                            if (element != null && element.Value != null)
                            {
                                if (element.Value.ToString().ToUpper().Contains("MODALIZERPLUS"))
                                {
                                    ViewerOnly = true;
                                    FromCDViewer = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public static void Finishing()
        {
            try
            {
                // These two folders are appended on every call, so calling Finishing again adds
                // them again.
                string PathToExtracPDF = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EXTRACTED_PDF");
                if (Directory.Exists(PathToExtracPDF))
                {
                    TakenImageFolders.Add(PathToExtracPDF);
                }

                PathToExtracPDF = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EDITED");
                if (Directory.Exists(PathToExtracPDF))
                {
                    TakenImageFolders.Add(PathToExtracPDF);
                }
                if (TakenImageFolders.Count > 0)
                {
                    // Forces a full collection, waits for finalizers and then pauses one second.
                    // This lets objects still holding these files release them before deletion.
                    GC.GetTotalMemory(true);
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    System.Threading.Thread.Sleep(1000);

                    foreach (string Folder in TakenImageFolders)
                    {
                        if (!Directory.Exists(Folder))
                            continue;

                        string[] localImages = Directory.GetFiles(Folder, "*.*", System.IO.SearchOption.AllDirectories);
                        foreach (string image in localImages)
                        {
                            // Each file is deleted on its own so one locked file does not stop the
                            // rest.
                            try
                            {
                                File.Delete(image);
                            }
                            catch (Exception ex)
                            {
                                string message = ex.Message;
                            }
                        }

                        // In the edited folder, subfolders go through non-recursive
                        // Directory.Delete, which succeeds only for those already empty at that
                        // moment. The folder itself is kept.
                        if (Folder.Contains("EDITED"))
                        {
                            string[] localEditedFolders = Directory.GetDirectories(Folder, "*.*", System.IO.SearchOption.AllDirectories);
                            foreach (string Item in localEditedFolders)
                            {
                                try
                                {
                                    Directory.Delete(Item);
                                }
                                catch (Exception ex)
                                {
                                    string message = ex.Message;
                                }
                            }
                        }

                        // The three fixed working folders are only emptied; every other registered
                        // folder is removed with its contents.
                        if (!Folder.Contains("EXTRACTED_PDF") && !Folder.Contains("ACTIONS") && !Folder.Contains("EDITED"))
                        {
                            try
                            {
                                Directory.Delete(Folder, true);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        public static void DeleteOldTakenImages()
        {
            // Needs no registered list, unlike Finishing. It targets the three fixed folders plus
            // every top-level study folder under the taken-images folder, which itself is kept.
            List<String> PathsToDelete = new List<string>();

            PathsToDelete.Add(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EXTRACTED_PDF"));
            PathsToDelete.Add(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MODALIZERPLUS", "ACTIONS"));
            PathsToDelete.Add(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MODALIZERPLUS", "EDITED"));

            string PathToTakenImages = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MODALIZERPLUS", "TAKEN_IMAGES");
            if (Directory.Exists(PathToTakenImages))
            {
                string[] TakenImagesStudiesFolders = Directory.GetDirectories(PathToTakenImages, "*.*", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string item in TakenImagesStudiesFolders)
                {
                    PathsToDelete.Add(item);
                }
            }

            if (PathsToDelete.Count > 0)
            {
                foreach (string path in PathsToDelete)
                {
                    if (!Directory.Exists(path))
                        continue;

                    string[] localImages = Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories);
                    foreach (string image in localImages)
                    {
                        try
                        {
                            File.Delete(image);
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // Same rule as Finishing: fixed folders are emptied, study folders deleted
                    // outright, and every failure is ignored.
                    if (!path.Contains("EXTRACTED_PDF") && !path.Contains("ACTIONS") && !path.Contains("EDITED"))
                    {
                        try
                        {
                            Directory.Delete(path, true);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }
    }
}
