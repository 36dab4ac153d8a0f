/*
 * Models a DICOM patient, series, sequence and image-thumbnail hierarchy as plain field holders
 * that hand every image, child and study lookup to the DICOMFilesCollection passed into their
 * constructors. Series, Sequence and ImageThumbnail derive from GenericDICOM, which carries the
 * owning Study and that collection, and implement IThumbnail so a viewer can treat them alike
 * through display text, equality, a position index and an image list. Series.GetChildren is where
 * the tree branches: CT or MR series expand into sequences, other series into single images.
 * Equality walks upward, so a sequence or image matches another only if their study and series
 * also match. Patient stands apart and reaches its studies through its own collection reference.
 */
using System.Collections.Generic;
using DICOMCommon;
using System.Data.SqlClient;
using minoVel;
using DICOMViewerDAL;
using System.Linq;

namespace DICOMViewerDAL
{
    /// <summary>
    /// A series node whose children are either Sequence or ImageThumbnail items, depending on what
    /// GetChildren finds in its images.
    /// </summary>
    public class Series : GenericDICOM, IGenericDICOMCollection, IThumbnail
    {
        #region Fields (4) 

        public string SeriesNumber;
        public string SeriesInstanceUID;
        public string Modality;
        public string SeriesDescription;

        /// <summary>
        /// The position reported by GetThumbnailIndex, supplied by whoever builds the series.
        /// </summary>
        private int _SeriesIndex;

        #endregion Fields 

        #region Constructors (2) 

        public Series(DICOMFilesCollection DAL)
            : base(DAL)
        {
            SeriesNumber = string.Empty;
            SeriesInstanceUID = string.Empty;
            Modality = string.Empty;
            SeriesDescription = string.Empty;
            _SeriesIndex = 0;
        }
        public Series(Study pStudyInfo, string pSeriesNumber, string pSeriesInstanceUID, string pModality, string pSeriesDescription, int pSeriesIndex, DICOMFilesCollection DAL)
            : base(pStudyInfo, DAL)
        {
            SeriesNumber = pSeriesNumber;
            SeriesInstanceUID = pSeriesInstanceUID;
            Modality = pModality;
            SeriesDescription = pSeriesDescription;
            _SeriesIndex = pSeriesIndex;
            _DAL = DAL;
        }

        #endregion Constructors 

        #region Methods (6) 

        // Public Methods (6) 

        public string GetDisplayText()
        {
            return SeriesDescription + " * Modality: " + Modality + " * Series number: " + SeriesNumber;
        }
        /// <summary>
        /// Identity is the study plus modality, instance UID and number. Description is left out,
        /// so two series that differ only in description compare equal. Any non-Series argument,
        /// null included, yields false.
        /// </summary>
        public bool EqualTo(IThumbnail toObj)
        {
            Series toSerie = toObj as Series;
            if (toSerie == null) return false;
            return StudyInfo.EqualTo(toSerie.StudyInfo) && Modality == toSerie.Modality &&
                SeriesInstanceUID == toSerie.SeriesInstanceUID &&
                SeriesNumber == toSerie.SeriesNumber;
        }
        /// <summary>
        /// Loads the full image list just to inspect the first image's SOP class. Returns null
        /// rather than an empty list when the series has no images, so callers must check for null.
        /// </summary>
        public List<IThumbnail> GetChildren()
        {
            List<ImageFile> images = GetImages();
            if (images.Count > 0)
            {
                string InternalClass = images[0].SOPClassUID;
                // A series counts as volumetric if the first image has the CT or MR SOP class, or
                // if the Modality string is exactly "CT" or "MR". For example, Modality "CT" with
                // an unrelated first-image class still takes the sequence branch.
                bool lIsCTStudy = InternalClass == DICOMFilesCollection.CTSOPClass || InternalClass == DICOMFilesCollection.MRSOPClass || Modality == "CT" || Modality == "MR";
                if (lIsCTStudy)
                {
                    // return the sequence thumbnails
                    return _DAL.GetSequencesThumbnailsBySeries(this).OfType<IThumbnail>().ToList();
                }
                else
                {
                    // All other modalities list one thumbnail per image. OfType converts the typed
                    // list to IThumbnail and drops any null entries.
                    return _DAL.GetImagesThumbnailsBySeries(this).OfType<IThumbnail>().ToList();
                }
            }
            return null;
        }
        public GenericDICOM GetMyInfo()
        {
            return this;
        }
        public int GetThumbnailIndex()
        {
            return _SeriesIndex;
        }

        public List<ImageFile> GetImages()
        {
            return _DAL.GetImagesBySeries(this);
        } 
        #endregion Methods 

    }
    /// <summary>
    /// A subgroup of a series, identified by frame of reference, image type and patient
    /// orientation, used for CT and MR series.
    /// </summary>
    public class Sequence : GenericDICOM, IThumbnail
    {
        #region Fields (5) 

