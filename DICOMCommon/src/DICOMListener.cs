/*
 * Receives DICOM objects over the network and files them under a monitor folder. ListenerFactory
 * builds a DICOMListener and attaches the caller's new-file and error handlers. Start creates the
 * folder and runs WorkerMethod on a background thread, and Stop clears the running flag and waits
 * briefly for that thread. For each stored object the store-setup handler names the incoming file,
 * then the store-done handler reads its UIDs, moves it to <monitor>/<study UID>/<series UID>/<SOP
 * UID>.dcm and raises OnNewFileEvent, with m_newFile and the last patient and study fields
 * carrying state between these steps.
 */
using System;
using System.Linq;
using minoVel;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace DICOMCommon
{
    public static class ListenerFactory
    {
        public static IListener CreateListener(string pMonitorPath, string pAETitle, ushort pPort, OnNewFile onNewFile, DICOMListenerOnError onError, DicomSecurity pDicomSecurity, bool pUseUnicode)
        {
            DICOMListener listener = new DICOMListener(pMonitorPath, pAETitle, pPort, pDicomSecurity, pUseUnicode);
            if (onError != null)
                listener.OnErrorHandler += onError;
            if (onNewFile != null)
                listener.OnNewFileEvent += onNewFile;
            return listener;
        }
    }

    internal partial class DICOMListener : IListener
    {

        private DCXACC acc;
        protected Thread _WorkerThread ;
        /// <summary>
        /// Flags set by the timeout callback and by AbortActiveAssociations, and reset by Start.
        /// </summary>
        private bool IsTimeout;
        private bool AbortActive;

        private string MonitorPath;
        private string AETitle;
        private UInt16 Port;
        private DicomSecurity _DicomSecurity;

        public event OnConnectionEvent OnConnection;
        public event DICOMListenerOnError OnErrorHandler;
        public event OnConnectionStarted OnConnectionStartedEvent;
        public event OnConnectionEnded OnConnectionEndedEvent;
        public event OnNewFile OnNewFileEvent;

        public bool IsRunning
        {
            get { return _IsRunning; }
        }


        private bool _IsRunning = false;
        /// <summary>
        /// Numbers the temporary file names. It only grows for the life of the listener and is not
        /// reset by Start.
        /// </summary>
        private int _filecount = 0;
        private string m_lastStoragePath = "";
        private string m_newFile = "";


        /// <summary>
        /// Patient and study of the previously stored object, used so that metadata for a run of
        /// files from one study is reported only once.
        /// </summary>
        private string m_lastStoredPatientId = "";
        private string m_lastStoredStudyUID = "";
        private bool _UseTLS = false;
        private bool _useUnicode = false;

        /// <summary>
        /// MonitorPath is given a trailing separator so that the store-setup handler can append a
        /// file name directly. An empty path makes Substring throw ArgumentOutOfRangeException
        /// here.
        /// </summary>
        public DICOMListener(string pMonitorPath, string pAETitle, UInt16 pPort, DicomSecurity pDicomSecurity, bool pUseUnicode)
        {
            _useUnicode = pUseUnicode;
            _DicomSecurity = pDicomSecurity;
            MonitorPath = pMonitorPath;
            if (MonitorPath.Substring(MonitorPath.Length - 1, 1) != Path.DirectorySeparatorChar.ToString())
            {
                MonitorPath += Path.DirectorySeparatorChar;
            }
            AETitle = pAETitle;
            Port = pPort;
        }

        /// <summary>
        /// A new worker thread is created only when none exists or the previous one is unstarted or
        /// stopped, so calling Start while the thread runs only resets the flags. After starting a
        /// thread, the caller pauses for 500 ms.
        /// </summary>
        public void Start(bool pUseTLS)
        {
            if (!Directory.Exists(MonitorPath))
            {
                Directory.CreateDirectory(MonitorPath);
            }
            _UseTLS = pUseTLS;
            _IsRunning = true;
            IsTimeout = false;
            AbortActive = false;

            if (_WorkerThread == null || (_WorkerThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) != 0)
            {
                _WorkerThread = new Thread(new ThreadStart(WorkerMethod));
                _WorkerThread.IsBackground = true;
                
                _WorkerThread.Start();
                Thread.CurrentThread.Join(500);
            }
        }

        /// <summary>
        /// Waits up to one second for the worker and drops the reference only if it ended in that
        /// time. A thread still alive keeps Start from creating a second one.
        /// </summary>
        public void Stop()
        {
            _IsRunning = false;
            if (_WorkerThread != null && _WorkerThread.IsAlive == true)
            {
                try
                {
                    if (_WorkerThread.Join(1000))
                        _WorkerThread = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only sets AbortActive, and Start clears it again.
        /// </summary>
        public void AbortActiveAssociations()
        {
            AbortActive = true;
        }
        
        /// <summary>
        /// Releases the COM wrapper when o is one. Null and non-COM objects are ignored.
        /// </summary>
        private void ReleaseComObject(object o)
        {
            if (o != null)
                if (Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
        }

        /// <summary>
        /// Every association is accepted. OnConnection is only notified and has no way to refuse.
        /// </summary>
        private void OnConnectionEventHandler(string callingTitle, string calledTitle, string callingHost, ref Boolean acceptConnection)
        {
            if (OnConnection != null)
                OnConnection(callingTitle, calledTitle, callingHost);
            acceptConnection = true;

        }

        /// <summary>
        /// Names the incoming files dcm1.dcm, dcm2.dcm and so on in MonitorPath, or in the system
        /// temp folder when MonitorPath is empty.
        /// </summary>
        private void OnStoreSetupEventHandler(ref string filename)
        {
            string path = MonitorPath;
            if (path == string.Empty)
            {
                path = Path.GetTempPath();
            }
            filename = path + "dcm" + (++_filecount).ToString() + ".dcm";
        }

        private void OnTimeoutEventHandler()
        {
            IsTimeout = true;
        }

        /// <summary>
        /// Runs after each object is received. StoreDoneCb reads the object and sets m_newFile,
        /// StoreCleanupCb moves the file there, then OnNewFileEvent fires. The ArchiveItem is
        /// passed as null when patient ID and study UID equal the previous object's, so handlers
        /// get metadata once per run of one study but still get every file path.
        /// </summary>
        private void OnStoreDoneEventHandler(string filename, Boolean status, ref Boolean accept)
        {
            ArchiveItem rowInfo = null;
            Boolean failed = StoreDoneCb(filename, out rowInfo);
            StoreCleanupCb(filename);

            if ((m_lastStoredPatientId == rowInfo.Patient_ID) && (m_lastStoredStudyUID == rowInfo.Study_Instance_UID))
            {
                rowInfo = null;
            }
            else
            {
                m_lastStoredPatientId = rowInfo.Patient_ID;
                m_lastStoredStudyUID = rowInfo.Study_Instance_UID;
            }
            if (OnNewFileEvent != null)
            {
                OnNewFileEvent(rowInfo, m_newFile);
            }
            accept = true;
        }






        private void OnCommitResultEventHandler(Boolean status, string transactionUID, string succeededInstances, string failedInstances)
        {
        }


        /// <summary>
        /// Opens the received file, builds &lt;monitor&gt;/&lt;study UID&gt;/&lt;series
        /// UID&gt;/&lt;SOP UID&gt;.dcm, creates its folder and records the target in m_newFile, and
        /// returns archive metadata through rowInfo. When the series UID cannot be read, the folder
        /// name "Undefined" is used, and the returned flag stays false.
        /// </summary>
        private Boolean StoreDoneCb(string FileName, out ArchiveItem rowInfo)
        {

            DCXOBJ obj = new DCXOBJClass();
            obj.openFile(FileName);

            String sStudyInstanceUID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyInstanceUID, false);
            String sSeriesInstanceUID;
            
            
            try
            {

                sSeriesInstanceUID = obj.getElementByTag((int)DICOM_TAGS_ENUM.SeriesInstanceUID).Value.ToString();

            }
            catch (Exception)
            {
                sSeriesInstanceUID = "Undefined";
            }
            

            string sSopInstanceUID = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SOPInstanceUID, false);

            string sPatientId = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientID, _useUnicode);
            // A patient ID read as "<null>" is treated as empty.
            if (sPatientId == "<null>")
                sPatientId = string.Empty;

            string storagePath = Path.Combine(MonitorPath, sStudyInstanceUID, sSeriesInstanceUID);
            string newFile = Path.Combine(storagePath, sSopInstanceUID + ".dcm");
            // The UIDs come from received data, so the combined path is checked to stay inside
            // MonitorPath and the file to stay inside its series folder. A study UID of ".." would
            // resolve above the monitor folder and is rejected with InvalidDataException.
            if (!IsInsideFolder(MonitorPath, storagePath + Path.DirectorySeparatorChar) || !IsInsideFolder(storagePath, newFile))
            {
                ReleaseComObject(obj);
                throw new InvalidDataException("Study, series or instance UID does not form a path inside the storage folder");
            }

            m_lastStoragePath = storagePath;

            bool returnval = false;

            // CreateDirectory returns directory info even when the folder already exists, so
            // m_newFile is set whenever no exception occurs.
            if (Directory.CreateDirectory(m_lastStoragePath) != null)
            {
                m_newFile = newFile;
            }

            rowInfo = new ArchiveItem(-1,
                   sPatientId,
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientName, _useUnicode),
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientSex, false),
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientBirthDate, false),
                   sStudyInstanceUID,
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyDate, false),
                   "",
                   DateTime.Now,
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.AccessionNumber, false),
                   "",
                   "",
                   -1,
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.InstitutionName, _useUnicode),
                   1,
                   1,
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyDescription, _useUnicode),
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.Modality, false),
                   DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.BodyPartExamined, false) // find body part
                   );

            ReleaseComObject(obj);
            return returnval;

        }

        /// <summary>
        /// Compares full paths case-insensitively after forcing a single trailing separator onto
        /// the root, so C:\data matches C:\data\x but not C:\database.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An existing file at the target is deleted first because File.Move does not overwrite. A
        /// failed move is rethrown to the store-done handler.
        /// </summary>
        private void StoreCleanupCb(string FileName)
        {
            if (File.Exists(m_newFile))
            {
                File.Delete(m_newFile);
            }
            try
            {
                File.Move(FileName, m_newFile);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
