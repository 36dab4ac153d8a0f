/*
 * Holds one history entry about an opened study, keeping its source, open time, opened path,
 * patient and study fields, and the study's file path list. The constructor reads every value from
 * a Study once. After that, GetItemPaths and GetInfoString work only on this stored state.
 * GetInfoString builds its file count from that stored list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using DICOMViewerDAL;

namespace DICOMViewControlLibrary
{
    public class HistoryDSEntry{

        #region Fields

        private HistoryActionType _From;
        private DateTime _OpenDate;
        private string _openedPath;
        private string _PatientName;
        private string _PatientId;
        private string _PatientSex;
        private string _PatientDOB;
        private string _AccessionNumber;
        private string _StudyDate;

        #endregion

        #region Properties

        public HistoryActionType From
        {
            get { return _From; }
            set { _From = value; }
        }

        public DateTime OpenDate
        {
        get { return _OpenDate; }
        set { _OpenDate = value; }
        }

        public string OpenedPath
        {
        get { return _openedPath; }
        set { _openedPath = value; }
        }

        public string PatientName
        {
        get {return _PatientName;}
        set {_PatientName=value;}
        }

        public string PatientId
        {
        get {return _PatientId;}
        set {_PatientId=value;}
        }

        public string PatientSex
        {
        get {return _PatientSex;}
        set {_PatientSex=value;}
        }

        public string PatientDOB
        {
        get {return _PatientDOB;}
        set {_PatientDOB=value;}
        }

        public string AccessionNumber
        {
        get {return _AccessionNumber;}
        set {_AccessionNumber=value;}
        }

        public string StudyDate
        {
        get {return _StudyDate;}
        set {_StudyDate=value;}
        }

        /// <summary>
        /// Counts the list taken from the study, even for Disk or File entries, whose GetItemPaths
        /// returns only the opened path.
        /// </summary>
        public int FilesCounter
        {
            get { return _Paths.Count; }
        }
        
        #endregion

        #region memebers

        private List<string> _Paths = new List<string>();
       
        #endregion

        #region Construct

        /// <summary>
        /// study must be non-null, because its fields are read here without a check.
        /// </summary>
        public HistoryDSEntry(HistoryActionType source,DateTime openDate,string openPath,Study study)
        {
            _From = source;
            _OpenDate =openDate;
            _openedPath = openPath;
            _AccessionNumber = study.AccessionNumber;
            _PatientId = study.PatientInfo.PatientID;
            _PatientName = study.PatientInfo.PatientName;
            _PatientSex = study.PatientInfo.PatientSex;
            _PatientDOB = study.PatientInfo.PatientBirthDate;
            _StudyDate = study.StudyDateTime;
            _Paths = study.GetImages().Select(img => img.FilePath).ToList();
        }

        #endregion


        public List<string> GetItemPaths()
        {
            // For Disk or File sources this returns a new one-item list holding the opened path.
            // For example, an entry opened from one path over a 40-file study yields one path.
            // Other sources return the stored list itself.
            if (_From == HistoryActionType.Disk || _From == HistoryActionType.File)
            {
                List<string>lst =new List<string>();
                lst.Add(_openedPath);
                return lst;
            }

            return _Paths;
        }
 
        public string GetInfoString()
        {
            // The open date is shown only when at least one file is listed. Zero files leave this
            // part empty.
            string openedDate =FilesCounter>0? ", opened " + _OpenDate.ToShortDateString():"";
            // Only an empty string leaves out the "from" part.
            string openedFrom =_openedPath!="" ? ", from "+_openedPath:"";

            // Builds three lines joined by CRLF. For example, 3 files opened from a folder end
            // with "3 files, opened <short date>, from <path>".
            return
                    "Patient Name - " + _PatientName +  "   Patient Id - " + _PatientId +
                    "\r\nPatient Sex - " + _PatientSex + "   Patient Birthdate - " + _PatientDOB + 
                    "   Accession Number - " + _AccessionNumber + "   Study date - " + _StudyDate+
                    "\r\n"+FilesCounter.ToString()+" files" + openedDate + openedFrom;
        }

    }
}
