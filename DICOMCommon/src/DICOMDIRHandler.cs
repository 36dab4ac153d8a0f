/*
 * Prepares a folder of DICOM files for a DICOMDIR: it scans and summarises the folder per patient,
 * renames files into a PTnnn/STnnn/SEnnn/IMGnnnnn tree, writes the DICOMDIR and copies a viewer
 * alongside. BuildBins reuses DICOMBinsCollection and folds its bins into one PatientFolderInfo
 * per patient name. RebuildFolder walks the source tree recursively and resolves each file to a
 * PatientDest, StudyDest and SeriesDest. These come from find-or-create lists keyed on Patient ID,
 * Study Instance UID and Series Instance UID, where list position fixes the folder number and
 * SeriesDest hands out image names. A missing Patient ID aborts the rebuild with an exception,
 * while other per-file failures skip the file.
 */
using System;
using System.Collections.Generic;
using minoVel;
using System.IO;
using System.Runtime.InteropServices; // alloc memory 

namespace DICOMCommon
{
    #region patients, studies, series    

    /// <summary>
    /// Destination node for one Patient ID; its folder name comes from its position in the patient
    /// list.
    /// </summary>
    public class PatientDest
    {
        public String PatientID;
        public String PatientFolder;
        public String PatientPath;
        public List<StudyDest> Studies;

        public PatientDest(int Count, String pPatientID, String DestFolder)
        {

            Studies = new List<StudyDest>();

            PatientID = pPatientID;
            // "000" sets a minimum width, so position 7 gives "PT007" and position 1000 gives
            // "PT1000".
            PatientFolder = "PT" + Count.ToString("000");
            PatientPath = Path.Combine(DestFolder, PatientFolder);

        }
        /// <summary>
        /// Find-or-create by exact Study Instance UID string: returns the existing entry or appends
        /// one numbered Count+1, so the first study is ST001. DestFldr is the patient's path, as
        /// RenameFiles passes it.
        /// </summary>
        public StudyDest FindStudyInDestList(String ToFind,String DestFldr)
        {

            for (int i = 0; i < Studies.Count; i++)
            {
                if (Studies[i].StudyID == ToFind)
                {
                    return Studies[i];
                }
            }

            Studies.Add(new StudyDest(Studies.Count+1,ToFind,DestFldr));
            return Studies[Studies.Count - 1];

        }

    }
    public class StudyDest
    {
        public String StudyID;
        public String StudyFolder;
        public String StudyPath;

        public List<SeriesDest> Series;

        public StudyDest(int Count, String pStudyID,String DestFolder)
        {

            Series = new List<SeriesDest>();

            StudyID = pStudyID;
            StudyFolder = "ST" + Count.ToString("000");
            StudyPath = Path.Combine(DestFolder, StudyFolder);

        }
        /// <summary>
        /// Same find-or-create rule as for studies, numbering series SE001, SE002 and so on in
        /// order of first appearance within the study.
        /// </summary>
        public SeriesDest FindSeriesInDestList(String ToFind,String DestFldr)
        {

            for (int i = 0; i < Series.Count; i++)
            {
                if (Series[i].SeriesID == ToFind)
                {
                    return Series[i];
                }
            }

            Series.Add(new SeriesDest(Series.Count + 1, ToFind,DestFldr));
            return Series[Series.Count - 1];

        }

    }

    public class SeriesDest
    {
        public String SeriesID;
        public String SeriesFolder;
        public String SeriesPath;
        /// <summary>
        /// Number of image names issued so far; starts at 0.
        /// </summary>
        private int ImgCounter;

        public SeriesDest(int Count, String pSeriesID, String DestFolder)
        {

            ImgCounter = 0;

            SeriesID = pSeriesID;
            SeriesFolder = "SE" + Count.ToString("000");
            SeriesPath = Path.Combine(DestFolder, SeriesFolder);

        }

        /// <summary>
        /// Increments before formatting, so the first call returns "IMG00001" and the second
        /// "IMG00002". Each call uses up a number even if the file operation that uses the name
        /// fails.
        /// </summary>
        public String GetNextImageName()
        {
            ImgCounter++;
            return "IMG" + ImgCounter.ToString("00000");

        }

    }

    #endregion

    #region PatientFolderInfo

    /// <summary>
    /// Summary of one patient for display: name, ID, distinct study and series UIDs, and the image
    /// count summed over all of that patient's bins.
    /// </summary>
    public class PatientFolderInfo
    {

