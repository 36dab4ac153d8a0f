/*
 * Holds the study-level data of one procedure together with the PatientInfo it belongs to. The
 * constructor fills defaults so a study can be written without a worklist entry: series 1,
 * modality OT, a new study UID, study ID "1", a fixed description, and the current date and time.
 * ToDICOM writes the patient elements first and then the study elements, both through
 * DICOMFileWriter. The other properties are plain get/set pairs.
 */
using System;
using minoVel;

namespace DICOMCommon
{
    public class ProcedureInfo : IDicomizable
    {
        private string _StudyOutputPath = string.Empty;
        /// <summary>
        /// Backed by a field that starts as an empty string, so it is never null unless null is
        /// assigned.
        /// </summary>
        public string OutputPath { get { return _StudyOutputPath; } set { _StudyOutputPath = value; } }
        public bool Converted { set; get; }
        /// <summary>
        /// Has no initializer, so it starts as false.
        /// </summary>
        public bool CommitAvailable { set; get; }

        private PatientInfo _PatientInfo = null;
        private string _AccNo = string.Empty;
        private string _StudyInstanceUID = string.Empty;
        private string _Modality = string.Empty;
        private string _StudyDate = string.Empty;
        private string _StudyTime = string.Empty;
        private string _InstitutionName = string.Empty;
        private string _BodyPartExamined = string.Empty;
        private string _RequestedProcedureID = string.Empty;
        private string _RequestedProcedureDescription = string.Empty;
        private string _ScheduledProcedureStepID = string.Empty;
        private string _ScheduledProcedureStepDescription = string.Empty;
        private string _StationName = string.Empty;
        private string _ReferringPhysiciansName = string.Empty;
        /// <summary>
        /// Starts at 0 here but is set to 1 by the constructor.
        /// </summary>
        private int _SeriesNum = 0;
        private string _StudyId = string.Empty;
        /// <summary>
        /// Stays null unless a caller assigns a destination.
        /// </summary>
        private ServerInfo _PreferredDestination = null;
        private int _NumOfSeries = 1;
        private int _NumOfImages = 1;

        #region Public properties

        public PatientInfo PatientInfo
        {
            set { _PatientInfo = value; }
            get { return _PatientInfo; }
        }

        public string AccNo
        {
            set { _AccNo = value; }
            get { return _AccNo; }
        }


        public string StudyInstanceUID
        {
            set { _StudyInstanceUID = value; }
            get { return _StudyInstanceUID; }
        }

        public string Modality
        {
            set { _Modality = value; }
            get { return _Modality; }
        }

        public string StudyDate
        {
            set { _StudyDate = value; }
            get { return _StudyDate; }
        }

        public string StudyTime
        {
            set { _StudyTime = value; }
            get { return _StudyTime; }
        }


        public string InstitutionName
        {
            set { _InstitutionName = value; }
            get { return _InstitutionName; }
        }

        public string BodyPartExamined
        {
            set { _BodyPartExamined = value; }
            get { return _BodyPartExamined; }
        }

        public string RequestedProcedureID
        {
            set { _RequestedProcedureID = value; }
            get { return _RequestedProcedureID; }
        }

        public string RequestedProcedureDescription
        {
            set { _RequestedProcedureDescription = value; }
            get { return _RequestedProcedureDescription; }
        }

        public string ScheduledProcedureStepID
        {
            set { _ScheduledProcedureStepID = value; }
            get { return _ScheduledProcedureStepID; }
        }

        public string ScheduledProcedureStepDescription
        {
            set { _ScheduledProcedureStepDescription = value; }
            get { return _ScheduledProcedureStepDescription; }
        }

        public string StationName
        {
            set { _StationName = value; }
            get { return _StationName; }
        }

         public string ReferringPhysiciansName
        {
            set { _ReferringPhysiciansName = value; }
            get { return _ReferringPhysiciansName; }
        }

        public int SeriesNumber
        {
            set { _SeriesNum = value; }
            get { return _SeriesNum; }
        }

        public string StudyId
        {
            set { _StudyId = value; }
            get { return _StudyId; }
        }
        public ServerInfo PreferredDestination
        {
            get { return _PreferredDestination; }
            set { _PreferredDestination = value; }
        }

        public int NumOfSeries
        {
            get { return _NumOfSeries; }
            set { _NumOfSeries = value; }
        }

        public int NumOfImages
        {
            get { return _NumOfImages; }
            set { _NumOfImages = value; }
        }
        #endregion

        public ProcedureInfo()
        {
            _PatientInfo = new PatientInfo();
            _SeriesNum = 1;
            _Modality = "OT";
            // Each new instance gets a fresh study UID; to reuse an existing study, a caller must
            // overwrite it through StudyInstanceUID.
            _StudyInstanceUID = (new DCXUID()).CreateUID(UID_TYPE.UID_TYPE_STUDY);
            _StudyId = "1";            
            _RequestedProcedureDescription = "DICOMIZED Images";
            // Eight digits, year then month then day, as DICOM DA requires; the time below is
            // hours, minutes and seconds with milliseconds after a dot, as DICOM TM allows.
            _StudyDate = DateTime.Now.Date.ToString("yyyyMMdd");
            _StudyTime = DateTime.Now.ToString("HHmmss.fff");
        }

        #region IDicomizable Members

        public void ToDICOM(DCXOBJ output)
        {
            // PatientInfo is created by the constructor, but if null is later assigned to the
            // property this call throws.
            this.PatientInfo.ToDICOM(output);
            DICOMFileWriter.InsertStudyElements(output, this);
        }
        #endregion
    }
}