        public Series SeriesInfo;

        private int _SequenceIndex;

        public string ImageType;
        public string ImageOrientationPatient;
        public string FrameOfReferenceUID;
        public string SequenceString;

        #endregion Fields 

        #region Constructors (2) 

        public Sequence(DICOMFilesCollection DAL)
            : base(DAL)
        {
            StudyInfo = null;
            SeriesInfo = null;
            _SequenceIndex = 0;
            ImageType = string.Empty;
            ImageOrientationPatient = string.Empty;
            FrameOfReferenceUID = string.Empty;
            SequenceString = string.Empty;
        }
        /// <summary>
        /// The study is taken from the series, so pSeriesInfo must not be null.
        /// </summary>
        public Sequence(Series pSeriesInfo, string pImageType, string pFrameOfReferenceUID, string pImageOrientationPatient, int pSequenceIndex, DICOMFilesCollection DAL)
            : base(pSeriesInfo.StudyInfo, DAL)
        {
            SeriesInfo = pSeriesInfo;
            _SequenceIndex = pSequenceIndex;
            ImageType = pImageType;
            ImageOrientationPatient = pImageOrientationPatient;
            FrameOfReferenceUID = pFrameOfReferenceUID;
            // Joins the three keys with '*', so FrameOfReferenceUID "1.2", ImageType "ORIGINAL"
            // and orientation "1\0\0" give "1.2*ORIGINAL*1\0\0". An empty key leaves adjacent
            // separators, as in "1.2**1\0\0".
            SequenceString = pFrameOfReferenceUID + "*" + pImageType + "*" + pImageOrientationPatient;
        }

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (5) 

        public string GetDisplayText()
        {
            // When all three keys are empty, the sequence shows its parent series' text instead.
            // With ImageType empty and FrameOfReferenceUID "1.2", the result is " * Frame Of
            // Reference UID: 1.2", which begins with the separator.
            if (ImageType != string.Empty || FrameOfReferenceUID != string.Empty || ImageOrientationPatient != string.Empty)
            {
                string toret = "";
                if (ImageType != string.Empty)
                {
                    toret += ImageType;
                }
                if (FrameOfReferenceUID != string.Empty) toret = toret + " * Frame Of Reference UID: " + FrameOfReferenceUID;
                if (ImageOrientationPatient != string.Empty) toret = toret + " * Image Orientation Patient: " + ImageOrientationPatient;
                return toret;
            }
            else return SeriesInfo.GetDisplayText();
        }
        /// <summary>
        /// Compares study and series through their own EqualTo, then the three keys. SequenceIndex
        /// and SequenceString take no part in the comparison.
        /// </summary>
        public bool EqualTo(IThumbnail toObj)
        {
            Sequence toSeq = toObj as Sequence;
            if (toSeq == null) return false;
            return StudyInfo.EqualTo(toSeq.StudyInfo) && SeriesInfo.EqualTo(toSeq.SeriesInfo) &&
                ImageType == toSeq.ImageType && FrameOfReferenceUID == toSeq.FrameOfReferenceUID &&
                ImageOrientationPatient == toSeq.ImageOrientationPatient;
        }
        public List<ImageFile> GetImages()
        {
            return _DAL.GetImagesBySequence(this);
        }
        public GenericDICOM GetMyInfo()
        {
            return this;
        }
        public int GetThumbnailIndex()
        {
            return _SequenceIndex;
        } 
        #endregion Methods 

    }
    /// <summary>
    /// One image file, or one frame of a multi-frame file, shown as a thumbnail under a series.
    /// </summary>
    public class ImageThumbnail : GenericDICOM, IThumbnail
    {
        #region Fields (7) 

        public Series SeriesInfo;

        public string FilePath;
        public string SOPInstanceUID;

        private int _FileIndex;
        private string InstanceNumber;
        private string ImageComments;
        /// <summary>
        /// FrameNumber is not set by either constructor, so it is 0 unless assigned later. It still
        /// takes part in equality, which lets frames of the same file be told apart.
        /// </summary>
        public int FrameNumber;

        #endregion Fields 

        #region Properties (1) 

        /// <summary>
        /// One-based form of the zero-based file index: index 0 gives FileNo 1.
        /// </summary>
        public int FileNo
        {
            get
            {
                return _FileIndex + 1;
            }
        } 
        /// <summary>
        /// An optional presentation module. When present on both sides, its FilePath must match for
        /// two thumbnails to be equal.
        /// </summary>
        public DICOMPresentationModule dpm = null;

        #endregion Properties 

        #region Constructors (2) 

