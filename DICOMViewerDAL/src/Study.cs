/*
 * Holds one study's descriptive fields and patient link, and sends image and series lookups to the
 * DICOMFilesCollection given at construction. Presentation modules are merged in by patient ID and
 * study UID, skipping any whose file path is already held. Saving measurements builds a
 * presentation module sized to the study's largest image and stamps it with study and patient
 * fields, a new series UID and the next series number. Each measurement then adds itself, and the
 * module is written as a DICOM file. PatientInfo must be set before loading presentations or
 * saving, since both read its fields.
 */
using minoVel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DICOMViewerDAL
{
    public class Study : IGenericDICOMCollection
    {
        #region Members and properties

        public Patient PatientInfo;
        public string StudyID;
        public string StudyInstanceUID;
        public string StudyDateTime;
        public string AccessionNumber;
        public string StudyTime;
        public string StudyDescription;
        public string InstitutionName;
        public StudySources StudySource;
        public string SourceFolder;
        public DICOMCommon.ServerInfo SourceServer = null;
        public bool IsLocalArchivePath = false;
        public bool IsCTorMR;
        /// <summary>
        /// Each save pre-increments this, so the first saved presentation gets series number "2"
        /// and the next gets "3".
        /// </summary>
        public int SeriesCount = 1;
        public List<DICOMPresentationModule> DICOMPresentationModules = new List<DICOMPresentationModule>();
        public List<Measurement> Measurements = new List<Measurement>();
        public List<ChangedDICOMImage> EditedFiles = new List<ChangedDICOMImage>();
        /// <summary>
        /// GetImages, GetChildren and the save all go through this collection, so those calls throw
        /// if it is null.
        /// </summary>
        private DICOMFilesCollection _DAL = null;

        #endregion

        #region Ctors and Dtors

        /// <summary>
        /// Creates a study with empty strings, no patient and IsCTorMR set to true, bound to the
        /// given collection.
        /// </summary>
        public Study(DICOMFilesCollection DAL)
        {
            this.PatientInfo = null;
            this.StudyID = string.Empty;
            this.StudyInstanceUID = string.Empty;
            this.StudyDateTime = string.Empty;
            this.AccessionNumber = string.Empty;
            this.StudyTime = string.Empty;
            this.StudyDescription = string.Empty;
            this.InstitutionName = string.Empty;
            this.IsCTorMR = true;
            this._DAL = DAL;
        }

        public Study(Patient pPatientInfo, string pStudyID, string pStudyInstanceUID, string pStudyDateTime, string pAccessionNumber,
                          string pStudyTime, string pStudyDescription, string pInstitutionName, bool pIsCTorMR, DICOMFilesCollection DAL)
        {
            this.PatientInfo = pPatientInfo;
            this.StudyID = pStudyID;
            this.StudyInstanceUID = pStudyInstanceUID;
            this.StudyDateTime = pStudyDateTime;
            this.AccessionNumber = pAccessionNumber;

            this.StudyTime = pStudyTime;
            this.StudyDescription = pStudyDescription;
            this.InstitutionName = pInstitutionName;
            this.IsCTorMR = pIsCTorMR;
            this._DAL = DAL;
        }

        #endregion

        #region Methods -> smaller than 20 lines

        /// <summary>
        /// A module is added only if IsMyStudy matches this patient's ID and this study's UID and
        /// no held module has the same FilePath. Repeating the call with the same list therefore
        /// adds nothing, and duplicates inside the list are added once.
        /// </summary>
        public void LoadMyPresentations(List<DICOMPresentationModule> DICOMPresentationModules)
        {
            foreach (DICOMPresentationModule item in DICOMPresentationModules)
            {
                if ((item.IsMyStudy(this.PatientInfo.PatientID, this.StudyInstanceUID)) && (!this.PresentationModuleFound(item)))
                    this.DICOMPresentationModules.Add(item);
            }
        }

        /// <summary>
        /// Linear scan by file path alone; modules at different paths count as different even if
        /// their content matches.
        /// </summary>
        private bool PresentationModuleFound(DICOMPresentationModule toCheck)
        {
            foreach (DICOMPresentationModule item in this.DICOMPresentationModules)
            {
                if (item.FilePath == toCheck.FilePath)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Recursively scans SourceFolder and opens only the first file whose full path contains
        /// "GSPS_". It returns that file's SeriesInstanceUID and puts its SeriesNumber in the out
        /// value; each stays an empty string when no such file exists or the tag is absent.
        /// </summary>
        private string CheckForGSPSSeries(out string SeriesNum)
        {
            SeriesNum = "";
            string retVal = "";
            string[] fPath = Directory.GetFiles(SourceFolder, "*.*", SearchOption.AllDirectories);
            if (fPath.Length > 0)
            {
                foreach (string item in fPath)
                {
                    if (item.Contains("GSPS_"))
                    {
                        DCXOBJ DCXObj = new DCXOBJClass();
                        DCXObj.openFile(item);
                        DCXELMIterator m_Iter = DCXObj.iterator();
                        DCXELM element = null;
                        bool foundReference = false;
                        bool foundSNum = false;
                        while (!m_Iter.AtEnd())
                        {
                            element = m_Iter.Get();
                            // Sequence elements are skipped rather than read as values; advancing
                            // before continue keeps the loop from spinning on the same element.
                            if (element.ValueRepresentation == VR_CODE.VR_CODE_SQ)
                            {
                                m_Iter.Next();
                                continue;
                            }

                            if (element.Tag == (int)DICOM_TAGS_ENUM.SeriesInstanceUID)
                            {
                                retVal = element.Value.ToString();
                                foundReference = true;
                            }
                            if (element.Tag == (int)DICOM_TAGS_ENUM.SeriesNumber)
                            {
                                SeriesNum = element.Value.ToString();
                                foundSNum = true;
                            }
                            // Stops once both tags are seen so the rest of the file is not walked.
                            if ((foundSNum) && (foundReference))
                            {
                                break;
                            }
                            m_Iter.Next();
                        }
                        if (m_Iter != null)
                            if (Marshal.IsComObject(m_Iter)) Marshal.ReleaseComObject(m_Iter);
                        // Leaves the file loop, so later matching files are never read.
                        break;
                    }
                }
            }
            return retVal;
        }

        public string SaveMeasurementsAsPresentationModule(string savePath, bool NeedToBuildFileName, bool UseUnicode)
        {
            string origFullFileName = _DAL.OpenedFolder;
            DICOMPresentationModule newPresentation = new DICOMPresentationModule(UseUnicode);

            // The displayed area runs from the origin to the largest column and row counts, each
            // taken separately. For images of 512x256 and 256x1024 (columns x rows), it reaches
            // (512, 1024); with no images it is (0, 0).
            float maxX = 0;
            float maxY = 0;
            foreach (ImageFile item in this.GetImages())
            {
                if (item.Columns > maxX)
                    maxX = item.Columns;
                if (item.Rows > maxY)
                    maxY = item.Rows;
            }
            newPresentation.AddDisplaydArea(new PointF(0, 0), new PointF(maxX, maxY));


            DCXOBJ toSave = new DCXOBJClass();
            newPresentation.StudyInstanceUID = this.StudyInstanceUID;
            newPresentation.StudyID = this.StudyID;
            newPresentation.StudyDate = StudyDateTime;
            newPresentation.StudyTime = StudyTime;
            newPresentation.AccessionNumber = AccessionNumber;
            newPresentation.PatientID = PatientInfo.PatientID;
            newPresentation.PatientBirthDate = PatientInfo.PatientBirthDate;
            newPresentation.PatientName = PatientInfo.PatientName;
            newPresentation.PatientSex = PatientInfo.PatientSex;
            // A fresh UID gives each saved presentation its own series; the generator's COM
            // reference is released right after use.
            DCXUID UIDGenerator = new DCXUIDClass();
            newPresentation.SeriesInstanceUID = UIDGenerator.CreateUID(UID_TYPE.UID_TYPE_INSTANCE);
            if (Marshal.IsComObject(UIDGenerator)) Marshal.ReleaseComObject(UIDGenerator);
            newPresentation.SeriesNumber = (++this.SeriesCount).ToString();
            // Each measurement writes its content into the module, which must finish before
            // ToDICOM copies the module into toSave.
            foreach (Measurement item in Measurements)
            {
                item.CreateMyPresentation(newPresentation);
            }

            // The SOPInstanceUID used for the file name is read back from toSave, so this
            // conversion must come first.
            newPresentation.ToDICOM(toSave);

            // Saving the presentation state to file
            string writeToFileName = savePath != "" ? savePath : this.SourceFolder;
            // An empty savePath falls back to SourceFolder. For local-archive studies, the file
            // goes into a subfolder named after the new series UID, which is created if missing.
            if (IsLocalArchivePath)
            {
                writeToFileName = Path.Combine(writeToFileName, newPresentation.SeriesInstanceUID);
                if (!Directory.Exists(writeToFileName))
                {
                    Directory.CreateDirectory(writeToFileName);
                }
            }
            // With a built name, folder "out" becomes "out\GSPS_<SOP instance UID>.dcm", the
            // prefix that CheckForGSPSSeries looks for. Without it, the target path itself is the
            // file name, so the caller must pass a full file path.
            if (NeedToBuildFileName)
                writeToFileName = Path.Combine(writeToFileName, "GSPS_" + DICOMCommon.DCXFunctions.GetElementValueAsString(toSave, (int)DICOM_TAGS_ENUM.SOPInstanceUID, false) + ".dcm");
            toSave.saveFile(writeToFileName);
            if (Marshal.IsComObject(toSave)) Marshal.ReleaseComObject(toSave);
            return writeToFileName;
        }
        /// <summary>
        /// Get all the images in this study
        /// </summary>
        /// <returns>A list of all 'ImageFile' objects in this study</returns>
        public List<ImageFile> GetImages()
        {
            // The study keeps no image list of its own; the collection selects images for this
            // study on every call.
            return _DAL.GetImagesByStudy(this);
        }

        /// <summary>
        /// Get the string to display of a study
        /// </summary>
        /// <returns>A string to display in a TreeView object</returns>
        public string GetDisplayText()
        {
            // The text is built from date, time, accession number and description; InstitutionName
            // is not part of it.
            return DICOMFilesCollection.BuildStudyDisplayString(this.StudyDateTime, this.StudyTime, this.AccessionNumber, this.StudyDescription);
        }
        /// <summary>
        /// Equal only when the patients match and both StudyID and StudyInstanceUID match; this
        /// study's PatientInfo and toSt must be non-null.
        /// </summary>
        public bool EqualTo(Study toSt)
        {
            return (this.PatientInfo.EqualTo(toSt.PatientInfo) && this.StudyID == toSt.StudyID && this.StudyInstanceUID == toSt.StudyInstanceUID);
        }
        #endregion

        #region IGenericDICOMCollection Members

        public List<IThumbnail> GetChildren()
        {
            // OfType keeps only the series entries that implement IThumbnail and drops nulls.
            return _DAL.GetSeriesByStudy(this).OfType<IThumbnail>().ToList();
        }

        #endregion

    }
}
