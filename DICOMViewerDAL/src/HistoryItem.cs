/*
 * Represents one entry of the history box: what was opened (a file, a folder or a DICOMDIR), when
 * it was opened and which set it belongs to. For files it also holds the patient, study, series
 * and instance attributes. An entry is built from a bare path, from a DICOM_FILES row, or from a
 * full list of values. GetInfoString turns an entry into display text, and SuitForPeriod decides
 * whether it falls inside a date filter.
 */
using System;

namespace DICOMViewerDAL
{
    #region history

    //this class is used in the history box
    public class HistoryItem
    {
        /// <summary>
        /// The value depends on the constructor used. It is -1 when built from a row and the given
        /// value in the full constructor. The path-only constructor does not set it, so it stays 0.
        /// </summary>
        private int _ActionId;
        private int _SetId;
        private HistoryActionType _ActionType;
        /// <summary>
        /// The path and row constructors set this to the current local time. Only the full
        /// constructor takes a date supplied by the caller.
        /// </summary>
        private DateTime _OpenDate;
        private String _PatientName;
        private String _PatientID;
        private String _PatientSex;
        private String _PatientBirthDate;
        private String _StudyInstanceUID;
        private String _StudyID;
        private String _StudyDate;
        private String _AccessionNumber;
        private String _Modality;
        private String _SeriesNumber;
        private String _SeriesInstanceUID;
        private String _InstanceNumber;
        private String _SOPClassUID;
        private String _SOPInstanceUID;
        private String _Path;


        public int ActionId
        {
            get { return _ActionId; }
            set { _ActionId = value; }
        }
        public int SetId
        {
            get { return _SetId; }
            set { _SetId = value; }
        }
        public HistoryActionType ActionType
        {
            get { return _ActionType; }
            set { _ActionType = value; }
        }
        public DateTime OpenDate
        {
            get { return _OpenDate; }
            set { _OpenDate = value; }
        }
        public String Patient_Name
        {
            get { return _PatientName; }
            set { _PatientName = value; }
        }
        public String Patient_ID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }
        public String Patient_Sex
        {
            get { return _PatientSex; }
            set { _PatientSex = value; }
        }
        public String Patient_Birth_Date
        {
            get { return _PatientBirthDate; }
            set { _PatientBirthDate = value; }
        }
        public String Study_Instance_UID
        {
            get { return _StudyInstanceUID; }
            set { _StudyInstanceUID = value; }
        }
        public String StudyID
        {
            get { return _StudyID; }
            set { _StudyID = value; }
        }
        public String Study_Date
        {
            get { return _StudyDate; }
            set { _StudyDate = value; }
        }
        public String AccessionNumber
        {
            get { return _AccessionNumber; }
            set { _AccessionNumber = value; }
        }
        public String Modality
        {
            get { return _Modality; }
            set { _Modality = value; }
        }
        public String SeriesNumber
        {
            get { return _SeriesNumber; }
            set { _SeriesNumber = value; }
        }
        public String SeriesInstanceUID
        {
            get { return _SeriesInstanceUID; }
            set { _SeriesInstanceUID = value; }
        }
        public String InstanceNumber
        {
            get { return _InstanceNumber; }
            set { _InstanceNumber = value; }
        }
        public String SOPClassUID
        {
            get { return _SOPClassUID; }
            set { _SOPClassUID = value; }
        }
        public String SOPInstanceUID
        {
            get { return _SOPInstanceUID; }
            set { _SOPInstanceUID = value; }
        }
        public String Path
        {
            get { return _Path; }
            set { _Path = value; }
        }