        public ImageThumbnail(DICOMFilesCollection DAL)
            : base(DAL)
        {
            StudyInfo = null;
            SeriesInfo = null;
            _FileIndex = 0;
            FilePath = string.Empty;
            InstanceNumber = string.Empty;
            ImageComments = string.Empty;
        }
        public ImageThumbnail(Series pSeriesInfo, int pFileIndex, string pFilePath, string pSOPInstanceUID, string pInstanceNumber, string pImageComments, DICOMFilesCollection DAL)
            : base(pSeriesInfo.StudyInfo, DAL)
        {
            SeriesInfo = pSeriesInfo;
            _FileIndex = pFileIndex;
            FilePath = pFilePath;
            SOPInstanceUID = pSOPInstanceUID;
            InstanceNumber = pInstanceNumber;
            ImageComments = pImageComments;
        }

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (5) 

        public string GetDisplayText()
        {

            // Text starts from the instance number. Comments are appended only when non-empty, so
            // "12" with "contrast" gives "12 * contrast".
            string toret = InstanceNumber;
            if (ImageComments != string.Empty)
            {
                toret = toret + " * " + ImageComments;
            }
            return toret;
        }

        public bool EqualTo(IThumbnail toObj)
        {
            ImageThumbnail toImage = toObj as ImageThumbnail;
            if (toImage == null) return false;
            else
            {
                // If only one of the two thumbnails has a presentation module, they differ. If
                // neither has one, the check moves on to the file-level comparison.
                if (dpm == null && toImage.dpm != null) return false;
                else if (dpm != null && toImage.dpm == null) return false;
            }
            if (dpm != null && toImage.dpm != null)
            {
                if (dpm.FilePath != toImage.dpm.FilePath) return false;
            }
            // File path plus frame number separates images. SOPInstanceUID and InstanceNumber are
            // not compared.
            return StudyInfo.EqualTo(toImage.StudyInfo) && SeriesInfo.EqualTo(toImage.SeriesInfo) &&
                FilePath == toImage.FilePath && FrameNumber == toImage.FrameNumber;
        }
        public List<ImageFile> GetImages()
        {
            // Returns a list even for a single image, which keeps the shape shared with Series and
            // Sequence.
            return _DAL.GetOneImage(this);
        }
        public GenericDICOM GetMyInfo()
        {
            return this;
        }
        public int GetThumbnailIndex()
        {
            return _FileIndex;
        } 
        #endregion Methods 

    }
    /// <summary>
    /// Not part of the thumbnail tree; the root from which studies are fetched.
    /// </summary>
    public class Patient
    {
        #region Fields (5) 

        public string PatientID;
        public string PatientName;
        public string PatientSex;
        public string PatientBirthDate;

        private DICOMFilesCollection _DAL = null;

        #endregion Fields 

        #region Constructors (2) 

        public Patient(DICOMFilesCollection DAL)
        {
            PatientID = string.Empty;
            PatientName = string.Empty;
            PatientSex = string.Empty;
            PatientBirthDate = string.Empty;
            _DAL = DAL;
        }
        public Patient(string pPatientID, string pPatientName, string pPatientSex, string pPatientBirthDate, DICOMFilesCollection DAL)
        {
            PatientID = pPatientID;
            PatientName = pPatientName;
            PatientSex = pPatientSex;
            PatientBirthDate = pPatientBirthDate;
            _DAL = DAL;
        }

        #endregion Constructors 

        #region Methods (3) 

        // Public Methods (3) 

        public string GetDisplayText()
        {
            return DICOMFilesCollection.BuildPatientDisplayString(PatientID, PatientName, PatientBirthDate, PatientSex);
        }
        /// <summary>
        /// Matches on all four demographic fields by exact string comparison, so differently
        /// formatted birth dates count as different patients.
        /// </summary>
        public bool EqualTo(Patient toPat)
        {
            return PatientID == toPat.PatientID && PatientName == toPat.PatientName &&
                PatientBirthDate == toPat.PatientBirthDate && PatientSex == toPat.PatientSex;
        }
        public List<Study> GetStudies()
        {
            return _DAL.GetStudiesByPatient(this);
        } 
        #endregion Methods 

    }
    /// <summary>
    /// Shared base holding the owning study and the collection used for lookups. The
    /// single-argument constructor leaves StudyInfo null until a caller assigns it.
    /// </summary>
    public class GenericDICOM
    {
        #region Fields (2) 

        public Study StudyInfo;

        /// <summary>
        /// Protected so that subclasses can call into the collection from GetImages and
        /// GetChildren.
        /// </summary>
        protected DICOMFilesCollection _DAL = null;

        #endregion Fields 

        #region Constructors (2) 

        public GenericDICOM(DICOMFilesCollection DAL)
        {
            StudyInfo = null;
            _DAL = DAL;
        }
        public GenericDICOM(Study pStudyInfo, DICOMFilesCollection DAL)
        {
            StudyInfo = pStudyInfo;
            _DAL = DAL;
        }

        #endregion Constructors 

    }
}