        private List<String> _ListOfStudies;
        private List<String> _ListOfSeries;

        private String _PatientName;
        private String _PatientID;
        private int _NumberOfImages;

        public List<String> ListOfStudies
        {
            get { return _ListOfStudies;}
            set { _ListOfStudies = value;}
        }
        public List<String> ListOfSeries
        {
            get { return _ListOfSeries;}
            set { _ListOfSeries = value; }
        }
        public String Patient_Name
        {
            get {return _PatientName;}
            set {_PatientName = value; }
        }
        public String Patient_ID
        {
            get {return _PatientID; }
            set {_PatientID = value;}
        }

        public int NumberOfStudies
        {
            get { return _ListOfStudies.Count; }
        }
        public int NumberOfSeries
        {
            get { return _ListOfSeries.Count; }
        }
        public int NumberOfImages
        {
            get { return _NumberOfImages; }
            set { _NumberOfImages = value; }
        }

        /// <summary>
        /// Seeds the summary from the patient's first bin: its file count and its study and series
        /// UIDs.
        /// </summary>
        public PatientFolderInfo(DICOMBin bin)
        {

            _PatientName = bin.Patient_Name;
            _PatientID = bin.Patient_ID;
            _NumberOfImages = bin.Files_Count;

            _ListOfStudies = new List<string>();            _ListOfStudies.Add(bin.Study_Instance_UID);
            _ListOfSeries = new List<string>();             _ListOfSeries.Add(bin.Series_Instance_UID);

        }

        /// <summary>
        /// Adds current study Instance UID 
        /// </summary>
        /// <param name="StudyUID"></param>
        /// <returns></returns>
        public bool FindStudyInList(String StudyUID)
        {

            // Returns true if the UID is already listed; otherwise appends it and returns false,
            // so the call also records new studies.
            foreach (String currID in _ListOfStudies)
            {
                if (currID == StudyUID)
                {
                    return true;
                }
            }

            _ListOfStudies.Add(StudyUID);
            return false;

        }
        /// <summary>
        /// Same add-if-missing rule, applied to series UIDs.
        /// </summary>
        public bool FindSeriesInList(String SeriesUID)
        {

            foreach (String currID in _ListOfSeries)
            {
                if (currID == SeriesUID)
                {
                    return true;
                }
            }

            _ListOfSeries.Add(SeriesUID);
            return false;

        }

    }

    #endregion    

    /// <summary>
    /// Entry point for scanning, rebuilding and finishing a DICOMDIR folder; holds the bins of the
    /// last scan and the patient summary built from them.
    /// </summary>
    public class DICOMDIRHandler
    {

        private DICOMBinsCollection _bins;
        private List<PatientFolderInfo> _PatientFolderInfoList;
        public List<PatientFolderInfo> PatientFolderInfoList
        {
            get { return _PatientFolderInfoList; }
        }

        public DICOMDIRHandler()
        {
            _bins = new DICOMBinsCollection();
            _PatientFolderInfoList = new List<PatientFolderInfo>();
        }

        /// <summary>
        /// Scan folder and Build PatientFolderInfoList
        /// </summary>
        /// <param name="SrcFolder"></param>
        public void BuildBins(String SrcFolder)
        {

            // Both the bins and the summary are cleared, so each call reflects only SrcFolder.
            _bins.Clear();
            _bins.HandleFolder(SrcFolder);

            _PatientFolderInfoList.Clear();

            PatientFolderInfo currPFI = null;

            // Build PatientFolderInfoList
            foreach (DICOMBin bin in _bins.Bins)
            {

                // Patients are grouped by name, not by ID, so two IDs under one name share one
                // summary.
                currPFI = FindPatientInList(bin.Patient_Name);
                
                if (currPFI == null)
                {
                    // The first bin of a new patient already seeds its study, series and image
                    // count, so those are only added in the else branch.
                    currPFI = new PatientFolderInfo(bin);
                    _PatientFolderInfoList.Add(currPFI);
                }
                else
                {
                    currPFI.FindStudyInList(bin.Study_Instance_UID);
                    currPFI.FindSeriesInList(bin.Series_Instance_UID);
                    currPFI.NumberOfImages += bin.Files_Count;
                }

            }

        }
        private PatientFolderInfo FindPatientInList(String PatName)
        {

            foreach (PatientFolderInfo pfi in _PatientFolderInfoList)
            {

                if (pfi.Patient_Name == PatName)
                {
                    return pfi;
                }

            }
            return null;

        }