        /// <summary>
        /// Records only the path, type and set, with the current time. All the text fields start as
        /// empty strings.
        /// </summary>
        public HistoryItem(String pPath, HistoryActionType type, int setId)
        {
            _ActionType = type;
            _OpenDate = System.DateTime.Now;
            _Path = pPath;
            _SetId = setId;

            _PatientName = "";
            _PatientID = "";
            _PatientSex = "";
            _PatientBirthDate = "";
            _StudyInstanceUID = "";
            _StudyID = "";
            _StudyDate = "";
            _AccessionNumber = "";
            _Modality = "";
            _SeriesNumber = "";
            _SeriesInstanceUID = ""; 
            _SOPClassUID = "";
            _SOPInstanceUID = "";
            _InstanceNumber = "";
        }
        /// <summary>
        /// Copies the patient, study, series and instance fields from a DICOM_FILES row, replacing
        /// each null with an empty string. The study date comes from the row's StudyDateTime
        /// column.
        /// </summary>
        public HistoryItem(DICOMViewerDS.DICOM_FILESRow row, HistoryActionType type, int setId)
        {
            _ActionId = -1;
            _ActionType = type;
            _OpenDate = System.DateTime.Now;
            _Path = row.FilePath;
            _SetId = setId;

            _PatientName = (row.PatientName != null ? row.PatientName : "");
            _PatientID = (row.PatientID != null ? row.PatientID : "");
            _PatientSex = (row.PatientSex != null ? row.PatientSex : "");
            _PatientBirthDate = (row.PatientBirthDate != null ? row.PatientBirthDate : "");
            _StudyInstanceUID = (row.StudyInstanceUID != null ? row.StudyInstanceUID : "");
            _StudyID = (row.StudyID != null ? row.StudyID : "");
            _StudyDate = (row.StudyDateTime != null ? row.StudyDateTime : "");
            _AccessionNumber = (row.AccessionNumber != null ? row.AccessionNumber : "");
            _Modality = (row.Modality != null ? row.Modality : "");
            _SeriesNumber = (row.SeriesNumber != null ? row.SeriesNumber : "");
            _SeriesInstanceUID = (row.SeriesInstanceUID != null ? row.SeriesInstanceUID : "");
            _SOPClassUID = (row.SopClassUID != null ? row.SopClassUID : "");
            _SOPInstanceUID = (row.SopInstanceUID != null ? row.SopInstanceUID : "");
            _InstanceNumber =  (row.InstanceNumber != null ? row.InstanceNumber : "");
        }
        /// <summary>
        /// Takes every field exactly as given, with no null replacement.
        /// </summary>
        public HistoryItem(int pActionId, HistoryActionType pType, DateTime pOpenDate, String pPath, int setId,
                            String pPatientID, String pPatientName, String pPatientSex, string pPatientBirthDate, String pStudyInstanceUID, String pStudyID, String pStudyDate,
                            String pAccessionNumber, String pModality, String pSeriesNumber, String pSeriesInstanceUID, String pSopClassUID, String pSopInstanceUID, String pInstanceNumber)
        {

            _ActionId = pActionId;
            _ActionType = pType;
            _OpenDate = pOpenDate;
            _Path = pPath;
            _SetId = setId;

            _PatientName = pPatientName;
            _PatientID = pPatientID;
            _PatientSex = pPatientSex;
            _PatientBirthDate = pPatientBirthDate;
            _StudyInstanceUID = pStudyInstanceUID;
            _StudyID = pStudyID;
            _StudyDate = pStudyDate;
            _AccessionNumber = pAccessionNumber;
            _Modality = pModality;
            _SeriesNumber = pSeriesNumber;
            _SeriesInstanceUID = pSeriesInstanceUID; 
            _SOPClassUID = pSopClassUID;
            _SOPInstanceUID = pSopInstanceUID;
            _InstanceNumber = pInstanceNumber;
        }

        /// <summary>
        /// A File entry gives three lines: the path, then the name, ID, study date and instance
        /// number, then the open time. Any other type gives two lines, labelled "Folder:" for
        /// folders and "DICOMDIR:" for every remaining type. Lines are separated by CR LF, and the
        /// time uses the current culture's format.
        /// </summary>
        public String GetInfoString()
        {
            if (ActionType == HistoryActionType.File)
            {
                return ("File: " + Path + "\r\nName - " + Patient_Name + "   Id - " + Patient_ID + "   Study date: " + Study_Date + "   Instance number: " + _InstanceNumber + "\r\nOpened: " + OpenDate.ToString());
            }
            else
            {
                return ((ActionType == HistoryActionType.Folder ? "Folder: " : "DICOMDIR: ") + Path + "\r\nOpened: " + OpenDate.ToString());
            }
        }

        /// <summary>
        /// Today matches entries opened on today's local date. Every other period treats FromDate
        /// and ToDate as an inclusive range of whole days and ignores the time of day. For example,
        /// an entry opened at 23:59 on ToDate's day still matches.
        /// </summary>
        public bool SuitForPeriod(HistoryPeriod period, DateTime FromDate, DateTime ToDate)
        {
            
            switch(period)
            {
                case HistoryPeriod.Today:
                    return OpenDate.Date == DateTime.Now.Date;
                default:
                    return OpenDate.Date >= FromDate.Date && OpenDate.Date <= ToDate.Date;
            }
        }
    }

    #endregion history
}
