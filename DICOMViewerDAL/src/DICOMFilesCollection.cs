/*
 * Reads DICOM files through OBRELIX, one file at a time, and stores one row per file in an in-memory
 * typed DataTable (tblFiles). It also keeps each presentation-state module it finds and reports
 * every file read to the viewer's observers. LoadFiles and LoadDirectory feed that table, calling
 * each other for folders and DICOMDIR indexes. All of them add into the shared `res` study list
 * until a call with Start true starts a new list. The Get* methods then rebuild Patient, Study,
 * Series, Sequence, ImageFile and ImageThumbnail objects from filtered, sorted DataViews over the
 * same table. Every object they create holds a reference back to this collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using minoVel;
using DICOMCommon;
using System.Globalization;
using Microsoft.Win32;

namespace DICOMViewerDAL
{
    /// <summary>
    /// A single instance owns the file table, the ultrasound region table and the
    /// presentation-module list. Every object it creates receives `this`, so later queries from
    /// those objects read the same table.
    /// </summary>
    public class DICOMFilesCollection
    {
        /// <summary>
        /// Compared against each row's SopClassUID in ReadFilesToDataSet, IsStudyCTMR and
        /// ExtractOpticalDensityInfo. Only the CT value also sets IsCT.
        /// </summary>
        public static string CTSOPClass = "1.2.840.10008.5.1.4.1.1.2";
        public static string MRSOPClass = "1.2.840.10008.5.1.4.1.1.4";

        /// <summary>
        /// Overwritten by every LoadFiles and LoadDirectory call, including the nested ones, so it
        /// holds the folder of the most recent call in a load chain.
        /// </summary>
        private string _OpenedFolder;

        public string OpenedFolder
        {
            get { return _OpenedFolder; }
        }

        public List<DICOMPresentationModule> DICOMPresentationModules
        {
            get { return _DICOMPresentationModules; }
        }

        public ViewerHandler ViewerInteractionsHandler
        {
            get { return _ViewerHandler; }
        }

        /// <summary>
        /// Holds one row per file path read by AddFile. AddFile returns the existing row instead of
        /// adding a second one for the same path. Only RemoveStudy deletes rows.
        /// </summary>
        private DICOMViewerDS.DICOM_FILESDataTable tblFiles = new DICOMViewerDS.DICOM_FILESDataTable();
        /// <summary>
        /// Filled by AddFile when ultrasound regions are available, keyed by each row's FileID. The
        /// same table object is handed to every ImageFile built here.
        /// </summary>
        private DICOMViewerDS.US_REGIONSDataTable tblRegions = new DICOMViewerDS.US_REGIONSDataTable();

        private string _fillPatientID;
        /// <summary>
        /// AddFile appends one module for every file whose modality reads "PR". The list is never
        /// cleared in this class, so modules from earlier loads stay available to
        /// LoadMyPresentations.
        /// </summary>
        private List<DICOMPresentationModule> _DICOMPresentationModules = new List<DICOMPresentationModule>();

        /// <summary>
        /// Accumulates the studies of one load chain. It is reset only when LoadFiles or
        /// LoadDirectory runs with Start true. Nested calls pass Start false so their studies land
        /// in the same list.
        /// </summary>
        private List<Study> res;

        private ViewerHandler _ViewerHandler;
        private int _setId = 0;

        /// <summary>
        /// Creates the ViewerHandler here, so the null checks before NotifyObservers pass for
        /// instances built through this constructor.
        /// </summary>
        public DICOMFilesCollection()
        {
            _fillPatientID = Guid.NewGuid().ToString();
            _ViewerHandler = new ViewerHandler();
        }

        #region save image as text
        /// <summary>
        /// Opens the source with OBRELIX and writes its element dump to DestinationPath.
        /// </summary>
        public void SaveFileAsText(string DestinationPath, string SourcePath)
        {
            DCXOBJ DCX_Obj = new DCXOBJClass();
            DCX_Obj.openFile(SourcePath);
            DCX_Obj.Dump(DestinationPath);
        }

        /// <summary>
        /// Reuses one OBRELIX object for every file. Each dump is named after the source file name
        /// plus ".txt", so "IM0001.dcm" is written as "IM0001.dcm.txt" in DestinationFolder.
        /// </summary>
        public void SaveFilesAsText(string DestinationFolder, List<ImageFile> files)
        {
            DCXOBJ DCX_Obj = new DCXOBJClass();

            foreach (ImageFile item in files)
            {
                DCX_Obj.openFile(item.FilePath);
                DCX_Obj.Dump(Path.Combine(DestinationFolder, (new System.IO.FileInfo(item.FilePath)).Name + ".txt"));
            }
        }
        #endregion

        #region adding files
        /// <summary>
        /// Adds or reuses the row for NewFilePath and wraps its series fields in a Series. The
        /// index is studyInfo.SeriesCount - 1, the highest numeric series number stored by
        /// GetSeriesByStudy, minus one. For example, series numbers 1, 2 and 7 give SeriesCount 7
        /// and index 6.
        /// </summary>
        public Series AddFileToStudy(string NewFilePath, Study studyInfo)
        {
            DICOMViewerDS.DICOM_FILESRow tmpRow = AddFile(NewFilePath);
            return new Series(studyInfo, tmpRow["SeriesNumber"].ToString(), tmpRow["SeriesInstanceUID"].ToString(), tmpRow["Modality"].ToString(), tmpRow["SeriesDescription"].ToString(), studyInfo.SeriesCount - 1, this);
        }

        #endregion

        #region load files by listing
        /// <summary>
        /// Entry point for a list of chosen paths. Start true begins a new study list and sends
        /// StartLoad to observers before anything is read. A lone DICOMDIR path is expanded into
        /// the files it indexes. Any other list is read directly, and folders in it are scanned.
        /// The returned list is the shared `res`.
        /// </summary>
        public List<Study> LoadFiles(bool Start, string[] Files, ref List<HistoryItem> loadedItems)
        {
            if (Start)
            {
                res = new List<Study>();

                if (_ViewerHandler != null)
                {
                    _ViewerHandler.NotifyObservers(null, ViewerAction.StartLoad);
                }
            }
            // Files must hold at least one path, because the folder is always taken from Files[0].
            // That folder also becomes OpenedFolder.
            string Folder = new System.IO.FileInfo(Files[0]).DirectoryName;
            string DICOMDIRPath = Path.Combine(Folder, "DICOMDIR");

            _OpenedFolder = Folder;

            // The DICOMDIR branch is taken only when there is exactly one path and it equals
            // Path.Combine(Folder, "DICOMDIR") as an exact string.
            if (Files.Length == 1 && Files[0] == DICOMDIRPath)
            {
                // If the index lists files, they are read with Start false, keeping `res`. If it
                // lists none, the folder is scanned with CheckDICOMDIR false, so the same empty
                // index cannot send control back here.
                List<string> DicomFiles = LoadDICOMDIR(DICOMDIRPath, Folder);
                if (DicomFiles.Count > 0)
                    return LoadFiles(false, DicomFiles.ToArray(), ref loadedItems);
                else
                    return LoadDirectory(false, Folder, false, ref loadedItems);
            }
            else
            {
                // FilesCounter starts at 1. ReadFilesToDataSet treats the value 1 as "nothing read
                // yet" when deciding whether a folder's result replaces `res`.
                int FilesCounter = 1;
                int count = 0;
                ReadFilesToDataSet("", Files, ref res, ref loadedItems, ref FilesCounter, ref count);
                // Presentation states are linked only after the whole batch is read, so a PR file
                // can match images regardless of where either appears in the list.
                for (int i = res.Count - 1; i >= 0; i--)
                    res[i].LoadMyPresentations(_DICOMPresentationModules);
                return res;
            }
        }

        /// <summary>
        /// Reads each path into the table, records a history item, finds or creates its Study and
        /// notifies observers. Folder is empty when called from LoadFiles and holds the root folder
        /// when called from LoadDirectory. Only in the empty case are directories in the list
        /// scanned. FilesCounter and count are passed by reference so nested calls keep the same
        /// counters.
        /// </summary>
        private void ReadFilesToDataSet(string Folder, string[] listOfFiles, ref List<Study> res, ref List<HistoryItem> loadedItems, ref int FilesCounter, ref int count)
        {
            string seriesInstanceUIDBefore = "";
            int imagesCounter = 1;

            FileInfo fi;
            string file;
            for (int i = 0; i < listOfFiles.Length; i++)
            {
                file = listOfFiles[i];
                // count is checked before each path and incremented after it. Starting from 0, a
                // collection runs before the 11th, 21st, 31st path and so on, and the counter then
                // restarts.
                if (count == 10)
                {
                    GC.Collect();
                    count = 0;
                }

                fi = new System.IO.FileInfo(file);

                // Files named exactly "DICOMDIR" are skipped because indexes are handled by
                // LoadDICOMDIR. Paths that are not existing files fall to the directory branch
                // below.
                if (File.Exists(file) && fi.Name != "DICOMDIR")
                {
                    // For a path already in the table, AddFile returns the existing row. That path
                    // still gets a new history item and a new ReadFile notification.
                    DICOMViewerDS.DICOM_FILESRow tmpRow = AddFile(file);

                    if (tmpRow != null)
                    {
                        // Each successfully read file adds one HistoryItem tagged with the current
                        // _setId.
                        loadedItems.Add(new HistoryItem(tmpRow, HistoryActionType.File, _setId));

                        // The study is looked up only in this load's `res` list. A study left in
                        // the table from an earlier load gets a new Study object when Start reset
                        // the list.
                        Study tmpStudyInfo = IsStudyInTheList(res, tmpRow.StudyInstanceUID);
                        if (tmpStudyInfo == null)
                        {
                            // The Study's patient and study fields come from the first file of
                            // that study read in this load. Later files of the same study do not
                            // change them.
                            tmpStudyInfo = new Study(new Patient(tmpRow.PatientID, tmpRow.PatientName, tmpRow.PatientSex, tmpRow.PatientBirthDate, this), tmpRow.StudyID, tmpRow.StudyInstanceUID, tmpRow.StudyDateTime, tmpRow.AccessionNumber, tmpRow.StudyTime, tmpRow.StudyDescription, tmpRow.InstitutionName, IsStudyCTMR(tmpRow), this);
                            // When the file came from a folder scan, the Study's SourceFolder is
                            // the scanned root folder rather than the subfolder that holds the
                            // file.
                            if (Folder != "")
                                tmpStudyInfo.SourceFolder = Folder;
                            else
                                tmpStudyInfo.SourceFolder = fi.DirectoryName;
                            res.Add(tmpStudyInfo);
                        }

                        string tmpSopClassUID = tmpRow.SopClassUID;
                        if (seriesInstanceUIDBefore != tmpRow.SeriesInstanceUID)
                        {
                            seriesInstanceUIDBefore = tmpRow.SeriesInstanceUID;
                            imagesCounter = 1;
                        }

                        //CT, MR
                        bool _isCTorMR = (tmpSopClassUID == CTSOPClass || tmpSopClassUID == MRSOPClass || tmpRow.Modality == "CT" || tmpRow.Modality == "MR");

                        if (_ViewerHandler != null)
                        {
                            string PatientDisplayString = DICOMFilesCollection.BuildPatientDisplayString(tmpRow.PatientID, tmpRow.PatientName, tmpRow.PatientBirthDate, tmpRow.PatientSex);
                            string StudyDisplayString = DICOMFilesCollection.BuildStudyDisplayString(tmpRow.StudyDateTime, tmpRow.StudyTime, tmpRow.AccessionNumber, tmpRow.StudyDescription);
                            string GroupID = "";
                            // Only CT and MR files get a group key, made by joining three fields
                            // with "*". For example, "1.2.3*ORIGINAL\PRIMARY\AXIAL*1\0\0\0\1\0".
                            // Other files send an empty GroupID.
                            if (_isCTorMR)
                                GroupID = tmpRow.FrameOfReferenceUID + "*" + tmpRow.ImageType + "*" + tmpRow.ImageOrientationPatient;
                            ViewerInfo info = new ViewerInfo(tmpRow.PatientID, PatientDisplayString, tmpRow.StudyInstanceUID, StudyDisplayString, tmpRow.SeriesInstanceUID, tmpRow.SopInstanceUID, _isCTorMR, GroupID, tmpRow.SeriesNumber, tmpRow.Modality);
                            // The Study object rides along in AdditionalInfo so observers can
                            // reach it without another lookup.
                            info.AdditionalInfo = tmpStudyInfo;
                            _ViewerHandler.NotifyObservers(info, ViewerAction.ReadFile);
                        }

                        FilesCounter++;

                        imagesCounter++;
                    }
                }
                else
                {
                    // The directory branch runs only at the top level, which lets LoadFiles take a
                    // mix of files and folders. LoadDirectory adds into the same `res` field and
                    // returns it, or null when the folder held nothing readable.
                    if (Directory.Exists(file) && Folder == "")
                    {
                        List<Study> folderReads = LoadDirectory(false, file, true, ref loadedItems);
                        if (folderReads != null)
                        {
                            // FilesCounter is still 1 only if no earlier path in this list was
                            // read. Only then does the folder's returned list take the place of
                            // res.
                            if (FilesCounter == 1)
                            {
                                res = folderReads;
                            }
                            FilesCounter++;
                        }
                    }
                }
                // Every path counts toward the collection rhythm, including skipped and unreadable
                // ones.
                count++;
            }
        }

        /// <summary>
        /// Builds the patient line shown by the viewer. A birth date in yyyyMMdd form is shown in
        /// the current culture's short date, so "19750412" becomes "4/12/1975" under en-US. A value
        /// that does not parse, including null, is shown as it was read.
        /// </summary>
        public static string BuildPatientDisplayString(string PatientID, string PatientName, string PatientBirthDate, string PatientSex)
        {
            string PatientBirthDateInCorrectFormat = PatientBirthDate;
            try
            {
                PatientBirthDateInCorrectFormat = DateTime.ParseExact(PatientBirthDate, "yyyyMMdd", CultureInfo.InvariantCulture).ToShortDateString();
            }
            catch (Exception)
            {
            }

            // A PatientID read as the text "<null>" is shown as empty. The name and sex appear
            // exactly as stored.
            return PatientName + " | ID: " + (PatientID == "<null>" ? string.Empty : PatientID) + " | Birth Date: " + PatientBirthDateInCorrectFormat + " | Sex: " + PatientSex;
        }

        /// <summary>
        /// Builds the study line shown by the viewer, with the date converted as in
        /// BuildPatientDisplayString and the other fields passed through unchanged.
        /// </summary>
        public static string BuildStudyDisplayString(string StudyDateTime, string StudyTime, string AccessionNumber, string StudyDescription)
        {
            string StudyDateTimeInCorrectFormat = StudyDateTime;
            try
            {
                StudyDateTimeInCorrectFormat = DateTime.ParseExact(StudyDateTime, "yyyyMMdd", CultureInfo.InvariantCulture).ToShortDateString();
            }
            catch (Exception)
            {
            }

            // The time is tried first with six fraction digits and then with three or none.
            // "143025.123" fails the first pattern and becomes "2:30:25 PM" under en-US, and so
            // does "143025". Any other form, such as an empty time, is shown as read.
            string StudyTimeInCorrectFormat = StudyTime;
            try
            {
                StudyTimeInCorrectFormat = DateTime.ParseExact(StudyTime, "HHmmss.ffffff", CultureInfo.InvariantCulture).ToLongTimeString();
            }
            catch (Exception)
            {
                try
                {
                    StudyTimeInCorrectFormat = DateTime.ParseExact(StudyTime, new string[] { "HHmmss.fff", "HHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None).ToLongTimeString();
                }
                catch (Exception)
                {
                }
            }

            return "Accession number: " + AccessionNumber + " | Study date: " + StudyDateTimeInCorrectFormat + " | Study time: " + StudyTimeInCorrectFormat + " | Study description: " + StudyDescription;
        }
        #endregion

        /// <summary>
        /// Loads every file under Folder, including subfolders. When CheckDICOMDIR is true and the
        /// folder has a DICOMDIR, its listed files are read instead. Returns the shared `res` list,
        /// or null when nothing could be listed or no study was produced.
        /// </summary>
        public List<Study> LoadDirectory(bool Start, string Folder, bool CheckDICOMDIR, ref List<HistoryItem> loadedItems)
        {
            if (Start)
            {
                res = new List<Study>();

                if (_ViewerHandler != null)
                {
                    _ViewerHandler.NotifyObservers(null, ViewerAction.StartLoad);
                }
            }

            _OpenedFolder = Folder;

            string DICOMDIRPath = Path.Combine(Folder, "DICOMDIR");
            // Callers pass CheckDICOMDIR false on the fallback path, so an index that lists no
            // files leads to a plain scan and not to another index read.
            if (CheckDICOMDIR && File.Exists(DICOMDIRPath))
            {
                List<string> DicomFiles = LoadDICOMDIR(DICOMDIRPath, Folder);
                if (DicomFiles.Count > 0)
                {
                    return LoadFiles(false, DicomFiles.ToArray(), ref loadedItems);
                }
                else
                {
                    return LoadDirectory(false, Folder, false, ref loadedItems);
                }
            }
            else
            {
                string[] files;
                try
                {
                    // AllDirectories returns every file at any depth. An empty folder, or any
                    // exception while listing (such as a denied subfolder), makes the whole call
                    // return null.
                    files = Directory.GetFiles(Folder, "*.*", System.IO.SearchOption.AllDirectories);
                    if (files.Length == 0)
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                int FilesCounter = 1;
                int count = 1;
                List<string> lst = files.ToList<string>();
                // The list is sorted only when the folder has subfolders. The string comparison is
                // culture-aware and character by character, so "IM10" comes before "IM2".
                if (Directory.GetDirectories(Folder, "*.*").Length > 0)
                    lst.Sort();
                // Passing Folder makes it every new study's SourceFolder and stops
                // ReadFilesToDataSet from treating entries as directories.
                ReadFilesToDataSet(Folder, lst.ToArray(), ref res, ref loadedItems, ref FilesCounter, ref count);

                // res.Count counts every study gathered in the load chain, including ones added
                // before this call when Start was false.
                if (res.Count == 0)
                {
                    return null;
                }
                else
                {
                    // Presentation states are linked for every study in `res`, including ones
                    // linked by an earlier call in the same chain.
                    for (int i = res.Count - 1; i >= 0; i--)
                        res[i].LoadMyPresentations(_DICOMPresentationModules);
                    return res;
                }
            }
        }

        /// <summary>
        /// Searches by StudyInstanceUID from the end of the list and returns null when no study
        /// matches.
        /// </summary>
        private Study IsStudyInTheList(List<Study> studies, string StudyUID)
        {
            for (int i = studies.Count - 1; i >= 0; i--)
            {
                if (studies[i].StudyInstanceUID == StudyUID)
                    return studies[i];
            }
            return null;
        }

        /// <summary>
        /// Walks the DICOMDIR patient, study, series and leaf records through nested OBRELIX
        /// iterators. Each iterator is opened with the IDs read at the level above. Returns the
        /// distinct file paths in walk order. An index with no usable leaf entries gives an empty
        /// list, which callers treat as "scan the folder instead".
        /// </summary>
        public List<string> LoadDICOMDIR(string DDIR, string Folder)
        {
            List<string> res = new List<string>();

            DCXDICOMDIR DicomDir = new DCXDICOMDIRClass();
            DicomDir.Init(DDIR);

            DCXOBJIterator StudyIter = null;
            DCXOBJ StudyElem = null;
            DCXOBJIterator SeriesIter = null;
            DCXOBJ SeriesElem = null;
            DCXOBJIterator SeriesLeafIter = null;
            DCXOBJ SeriesLeafElem = null;
            DCXOBJ PatientElem = null;
            string patientID;
            string studyInstanceUID;
            string seriesInstanceUID;

            DCXOBJIterator Iter = DicomDir.getPatientIterator();
            for (; !(Iter.AtEnd()); Iter.Next())
            {
                PatientElem = Iter.Get();
                // The same "192" test as in AddFile decides how the patient ID is read here. That
                // ID then keys the study iterator.
                bool useUnicode = DCXFunctions.GetElementValueAsString(PatientElem, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");
                patientID = DCXFunctions.GetElementValueAsString(PatientElem, (int)DICOM_TAGS_ENUM.PatientID, useUnicode);

                StudyIter = DicomDir.getStudyIterator(patientID);
                for (; !(StudyIter.AtEnd()); StudyIter.Next())
                {
                    StudyElem = StudyIter.Get();
                    studyInstanceUID = DCXFunctions.GetElementValueAsString(StudyElem, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);

                    SeriesIter = DicomDir.getSeriesIterator(patientID, studyInstanceUID);
                    for (; !(SeriesIter.AtEnd()); SeriesIter.Next())
                    {
                        SeriesElem = SeriesIter.Get();
                        seriesInstanceUID = DCXFunctions.GetElementValueAsString(SeriesElem, (int)DICOM_TAGS_ENUM.SeriesInstanceUID, false);

                        SeriesLeafIter = DicomDir.getSeriesLeafIterator(patientID, studyInstanceUID, seriesInstanceUID);
                        for (; !(SeriesLeafIter.AtEnd()); SeriesLeafIter.Next())
                        {
                            SeriesLeafElem = SeriesLeafIter.Get();
                            // Leaf records with an empty or whitespace-only file reference are
                            // skipped.
                            string dicomFile = DCXFunctions.GetElementValueAsString(SeriesLeafElem, (int)DICOM_TAGS_ENUM.ReferencedFileID, false);
                            if (dicomFile.Trim() != "")
                            {
                                // The referenced path is joined to the folder with the platform
                                // separator, which also replaces the backslashes between its
                                // components. A file that is missing is skipped later, by
                                // ReadFilesToDataSet.
                                string filePath = Folder + System.IO.Path.DirectorySeparatorChar + dicomFile.Replace('\\', System.IO.Path.DirectorySeparatorChar);
                                // If the last three characters are "DCM" in any case, no dot
                                // precedes them and no file has the name as given, they are
                                // rewritten as ".DCM". For example, "IMG\IM1DCM" becomes
                                // "IMG\IM1.DCM" where only that file exists, and "IMG\IM1.DCM" stays.
                                if (filePath.Substring(filePath.Length - 3, 3).ToUpper() == "DCM" && filePath[filePath.Length - 4] != '.' && !File.Exists(filePath))
                                {
                                    filePath = filePath.Substring(0, filePath.Length - 3) + ".DCM";
                                }

                                // res.Contains keeps the first occurrence and its position, at the
                                // cost of a linear scan per entry.
                                if (!res.Contains(filePath))
                                    res.Add(filePath);
                            }
                        }
                    }
                }
            }


            // After the walk, the COM objects still held by these variables are released, together
            // with the DICOMDIR object.
            if (Iter != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(Iter)) System.Runtime.InteropServices.Marshal.ReleaseComObject(Iter);

            if (PatientElem != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(PatientElem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(PatientElem);

            if (SeriesLeafIter != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(SeriesLeafIter)) System.Runtime.InteropServices.Marshal.ReleaseComObject(SeriesLeafIter);

            if (SeriesLeafElem != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(SeriesLeafElem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(SeriesLeafElem);

            if (SeriesIter != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(SeriesIter)) System.Runtime.InteropServices.Marshal.ReleaseComObject(SeriesIter);

            if (SeriesElem != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(SeriesElem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(SeriesElem);

            if (StudyIter != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(StudyIter)) System.Runtime.InteropServices.Marshal.ReleaseComObject(StudyIter);

            if (StudyElem != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(StudyElem)) System.Runtime.InteropServices.Marshal.ReleaseComObject(StudyElem);

            if (DicomDir != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(DicomDir)) System.Runtime.InteropServices.Marshal.ReleaseComObject(DicomDir);

            return res;
        }

        /// <summary>
        /// Returns one Patient per distinct combination of ID, name, sex and birth date. Two rows
        /// that differ in any of these four give two patients. The view is sorted by PatientName
        /// and then read from its last row to its first, so the list comes out in descending name
        /// order.
        /// </summary>
        public List<Patient> GetPatients()
        {
            List<Patient> res = new List<Patient>();

            // The sort is set on the table's shared DefaultView and stays set there after this
            // call.
            tblFiles.DefaultView.Sort = "PatientName";
            System.Data.DataTable dtPatients = tblFiles.DefaultView.ToTable(true, "PatientID", "PatientName", "PatientSex", "PatientBirthDate");

            if (dtPatients != null)
            {
                System.Data.DataRow drPatient;
                for (int i = dtPatients.Rows.Count - 1; i >= 0; i--)
                {
                    drPatient = dtPatients.Rows[i];
                    res.Add(new Patient(drPatient["PatientID"].ToString(), drPatient["PatientName"].ToString(), drPatient["PatientSex"].ToString(), drPatient["PatientBirthDate"].ToString(), this));
                }
            }

            return res;
        }

        public List<Study> GetStudiesByPatient(Patient patInfo)
        {
            List<Study> res = new List<Study>();

            try
            {
                // Quotes in PatientID are doubled for the filter syntax. PatientName needs no
                // doubling because AddFile already replaced every apostrophe with a backtick.
                string FilterRow = "(PatientID = '" + (patInfo.PatientID).Replace("'", "''") + "') AND (PatientName = '" + patInfo.PatientName +
                    "') AND (PatientSex = '" + patInfo.PatientSex + "') AND (PatientBirthDate = '" + patInfo.PatientBirthDate + "')";

                // Distinct UIDs keep the order in which they first appear in the view, so studies
                // come out newest first. This holds because StudyDateTime is stored as yyyyMMdd
                // text, where text order matches date order.
                System.Data.DataView sortView = new System.Data.DataView(tblFiles, FilterRow, "StudyDateTime DESC", System.Data.DataViewRowState.CurrentRows);
                System.Data.DataTable dtStudies = sortView.ToTable(true, "StudyInstanceUID");

                if (dtStudies != null)
                {
                    System.Data.DataRow drStudy;
                    for (int i = 0; i < dtStudies.Rows.Count; i++)
                    {
                        drStudy = dtStudies.Rows[i];

                        System.Data.DataRow[] foundRows;
                        // The first matching file row supplies the study fields, and its file's
                        // directory becomes the SourceFolder.
                        foundRows = tblFiles.Select(FilterRow + " AND (StudyInstanceUID = '" + drStudy["StudyInstanceUID"].ToString() + "')");
                        System.Data.DataRow drRow = foundRows[0];

                        string tmpSopClassUID = drRow["SopClassUID"].ToString();
                        // Rows from Select on the typed table are typed rows, so the cast to
                        // DICOM_FILESRow for IsStudyCTMR succeeds.
                        res.Add(new Study(patInfo, drRow["StudyID"].ToString(), drRow["StudyInstanceUID"].ToString(), drRow["StudyDateTime"].ToString(), drRow["AccessionNumber"].ToString(), drRow["StudyTime"].ToString(), drRow["StudyDescription"].ToString(), drRow["InstitutionName"].ToString(), IsStudyCTMR(drRow as DICOMViewerDS.DICOM_FILESRow), this));
                        res[res.Count - 1].SourceFolder = new System.IO.FileInfo(drRow["FilePath"].ToString()).DirectoryName;
                        res[res.Count - 1].LoadMyPresentations(_DICOMPresentationModules);
                    }
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Returns one Series per distinct combination of UID, number, modality and description,
        /// ordered by the numeric value of SeriesNumber, with numbers that are not integers last.
        /// It also stores in studyInfo.SeriesCount a count that
        /// AddFileToStudy later uses as a series index.
        /// </summary>
        public List<Series> GetSeriesByStudy(Study studyInfo)
        {
            List<Series> res = new List<Series>();

            try
            {
                string FilterRow = "(PatientID = '" + (studyInfo.PatientInfo.PatientID).Replace("'", "''") + "') AND (StudyInstanceUID = '" + studyInfo.StudyInstanceUID + "')";

                System.Data.DataView sortView = new System.Data.DataView(tblFiles, FilterRow, "SeriesNumber", System.Data.DataViewRowState.CurrentRows);
                System.Data.DataTable dtSeries = sortView.ToTable(true, "SeriesInstanceUID", "SeriesNumber", "Modality", "SeriesDescription");

                if (dtSeries != null)
                {
                    System.Data.DataRow[] seriesRows = dtSeries.Rows.Cast<System.Data.DataRow>().OrderBy(r => int.TryParse(r["SeriesNumber"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : int.MaxValue).ToArray();
                    // MaxSeriesNo keeps the highest numeric series number. Each non-numeric or
                    // empty number adds one instead. For example, numbers read in the order "2",
                    // "x", "5" give 2, then 3, then 5. A study whose only number is "0" ends at 1.
                    int MaxSeriesNo = 0;
                    string tmpSeriesNo;
                    int tmpSeriesNoInt;
                    System.Data.DataRow drSeries;
                    for (int i = 0; i < seriesRows.Length; i++)
                    {
                        drSeries = seriesRows[i];
                        tmpSeriesNo = drSeries["SeriesNumber"].ToString();
                        try
                        {
                            tmpSeriesNoInt = Convert.ToInt32(tmpSeriesNo);
                            if (tmpSeriesNoInt > MaxSeriesNo)
                                MaxSeriesNo = tmpSeriesNoInt;
                        }
                        catch (Exception)
                        {
                            MaxSeriesNo++;
                        }
                        // The Series index is its position in this sorted distinct list, not its
                        // series number.
                        res.Add(new Series(studyInfo, tmpSeriesNo, drSeries["SeriesInstanceUID"].ToString(), drSeries["Modality"].ToString(), drSeries["SeriesDescription"].ToString(), i, this));

                        if (MaxSeriesNo == 0)
                            MaxSeriesNo = 1;
                    }

                    studyInfo.SeriesCount = MaxSeriesNo;
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Splits a series into one Sequence per distinct combination of ImageType,
        /// FrameOfReferenceUID and orientation, numbered from 0 in sort order. The orientation text
        /// was normalized in AddFile, so values that differ only in trailing zeros fall into one
        /// sequence.
        /// </summary>
        public List<Sequence> GetSequencesThumbnailsBySeries(Series seriesInfo)
        {
            List<Sequence> res = new List<Sequence>();

            try
            {
                string FilterRow = "(PatientID = '" + (seriesInfo.StudyInfo.PatientInfo.PatientID).Replace("'", "''") +
                     "') AND (StudyInstanceUID = '" + seriesInfo.StudyInfo.StudyInstanceUID +
                    "') AND (SeriesInstanceUID = '" + seriesInfo.SeriesInstanceUID + "')";

                System.Data.DataView sortView = new System.Data.DataView(tblFiles, FilterRow, "ImageType, FrameOfReferenceUID, ImageOrientationPatient", System.Data.DataViewRowState.CurrentRows);
                System.Data.DataTable dtUIDs = sortView.ToTable(true, "ImageType", "FrameOfReferenceUID", "ImageOrientationPatient");

                if (dtUIDs != null)
                {
                    int SeqNo = 0;
                    System.Data.DataRow drUIDs;
                    for (int i = 0; i < dtUIDs.Rows.Count; i++)
                    {
                        drUIDs = dtUIDs.Rows[i];
                        res.Add(new Sequence(seriesInfo, drUIDs["ImageType"].ToString(), drUIDs["FrameOfReferenceUID"].ToString(), drUIDs["ImageOrientationPatient"].ToString(), SeqNo, this));
                        SeqNo++;
                    }
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Builds ImageFile objects for the rows matching FilterRow. Rows start in acquisition date
        /// and time order, and SortImages may replace that with a position, slice or instance
        /// order. ToTable copies the rows in the view's order. A repeated FilePath is added once.
        /// Any exception ends the loop, and the images built so far are returned.
        /// </summary>
        private List<ImageFile> BuildImageListByTableData(string FilterRow, Sequence seq)
        {
            List<ImageFile> res = new List<ImageFile>();

            try
            {
                System.Data.DataView sortView = null;

                sortView = new System.Data.DataView(tblFiles, FilterRow, "AcquisitionDate,AcquisitionTime", System.Data.DataViewRowState.CurrentRows);
                SortImages(sortView);

                System.Data.DataTable dtFiles = sortView.ToTable();

                if (dtFiles != null && dtFiles.Rows.Count > 0)
                {
                    string tmpFilePath;
                    System.Data.DataRow drImages;
                    for (int i = 0; i < dtFiles.Rows.Count; i++)
                    {
                        drImages = dtFiles.Rows[i];
                        tmpFilePath = drImages["FilePath"].ToString();
                        if (!IsImageInList(res, tmpFilePath))
                        {
                            // Presentation modules are attached only when a Sequence is given,
                            // taken from that sequence's study. Otherwise the image gets null.
                            List<DICOMPresentationModule> mods = null;
                            if (seq != null)
                                mods = seq.StudyInfo.DICOMPresentationModules;
                            // The frame number comes from GetRepresentativeFrameNumber and the
                            // pixel spacing from GetPixelSpacing. Both map a DBNull column to 0 or
                            // an empty string, where a direct Convert call would throw.
                            res.Add(new ImageFile(seq, tmpFilePath, Convert.ToInt32(drImages["NumberOfFrames"]), Convert.ToInt32(drImages["Columns"]), Convert.ToInt32(drImages["Rows"]), GetRepresentativeFrameNumber(drImages), drImages["ImageOrientationPatient"].ToString(),
                                    Convert.ToBoolean(drImages["BlackAndWhite"]), Convert.ToBoolean(drImages["IsJPEG"]), Convert.ToBoolean(drImages["IsPDF"]), Convert.ToInt32(drImages["FrameRate"]), drImages["FrameImage"] as byte[], Convert.ToBoolean(drImages["IsVideo"]), Convert.ToBoolean(drImages["IsSR"]), GetPixelSpacing(drImages), Convert.ToBoolean(drImages["IsCT"]), Convert.ToBoolean(drImages["IsECG"]), Convert.ToBoolean(drImages["IsGSPS"]), Convert.ToBoolean(drImages["IsError"])
                                    , drImages["RescaleIntercept"].ToString(), drImages["RescaleSlope"].ToString(), drImages["RescaleType"].ToString(), Convert.ToInt32(drImages["FileID"]), tblRegions, drImages["SeriesInstanceUID"].ToString(), drImages["SopInstanceUID"].ToString(), drImages["SopClassUID"].ToString(), mods, null));
                        }
                    }
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Returns every image of the study in one sorted list, without sequence grouping or
        /// presentation modules.
        /// </summary>
        public List<ImageFile> GetImagesByStudy(Study st)
        {
            string FilterRow = "(PatientID = '" + (st.PatientInfo.PatientID).Replace("'", "''") +
                    "') AND (StudyInstanceUID = '" + st.StudyInstanceUID + "')";

            return BuildImageListByTableData(FilterRow, null);
        }

        /// <summary>
        /// Deletes every row of the study. A row still in Added state leaves the Rows collection as
        /// soon as Delete runs, which is why the loop walks backward. AcceptChanges then commits
        /// the remaining deletions and marks the surviving rows Unchanged.
        /// </summary>
        public void RemoveStudy(string pStudyInstanceUID)
        {
            for (int i = tblFiles.Rows.Count - 1; i >= 0; i--)
            {
                if ((tblFiles.Rows[i] as DICOMViewerDS.DICOM_FILESRow).StudyInstanceUID == pStudyInstanceUID)
                {
                    tblFiles.Rows[i].Delete();
                }
            }
            tblFiles.AcceptChanges();
        }

        /// <summary>
        /// Returns every image of one series without sequence grouping or presentation modules.
        /// </summary>
        public List<ImageFile> GetImagesBySeries(Series ser)
        {
            string FilterRow = "(PatientID = '" + (ser.StudyInfo.PatientInfo.PatientID).Replace("'", "''") +
                    "') AND (StudyInstanceUID = '" + ser.StudyInfo.StudyInstanceUID +
                    "') AND (SeriesInstanceUID = '" + ser.SeriesInstanceUID + "')";

            return BuildImageListByTableData(FilterRow, null);
        }

        /// <summary>
        /// Finds the loaded images a presentation state points to. Patient and Study objects are
        /// built from the module's own fields. References come from the annotation sets, or from
        /// the displayed areas when there are no annotation sets. When neither yields any loaded
        /// image, every series in the module's referenced-series list is tried.
        /// </summary>
        public List<ImageFile> GetImagesByGSPS(DICOMPresentationModule dpm)
        {
            List<ImageFile> res = new List<ImageFile>();
            Patient p = new Patient(dpm.PatientID, dpm.PatientName,
                dpm.PatientSex,
                dpm.PatientBirthDate,
                this);
            Study st = new Study(p, dpm.StudyID, dpm.StudyInstanceUID, dpm.StudyDate, dpm.AccessionNumber, dpm.StudyTime, "", "", false, this);
            int SerIdx = 0;
            if (dpm.GraphicAnnotationModule.AnnotationSets.Count > 0)
            {
                foreach (AnnotationSet set in dpm.GraphicAnnotationModule.AnnotationSets)
                {
                    if (set.ReferencedImages != null)
                    {
                        // Every group gets a Series numbered "1". SerIdx counts only groups that
                        // carry references, so the indexes run without gaps.
                        Series ser = new Series(st, "1", set.ReferencedImages.SeriesInstanceUID, "", "", SerIdx, this);
                        foreach (RelationshipSOPInstance inst in set.ReferencedImages.MyInstances)
                        {
                            ReadGSPSImages(dpm, st, SerIdx, ser, set.ReferencedImages.SeriesInstanceUID, inst.SOPInstanceUID, inst.ReferencedFrameNumber, res);
                        }
                        SerIdx++;
                    }
                }
            }
            else
            {
                if (dpm.GraphicAnnotationModule.DisplayedAreas.Count > 0)
                {
                    foreach (DisplayedArea area in dpm.GraphicAnnotationModule.DisplayedAreas)
                    {
                        if (area.ReferencedImages != null)
                        {
                            Series ser = new Series(st, "1", area.ReferencedImages.SeriesInstanceUID, "", "", SerIdx, this);
                            foreach (RelationshipSOPInstance inst in area.ReferencedImages.MyInstances)
                            {
                                ReadGSPSImages(dpm, st, SerIdx, ser, area.ReferencedImages.SeriesInstanceUID, inst.SOPInstanceUID, inst.ReferencedFrameNumber, res);
                            }
                            SerIdx++;
                        }
                    }
                }
            }

            // The referenced-series fallback has no frame numbers, so "0" is passed for every
            // instance.
            if (res.Count == 0)
            {
                foreach (RelationshipSeries item in dpm.ReferencedSeriesModule.MySeries)
                {
                    Series ser = new Series(st, "1", item.SeriesInstanceUID, "", "", SerIdx, this);
                    foreach (var inst in item.MyInstances)
                    {
                        ReadGSPSImages(dpm, st, SerIdx, ser, item.SeriesInstanceUID, inst.SOPInstanceUID, "0", res);
                    }
                    SerIdx++;
                }
            }


            return res;
        }

        /// <summary>
        /// Looks up one SOP instance of the referenced series and retargets every match to the
        /// synthetic Series and this presentation state.
        /// </summary>
        private void ReadGSPSImages(DICOMPresentationModule dpm, Study st, int SerIdx, Series ser, string ReferencedSeries, string ReferencedSopUID, string ReferencedFrameNumber, List<ImageFile> res)
        {
            // An image that several annotation items name is listed once.
            if (res.Exists(f => f.SOPInstanceUID == ReferencedSopUID && f.MyGSPSInfo.FrameNumber == ReferencedFrameNumber))
                return;
            string FilterRow = "(PatientID = '" + dpm.PatientID.Replace("'", "''") +
                "') AND (StudyInstanceUID = '" + dpm.StudyInstanceUID +
                "') AND (SeriesInstanceUID = '" + ReferencedSeries + "') AND (SopInstanceUID = '" + ReferencedSopUID + "')";

            List<ImageFile> lst = BuildImageListByTableData(FilterRow, null);
            foreach (ImageFile file in lst)
            {
                file.ParentInfo = ser;
                try
                {
                    // The referenced frame is 1-based and RepresentativeFrameNumber is 0-based, so
                    // "3" becomes 2. Text that does not convert leaves the frame set from the row.
                    file.RepresentativeFrameNumber = Convert.ToInt32(ReferencedFrameNumber) - 1;
                }
                catch
                {
                }

                // Each matched image carries only this presentation module, replacing any list it
                // had before.
                file.MyGSPSInfo = new GSPSInfo(dpm.FilePath, dpm.FirstReferencedSeries, ReferencedSopUID, ReferencedFrameNumber);
                file.MyDICOMPresentationModules = new List<DICOMPresentationModule>();
                file.MyDICOMPresentationModules.Add(dpm);
                res.Add(file);
            }
        }

        /// <summary>
        /// Adds a condition for ImageType, FrameOfReferenceUID and orientation, an empty value
        /// matching only rows where that field is empty, so each image falls in one sequence. Each
        /// added piece closes the previous quote.
        /// </summary>
        public List<ImageFile> GetImagesBySequence(Sequence seq)
        {
            string FilterRow = "(PatientID = '" + (seq.SeriesInfo.StudyInfo.PatientInfo.PatientID).Replace("'", "''") +
                "') AND (StudyInstanceUID = '" + seq.SeriesInfo.StudyInfo.StudyInstanceUID +
                "') AND (SeriesInstanceUID = '" + seq.SeriesInfo.SeriesInstanceUID;
            FilterRow += "') AND (ImageType = '" + seq.ImageType;
            FilterRow += "') AND (FrameOfReferenceUID = '" + seq.FrameOfReferenceUID;
            FilterRow += "') AND (ImageOrientationPatient = '" + seq.ImageOrientationPatient;
            FilterRow += "')";

            return BuildImageListByTableData(FilterRow, seq);
        }

        /// <summary>
        /// Uses the same filter, start order and SortImages step as BuildImageListByTableData, so
        /// thumbnails line up with the images of the same series. Rows are not deduplicated by
        /// path, and each thumbnail gets its 0-based position.
        /// </summary>
        public List<ImageThumbnail> GetImagesThumbnailsBySeries(Series seriesInfo)
        {
            List<ImageThumbnail> res = new List<ImageThumbnail>();

            try
            {
                System.Data.DataView sortView = null;

                string FilterRow = "(PatientID = '" + (seriesInfo.StudyInfo.PatientInfo.PatientID).Replace("'", "''") +
                    "') AND (StudyInstanceUID = '" + seriesInfo.StudyInfo.StudyInstanceUID +
                    "') AND (SeriesInstanceUID = '" + seriesInfo.SeriesInstanceUID + "')";

                sortView = new System.Data.DataView(tblFiles, FilterRow, "AcquisitionDate,AcquisitionTime", System.Data.DataViewRowState.CurrentRows);
                SortImages(sortView);

                System.Data.DataTable dtFiles = sortView.ToTable();

                if (dtFiles != null && dtFiles.Rows.Count > 0)
                {
                    int currentSeriesNo = 0;
                    System.Data.DataRow drImages;
                    for (int i = 0; i < dtFiles.Rows.Count; i++)
                    {
                        drImages = dtFiles.Rows[i];
                        res.Add(new ImageThumbnail(seriesInfo, currentSeriesNo, drImages["FilePath"].ToString(), drImages["SopInstanceUID"].ToString(), drImages["InstanceNumber"].ToString(), drImages["ImageComments"].ToString(), this));
                        currentSeriesNo++;
                    }
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Finds the row by FilePath, with quotes doubled, and builds a single ImageFile from the
        /// first match. The representative frame is always 0. PixelSpacing is read with ToString,
        /// so a DBNull column gives an empty string. The list is empty when no row matches or a
        /// conversion throws.
        /// </summary>
        public List<ImageFile> GetOneImage(ImageThumbnail FileInfo)
        {
            List<ImageFile> res = new List<ImageFile>();

            try
            {
                string FilterRow = "FilePath = '" + FileInfo.FilePath.Replace("'", "''") + "'";

                System.Data.DataView sortView = new System.Data.DataView(tblFiles, FilterRow, "", System.Data.DataViewRowState.CurrentRows);
                System.Data.DataTable dtFiles = sortView.ToTable();

                if (dtFiles != null && dtFiles.Rows.Count > 0)
                {
                    System.Data.DataRow drImages;
                    drImages = dtFiles.Rows[0];
                    res.Add(new ImageFile(FileInfo, FileInfo.FilePath, Convert.ToInt32(drImages["NumberOfFrames"]), Convert.ToInt32(drImages["Columns"]), Convert.ToInt32(drImages["Rows"]), 0, drImages["ImageOrientationPatient"].ToString(),
                        Convert.ToBoolean(drImages["BlackAndWhite"]), Convert.ToBoolean(drImages["IsJPEG"]), Convert.ToBoolean(drImages["IsPDF"]), Convert.ToInt32(drImages["FrameRate"]), drImages["FrameImage"] as byte[], Convert.ToBoolean(drImages["IsVideo"]), Convert.ToBoolean(drImages["IsSR"]), drImages["PixelSpacing"].ToString(), Convert.ToBoolean(drImages["IsCT"]), Convert.ToBoolean(drImages["IsECG"]), Convert.ToBoolean(drImages["IsGSPS"]), Convert.ToBoolean(drImages["IsError"])
                        , drImages["RescaleIntercept"].ToString(), drImages["RescaleSlope"].ToString(), drImages["RescaleType"].ToString(), Convert.ToInt32(drImages["FileID"]), tblRegions, drImages["SeriesInstanceUID"].ToString(), drImages["SopInstanceUID"].ToString(), drImages["SopClassUID"].ToString(), FileInfo.SeriesInfo.StudyInfo.DICOMPresentationModules, null));
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Linear scan by exact path text, so the whole dedup step costs n²/2 comparisons for n
        /// rows.
        /// </summary>
        private bool IsImageInList(List<ImageFile> imgs, string FilePath)
        {
            for (int i = imgs.Count - 1; i >= 0; i--)
            {
                if (imgs[i].FilePath == FilePath)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one file into a new table row, or returns the row already stored for that exact
        /// path. Any exception before the row is complete returns null, and no row is added. The
        /// OBRELIX object is always released in the finally block.
        /// </summary>
        private DICOMViewerDS.DICOM_FILESRow AddFile(string FilePath)
        {
            // Checks every stored row on each call, so loading n files takes on the order of n²/2
            // path comparisons.
            for (int i = tblFiles.Rows.Count - 1; i >= 0; i--)
            {
                if ((tblFiles.Rows[i] as DICOMViewerDS.DICOM_FILESRow).FilePath == FilePath)
                {
                    return tblFiles.Rows[i] as DICOMViewerDS.DICOM_FILESRow;
                }
            }

            DCXOBJ dicomObject = new DCXOBJClass();

            try
            {
                if (File.Exists(FilePath))
                {
                    try
                    {
                        // A COM failure in openFile does not end the method. The reads below run
                        // against whatever the object holds.
                        dicomObject.openFile(FilePath);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        dicomObject.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                    }
                }

                // The flag is true when that element's text contains "192". It is then passed to
                // the reads of patient ID, name, study description, institution and image
                // comments.
                bool useUnicode = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("192");

                bool isGSPS = false;
                // A "PR" file is parsed into a presentation module and kept in the shared list. It
                // still gets its own row, marked IsGSPS.
                if (DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.Modality, false) == "PR")
                {
                    DICOMPresentationModule dpm = new DICOMPresentationModule(useUnicode);
                    dpm.FromDICOM(dicomObject);
                    dpm.FilePath = FilePath;
                    _DICOMPresentationModules.Add(dpm);
                    isGSPS = true;
                }

                DICOMViewerDS.DICOM_FILESRow newRow = tblFiles.NewDICOM_FILESRow();
                newRow.FilePath = FilePath;
                newRow.IsError = false;

                newRow.PatientID = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PatientID, useUnicode);
                // Apostrophes become backticks so the name can sit inside the single-quoted filter
                // strings without escaping.
                newRow.PatientName = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PatientName, useUnicode).Replace("'", "`");
                newRow.PatientBirthDate = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PatientBirthDate, false);
                newRow.PatientSex = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PatientSex, false);

                //STUDY
                newRow.StudyID = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.StudyID, false);
                newRow.StudyInstanceUID = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
                // A file without a study UID gets a fresh GUID and is flagged as an error. Two
                // such files therefore always end up in separate studies.
                if (newRow.StudyInstanceUID == string.Empty)
                {
                    newRow.StudyInstanceUID = Guid.NewGuid().ToString();
                    newRow.IsError = true;
                }

                // Both fields start empty because the main-level scan assigns them only when it
                // finds the element. ParseSortingFields reads InstanceNumber again later.
                newRow.InstanceNumber = "";
                newRow.SeriesNumber = "";

                ExtractIdentificationsFromMainLevel(dicomObject, newRow);

                newRow.StudyDateTime = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.StudyDate, false);
                newRow.AccessionNumber = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.AccessionNumber, false);
                newRow.Modality = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.Modality, false);
                newRow.StudyTime = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.StudyTime, false);

                newRow.StudyDescription = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.StudyDescription, useUnicode);
                newRow.InstitutionName = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.InstitutionName, useUnicode);
                newRow.AcquisitionDate = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.AcquisitionDate, false);
                newRow.AcquisitionTime = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.AcquisitionTime, false);
                newRow.SliceLocation = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.SliceLocation, false);

                newRow.ImageOrientationPatient = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.ImageOrientationPatient, false);
                // Shortens the trailing zeros of components that are 0 or 1 so the same orientation
                // written two ways groups as one. For example, "1.0\0.0\0.0\0.0\1.0\0.0" becomes
                // "1\0\0\0\1\0", and "0.05" stays.
                newRow.ImageOrientationPatient = System.Text.RegularExpressions.Regex.Replace(newRow.ImageOrientationPatient, @"(?<=^|\\)(-?[01])\.0+(?=\\|$)", "$1");

                newRow.BlackAndWhite = IsImageBlackAndWhite(DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PhotometricInterpretation, false));

                newRow.ImageType = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.ImageType, false);
                newRow.ImageComments = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.ImageComments, useUnicode);

                newRow.FrameOfReferenceUID = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.FrameOfReferenceUID, false);

                newRow.IsECG = IsImageECG(dicomObject);
                newRow.IsGSPS = isGSPS;
                newRow.IsPDF = IsImagePDF(dicomObject);
                newRow.IsVideo = IsImageVideo(dicomObject);
                newRow.IsSR = IsImageSR(dicomObject);
                newRow.IsJPEG = IsImageJPEG(dicomObject);
                newRow.PixelSpacing = DCXFunctions.GetElementValueAsString(dicomObject, (int)DICOM_TAGS_ENUM.PixelSpacing, false);
                // For JPEG files, the chosen encapsulated frame is copied out and decoded as a
                // bitmap to check that it is valid. Only the raw bytes are kept in FrameImage. If
                // any step throws, IsJPEG is cleared and FrameImage is left unset.
                if (newRow.IsJPEG)
                {
                    try
                    {
                        int nFrame = GetRepresentativeFrameNumber(newRow);
                        int len = dicomObject.GetEncapsulatedFrameLength(nFrame);
                        byte[] buffer = new byte[len];
                        unsafe
                        {
                            // The buffer is pinned so its address stays fixed while the COM call
                            // writes len bytes into it.
                            fixed (byte* p = buffer)
                            {
                                UIntPtr ptr = (UIntPtr)p;
                                dicomObject.GetEncapsulatedFrameData(nFrame, (ulong)ptr, len);
                                MemoryStream ms = new MemoryStream(buffer);
                                System.Drawing.Bitmap MyBitmap = new System.Drawing.Bitmap(ms, false);
                                newRow.FrameImage = buffer;
                                MyBitmap.Dispose();
                                ms.Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        newRow.IsJPEG = false;
                    }
                }

                // ParseSortingFields fills the numeric columns that SortImages uses to order
                // images.
                ParseSortingFields(dicomObject, newRow);

                ExtractNumberOfFrames(dicomObject, newRow);
                ExtractOpticalDensityInfo(dicomObject, newRow);

                // The row becomes visible to every query once it is added. The ultrasound regions
                // are read afterwards, keyed by the row's FileID.
                tblFiles.Rows.Add(newRow);

                if (Functions.USRegionsAvailable)
                    Functions.USRegionsHandler.ReadRegionsToTable(tblRegions, dicomObject, newRow.FileID);

                // The error prefix is added after the row is in the table, so the same row object
                // shows it in later queries.
                if (newRow.IsError)
                    newRow.StudyDescription = "NO UIDs!!!  " + newRow.StudyDescription;

                return newRow;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (dicomObject != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(dicomObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(dicomObject);
            }
        }

        /// <summary>
        /// Scans only the dataset's top-level elements for the series and instance identifiers,
        /// matching them by tag. The SeriesInstanceUID, SopInstanceUID and SopClassUID
        /// fields start empty. When an element is present, its value replaces the starting value.
        /// </summary>
        private void ExtractIdentificationsFromMainLevel(DCXOBJ dicomObject, DICOMViewerDS.DICOM_FILESRow newRow)
        {
            newRow.SopClassUID = "";
            newRow.SopInstanceUID = "";
            newRow.SeriesInstanceUID = "";

            DCXELMIterator Iter = dicomObject.iterator();
            DCXELM Elem = null;
            while (!(Iter.AtEnd()))
            {
                Elem = Iter.Get();
                // Elements with the OB/OW value representation are skipped, so binary values such
                // as pixel data are never converted to strings.
                if (Elem.ValueRepresentation != VR_CODE.VR_CODE_ox)
                {
                    switch (Elem.Tag)
                    {
                        case (int)DICOM_TAGS_ENUM.SeriesInstanceUID:
                            if (Elem.Value != null)
                                newRow.SeriesInstanceUID = Elem.Value.ToString();
                            // A series or instance UID that is present but empty is replaced with
                            // a fresh GUID, and the row is flagged IsError.
                            if (newRow.SeriesInstanceUID == string.Empty)
                            {
                                newRow.SeriesInstanceUID = Guid.NewGuid().ToString();
                                newRow.IsError = true;
                            }
                            break;
                        case (int)DICOM_TAGS_ENUM.SeriesNumber:
                            if (Elem.Value != null)
                                newRow.SeriesNumber = Elem.Value.ToString();
                            break;
                        case (int)DICOM_TAGS_ENUM.SeriesDescription:
                            if (Elem.Value != null)
                                newRow.SeriesDescription = Elem.Value.ToString();
                            break;
                        case (int)DICOM_TAGS_ENUM.SOPInstanceUID:
                            if (Elem.Value != null)
                                newRow.SopInstanceUID = Elem.Value.ToString();
                            if (newRow.SopInstanceUID == string.Empty)
                            {
                                newRow.SopInstanceUID = Guid.NewGuid().ToString();
                                newRow.IsError = true;
                            }
                            break;
                        case (int)DICOM_TAGS_ENUM.InstanceNumber:
                            if (Elem.Value != null)
                                newRow.InstanceNumber = Elem.Value.ToString();
                            break;
                        case (int)DICOM_TAGS_ENUM.SOPClassUID:
                            if (Elem.Value != null)
                                newRow.SopClassUID = Elem.Value.ToString();
                            break;
                        default:
                            break;
                    }
                }
                Iter.Next();
            }

            if (Iter != null)
                if (System.Runtime.InteropServices.Marshal.IsComObject(Iter)) System.Runtime.InteropServices.Marshal.ReleaseComObject(Iter);
        }

        /// <summary>
        /// True only for the two transfer syntaxes listed, read from the file meta information. A
        /// file without meta information is never treated as JPEG.
        /// </summary>
        private bool IsImageJPEG(DCXOBJ ObjImg)
        {
            bool res = false;
            if (ObjImg.FileMetaInfoExists)
            {
                string StrTransferSyntaxUID = DCXFunctions.GetElementValueAsString(ObjImg.FileMetaInfo, (int)DICOM_TAGS_ENUM.TransferSyntaxUID, false);
                res = StrTransferSyntaxUID == "1.2.840.10008.1.2.4.50" || StrTransferSyntaxUID == "1.2.840.10008.1.2.4.51";
            }
            return res;
        }

        /// <summary>
        /// A static cache shared by every instance. It maps each registry key path to the extension
        /// found there, or to an empty string when there is none, so each MIME type reaches the
        /// registry at most once per process.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> MimeTypeToExtension =
            new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// True only for the Encapsulated PDF Storage class whose MIME type maps to an extension
        /// containing "PDF". A missing element or registry problem throws, and the catch returns
        /// false.
        /// </summary>
        private bool IsImagePDF(DCXOBJ ObjImg)
        {
            try
            {
                DCXELM SopClassUIDElem = ObjImg.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                 if ((SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.104.1") //Encapsulated PDF Storage
                {
                    DCXELM MimeTypeOfEncPDF = ObjImg.getElementByTag((int)DICOM_TAGS_ENUM.MIMETypeOfEncapsulatedDocument);
                    string mimeType = (MimeTypeOfEncPDF.Value).ToString(); //MIME
                    // For a MIME value of "application/pdf", the key is MIME\Database\Content
                    // Type\application/pdf under HKEY_CLASSES_ROOT. If its Extension value is
                    // ".pdf", the check below matches.
                    string MIME_DB_KeyPath = String.Format(@"MIME\Database\Content Type\{0}", mimeType); //access the registry with special "paths"


                    string extension;
                    if (!MimeTypeToExtension.TryGetValue(MIME_DB_KeyPath, out extension))
                    {
                        var MIME_DB = Registry.ClassesRoot.OpenSubKey(MIME_DB_KeyPath, false); // get a special "registry key"

                        // GetValue method is extended with "Extension" token value
                        object ext = MIME_DB != null ? MIME_DB.GetValue("Extension", null) : null;
                        // Without a MIME database in the registry (Linux), the PDF type is known by name.
                        extension = ext != null ? ext.ToString() : (mimeType == "application/pdf" ? ".pdf" : string.Empty);

                        MimeTypeToExtension[MIME_DB_KeyPath] = extension;
                    }


                    if (extension.ToUpper().Contains("PDF")) //extension from .GetValue method
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// True only for the four transfer syntaxes listed, read from the file meta information.
        /// Files without meta information are not treated as video.
        /// </summary>
        private bool IsImageVideo(DCXOBJ ObjImg)
        {
            bool res = false;
            if (ObjImg.FileMetaInfoExists)
            {
                string StrTransferSyntaxUID = DCXFunctions.GetElementValueAsString(ObjImg.FileMetaInfo, (int)DICOM_TAGS_ENUM.TransferSyntaxUID, false);
                res = StrTransferSyntaxUID == "1.2.840.10008.1.2.4.100" || StrTransferSyntaxUID == "1.2.840.10008.1.2.4.101" || StrTransferSyntaxUID == "1.2.840.10008.1.2.4.102" || StrTransferSyntaxUID == "1.2.840.10008.1.2.4.103";
            }
            return res;
        }

        /// <summary>
        /// True for the three ECG SOP classes named in the comments. A missing SOP Class element
        /// throws inside the try and gives false.
        /// </summary>
        private bool IsImageECG(DCXOBJ ObjImg)
        {
            try
            {
                DCXELM SopClassUIDElem = ObjImg.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                if ((SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.9.1.1" || //12-lead ECG
                     (SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.9.1.2" || //General ECG
                     (SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.9.1.3")  //Ambulatory ECG
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// True for the three SR SOP classes named in the comments. Failures to read the element
        /// give false, as in IsImageECG.
        /// </summary>
        private bool IsImageSR(DCXOBJ ObjImg)
        {
            try
            {
                DCXELM SopClassUIDElem = ObjImg.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
                if ((SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.88.11" || //Basic Text SR
                     (SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.88.22" || //Enhanced SR
                     (SopClassUIDElem.Value).ToString() == "1.2.840.10008.5.1.4.1.1.88.33")  //Comprehensive SR
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Only the two monochrome photometric interpretations count. Color, palette and empty
        /// values all give false.
        /// </summary>
        private bool IsImageBlackAndWhite(string PhotometricInterpretation)
        {
            return PhotometricInterpretation == "MONOCHROME1" || PhotometricInterpretation == "MONOCHROME2";
        }

        /// <summary>
        /// IsCT is set from the SOP class alone, not from Modality. For a CT file that has
        /// intercept and slope and a non-empty rescale type other than "HU", all three rescale
        /// fields are stored empty. Otherwise the values read are stored. For example, type "OD" is
        /// cleared, an empty type is kept, and " hu" is stored as "HU".
        /// </summary>
        private void ExtractOpticalDensityInfo(DCXOBJ ObjImg, DICOMViewerDS.DICOM_FILESRow newRow)
        {
            newRow.IsCT = false;
            string _RescaleIntercept = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.RescaleIntercept, false);
            string _RescaleSlope = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.RescaleSlope, false);
            string _RescaleType = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.RescaleType, false).ToUpper().Trim();
            if (newRow.SopClassUID == CTSOPClass)
            {
                newRow.IsCT = true;
                if (_RescaleIntercept != "" && _RescaleSlope != "")
                {
                    if (_RescaleType != "")
                    {
                        if (_RescaleType != "HU")
                        {
                            newRow.RescaleIntercept = "";
                            newRow.RescaleSlope = "";
                            newRow.RescaleType = "";
                            return;
                        }
                    }
                }
            }
            newRow.RescaleIntercept = _RescaleIntercept;
            newRow.RescaleSlope = _RescaleSlope;
            newRow.RescaleType = _RescaleType;
        }

        /// <summary>
        /// int.TryParse sets its out value to 0 when it fails. So a missing or unreadable frame
        /// count becomes 1 through the "&gt; 0" test, for example "12" stays 12 and "0" becomes 1.
        /// Frame rate falls back to 25, and columns and rows fall back to 0.
        /// </summary>
        private void ExtractNumberOfFrames(DCXOBJ ObjImg, DICOMViewerDS.DICOM_FILESRow newRow)
        {
            int NumberOfFrames = 1;
            int.TryParse(DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.NumberOfFrames, false), out NumberOfFrames);
            newRow.NumberOfFrames = (NumberOfFrames > 0) ? NumberOfFrames : 1;

            int _FrameRate = 1;
            if (int.TryParse(DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.RecommendedDisplayFrameRate, false), out _FrameRate))
            {
                newRow.FrameRate = _FrameRate;
            }
            else
            {
                newRow.FrameRate = 25;
            }

            int Columns = 1024;
            if (int.TryParse(DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.Columns, false), out Columns))
            {
                newRow.Columns = Columns;
            }
            else
            {
                newRow.Columns = 0;
            }

            int Rows = 768;
            if (int.TryParse(DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.Rows, false), out Rows))
            {
                newRow.Rows = Rows;
            }
            else
            {
                newRow.Rows = 0;
            }


        }

        /// <summary>
        /// The numeric slice location and instance number are filled only when their text is
        /// present. Otherwise those columns keep their starting value. The representative frame
        /// defaults to 0 and is overwritten when the file has one.
        /// </summary>
        private void ParseSortingFields(DCXOBJ ObjImg, DICOMViewerDS.DICOM_FILESRow newRow)
        {
            newRow.SliceLocation = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.SliceLocation, false);
            if (newRow.SliceLocation != string.Empty)
            {
                double SliceLocationDbl = 0;
                double.TryParse(newRow.SliceLocation, NumberStyles.Float, CultureInfo.InvariantCulture, out SliceLocationDbl);
                newRow.SliceLocationDbl = SliceLocationDbl;
            }

            newRow.InstanceNumber = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.InstanceNumber, false);
            if (newRow.InstanceNumber != string.Empty)
            {
                int InstanceNumberInt = 0;
                int.TryParse(newRow.InstanceNumber, out InstanceNumberInt);
                newRow.InstanceNumberInt = InstanceNumberInt;
            }

            newRow.RepresentativeFrameNumber = 0;
            string RepresentativeFrameNumberInFile = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.RepresentativeFrameNumber, false);
            if (RepresentativeFrameNumberInFile != string.Empty)
            {
                int FrameNumber = 0;
                int.TryParse(RepresentativeFrameNumberInFile, out FrameNumber);
                // The file numbers frames from 1, the row from 0.
                newRow.RepresentativeFrameNumber = Math.Max(0, FrameNumber - 1);
            }

            newRow.ImagePositionPatient = DCXFunctions.GetElementValueAsString(ObjImg, (int)DICOM_TAGS_ENUM.ImagePositionPatient, false);
            // Image position is split on backslashes. Fewer than three parts stores 0,0,0. For
            // example, "-120.5\-98.2\45.0" gives X -120.5, Y -98.2 and Z 45.0, and SortImages
            // orders by Z alone.
            string[] splitted = newRow.ImagePositionPatient.Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitted.Length < 3)
            {
                newRow.ImagePositionPatientX = 0;
                newRow.ImagePositionPatientY = 0;
                newRow.ImagePositionPatientZ = 0;
            }
            else
            {
                double tmpDbl = 0;
                double.TryParse(splitted[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tmpDbl);
                newRow.ImagePositionPatientX = tmpDbl;
                tmpDbl = 0;
                double.TryParse(splitted[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tmpDbl);
                newRow.ImagePositionPatientY = tmpDbl;
                tmpDbl = 0;
                double.TryParse(splitted[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tmpDbl);
                newRow.ImagePositionPatientZ = tmpDbl;
            }
        }

        /// <summary>
        /// True when either the SOP class or the Modality text marks CT or MR, so a CT or MR file
        /// with an unexpected SOP class still counts.
        /// </summary>
        private bool IsStudyCTMR(DICOMViewerDS.DICOM_FILESRow tmpRow)
        {
            return (tmpRow.SopClassUID == DICOMViewerDAL.DICOMFilesCollection.CTSOPClass || tmpRow.SopClassUID == DICOMViewerDAL.DICOMFilesCollection.MRSOPClass || tmpRow.Modality == "CT" || tmpRow.Modality == "MR");
        }

        /// <summary>
        /// A DBNull or null column gives frame 0 instead of a conversion error.
        /// </summary>
        private int GetRepresentativeFrameNumber(System.Data.DataRow dr)
        {
            int res = 0;
            if (!(dr["RepresentativeFrameNumber"] is DBNull) && dr["RepresentativeFrameNumber"] != null)
            {
                res = Convert.ToInt32(dr["RepresentativeFrameNumber"]);
            }
            return res;
        }

        /// <summary>
        /// A DBNull or null column gives an empty string instead of the text "".
        /// </summary>
        private string GetPixelSpacing(System.Data.DataRow dr)
        {
            string res = string.Empty;
            if (!(dr["PixelSpacing"] is DBNull) && dr["PixelSpacing"] != null)
            {
                res = dr["PixelSpacing"].ToString();
                return res;
            }
            return res;
        }

        /// <summary>
        /// Picks the first sort key that every row in the view has filled: image position (sorted
        /// by Z), then slice location, then instance number. Each later check runs only when the
        /// earlier key was missing somewhere. For example, three rows where one lacks a position
        /// but all have slice locations sort by SliceLocationDbl. When no key is complete, or
        /// anything throws, the caller's acquisition date and time order stays.
        /// </summary>
        private void SortImages(System.Data.DataView imgsView)
        {
            try
            {
                if (imgsView != null && imgsView.Count > 0)
                {
                    bool _ImagePositionPatient = true;
                    bool _SliceLocation = true;
                    bool _InstanceNumber = true;

                    DICOMViewerDS.DICOM_FILESRow ImageRow;
                    for (int i = imgsView.Count - 1; i >= 0; i--)
                    {
                        ImageRow = (imgsView[i].Row as DICOMViewerDS.DICOM_FILESRow);
                        if (ImageRow.ImagePositionPatient.Trim() == string.Empty)
                        {
                            _ImagePositionPatient = false;
                            break;
                        }
                    }

                    if (!_ImagePositionPatient)
                    {
                        for (int i = imgsView.Count - 1; i >= 0; i--)
                        {
                            ImageRow = (imgsView[i].Row as DICOMViewerDS.DICOM_FILESRow);
                            if (ImageRow.SliceLocation.Trim() == string.Empty)
                            {
                                _SliceLocation = false;
                                break;
                            }
                        }
                    }

                    if (!_ImagePositionPatient && !_SliceLocation)
                    {
                        for (int i = imgsView.Count - 1; i >= 0; i--)
                        {
                            ImageRow = (imgsView[i].Row as DICOMViewerDS.DICOM_FILESRow);
                            if (ImageRow.InstanceNumber.Trim() == string.Empty)
                            {
                                _InstanceNumber = false;
                                break;
                            }
                        }
                    }

                    if (_ImagePositionPatient)
                    {
                        imgsView.Sort = "ImagePositionPatientZ";
                    }
                    else if (_SliceLocation)
                    {
                        imgsView.Sort = "SliceLocationDbl";
                    }
                    else if (_InstanceNumber)
                    {
                        imgsView.Sort = "InstanceNumberInt";
                    }
                }
            }
            catch
            {
            }
        }
    }
}