        /// <summary>
        /// rename all dcm files in given folder - new name PT001ST001SE001IMG00001
        /// </summary>
        /// <param name="SrcFldr"></param>
        /// <param name="DestFldr"></param>
        public void RebuildFolder(String SrcFldr,String DestFldr)
        {

            // A fresh list per call, so numbering restarts at PT001 for each rebuild.
            List<PatientDest> TempListToBuild = new List<PatientDest>();

            // Copies when source and destination differ, and moves when they are the same path
            // string; after a move, folders left empty are removed. Paths are compared as strings,
            // so two spellings of one folder count as different and the files are copied.
            RenameFiles(SrcFldr,DestFldr,TempListToBuild,(SrcFldr != DestFldr));

            if (SrcFldr == DestFldr)
            {
                DeleteEmptyFolders(SrcFldr);
            }
        }
        private void RenameFiles(String SrcFldr,String DestFldr,List<PatientDest> ListOfPatients,bool CopyFiles)
        {

            // Both lists are captured before any file is handled, so destination folders created
            // inside SrcFldr during this call are not revisited by the recursion below.
            String[] files = Directory.GetFiles(SrcFldr);
            String[] Folders = Directory.GetDirectories(SrcFldr);
            DCXOBJ obj = null;
            DCXELM el = null;
            PatientDest currPatient = null;
            StudyDest currStudy = null;
            SeriesDest currSeries = null;

            foreach (String fn in files)
            {
                if (Path.GetFileName(fn) == "DICOMDIR")
                { continue; }
                try
                {
                
                    // this file is DCM
                    obj = new DCXOBJClass();
                    // A file the library cannot open throws here; the outer catch drops that
                    // exception, so the file is skipped.
                    obj.openFile(fn);

                    // patient 
                    try
                    {
                        #region patient folder
                        // A missing Patient ID, or any other failure at the patient stage, is
                        // turned into the fixed message below. The outer catch recognises that
                        // message and rethrows it, which stops the rebuild.
                        el = obj.getElementByTag((int)DICOM_TAGS_ENUM.PatientID);
                        // Patients are keyed on the Patient ID value, so folder numbers follow the
                        // order in which new IDs are met.
                        currPatient = FindPatientInDestList(ListOfPatients, el.Value.ToString(), DestFldr);
                        if (!Directory.Exists(currPatient.PatientPath))
                        {
                            Directory.CreateDirectory(currPatient.PatientPath);
                        }
                        #endregion
                        // Failures at the study or series stage are caught by the empty handlers
                        // below, so the file stays where it is and processing continues.
                        try
                        {

                            #region study folder
                            el = obj.getElementByTag((int)DICOM_TAGS_ENUM.StudyInstanceUID);
                            currStudy = currPatient.FindStudyInDestList(el.Value.ToString(),currPatient.PatientPath);
                            if (!Directory.Exists(currStudy.StudyPath))
                            {
                                Directory.CreateDirectory(currStudy.StudyPath);
                            }
                            #endregion
                            try
                            {
                                #region Series folder
                                // Takes the series UID from the object's own element list. An
                                // empty result still gets a series folder, which all such files of
                                // the study share.
                                String ser = GetMainLevelSeriesInstanceUID(obj);
                                currSeries = currStudy.FindSeriesInDestList(ser, currStudy.StudyPath);
                                if (!Directory.Exists(currSeries.SeriesPath))
                                {
                                    Directory.CreateDirectory(currSeries.SeriesPath);
                                }

                                #endregion
                                if (CopyFiles)
                                {
                                    // Copy overwrites an existing file of the same name.
                                    File.Copy(fn, Path.Combine(currSeries.SeriesPath, currSeries.GetNextImageName()),true);                                    
                                }
                                else
                                {
                                    // Move throws if the target already exists. That exception is
                                    // caught at the series stage, so the file stays in place.
                                    File.Move(fn, Path.Combine(currSeries.SeriesPath, currSeries.GetNextImageName()));
                                }
                            }
                            catch (Exception) { }
                        }
                        catch (Exception) { }
                    }
                    catch (Exception)
                    {
                        throw new Exception("Patient ID doesn't exist in DICOM files!!!");
                    }


                }
                catch (Exception Exp)
                {
                    // Only the patient-ID failure is passed on, identified by its message text;
                    // all other exceptions for this file are dropped.
                    if (Exp.Message == "Patient ID doesn't exist in DICOM files!!!")
                    {
                        throw new Exception("Patient ID doesn't exist in DICOM files!!!");
                    }
                }

            }

            #region Folders

            // The recursion shares ListOfPatients, so numbering continues across subfolders. Files
            // of one patient spread over different folders land in the same PT folder.
            foreach (String fldr in Folders)
            {

                RenameFiles(fldr, DestFldr,ListOfPatients,CopyFiles);

            }

            #endregion

        }        
        /// <summary>
        /// Walks the object's elements with its iterator and returns the value of the first one
        /// tagged Series Instance UID, or an empty string if none is found.
        /// </summary>
        private String GetMainLevelSeriesInstanceUID(DCXOBJ obj)
        {

            DCXELMIterator it = obj.iterator();
            DCXELM el = null;

            while (!it.AtEnd())
            {
                el = it.Get();
                if (el.Tag == (int)DICOM_TAGS_ENUM.SeriesInstanceUID)
                {
                    return el.Value.ToString();
                }
                it.Next();
            }
            return "";
        }
        /// <summary>
        /// Find-or-create by exact Patient ID, numbering new patients Count+1.
        /// </summary>
        private PatientDest FindPatientInDestList(List<PatientDest> ListToScan,String ToFind,String DestFldr)
        {

            for (int i = 0; i < ListToScan.Count; i++)
            {
                if (ListToScan[i].PatientID == ToFind)
                {
                    return ListToScan[i];
                }
            }

            ListToScan.Add(new PatientDest(ListToScan.Count + 1, ToFind,DestFldr));
            return ListToScan[ListToScan.Count - 1];


        }

        /// <summary>
        /// Check folders if they are empty and delete them for better folder for DICOM dir
        /// </summary>
        /// <param name="SrcFldr"></param>
        private void DeleteEmptyFolders(String SrcFldr)
        {

            // Only direct subfolders of SrcFldr are examined; SrcFldr itself is never deleted.
            DirectoryInfo[] dirs = new DirectoryInfo(SrcFldr).GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                // A subfolder is removed with everything under it only when no file exists
                // anywhere beneath it.
                if (dir.GetFiles("*.*", SearchOption.AllDirectories).Length == 0)
                {
                    dir.Delete(true);
                }                       
            }
        }

        /// <summary>
        /// Creates dicomdir file in source folder
        /// </summary>
        /// <param name="SourceFolder"></param>
        public static void CreateDICOMDIR(String SourceFolder)
        {

            DCXDICOMDIR dDir = new DCXDICOMDIRClass();

            // The library does both the scan and the writing of the DICOMDIR, using its default
            // application profile and a fixed identifier string.
            dDir.ScanAndCreate(SourceFolder, minoVel.APPLICATION_PROFILE.AP_DEFAULT, "RZ MODALIZERPLUS", false);

        }

        /// <summary>
        /// Copy Viewer to any destination
        /// </summary>
        /// <param name="SrcDir"></param>
        /// <param name="DestDir"></param>
        public static void CopyViewerToDestination(String SrcDir, String DestDir)
        {
            // Every file except the viewer executable goes into a MODALIZERPLUS subfolder of
            // DestDir, created here if needed.
            String DestSubFldr = DestDir + Path.DirectorySeparatorChar + "MODALIZERPLUS" + Path.DirectorySeparatorChar;
            if (!Directory.Exists(DestSubFldr))
            {
                Directory.CreateDirectory(DestSubFldr);
            }

            // Only top-level files are copied; subfolders of SrcDir are not.
            String[] allFiles = Directory.GetFiles(SrcDir, "*.*", SearchOption.TopDirectoryOnly);

            foreach (String fn in allFiles)
            {

                try
                {

                    // These tests use Contains on the full path, so a directory name holding
                    // ".log" or "DICOMViewer.exe" also affects the decision.
                    if (!fn.Contains(".log"))
                    {
                        // The executable goes to DestDir itself. Its .config file matches both
                        // tests and is copied nowhere.
                        if (fn.Contains("DICOMViewer.exe"))
                        {
                            if (!fn.Contains(".config"))
                            {
                                File.Copy(fn, DestDir + Path.DirectorySeparatorChar + new FileInfo(fn).Name, true);
                            }
                        }
                        else
                        {
                            File.Copy(fn, DestSubFldr + new FileInfo(fn).Name, true);
                        }
                    }
                }
                catch (Exception)
                {
                    // The first failure stops the loop and is reported as a locked file whatever
                    // its cause; files already copied stay in place.
                    throw new Exception("File " + fn + " is locked and can not be copied");
                }

            }
        }
    }
}
