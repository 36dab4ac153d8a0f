/*
 * Retrieves one study from a remote server into a local folder and reports progress through
 * delegates supplied by the caller. Run chooses C-GET or C-MOVE from the server settings, sends a
 * study-level query built from the query entry, and stores any error text in ErrMessage. Each
 * received file is renamed to its SOP Instance UID inside DestinationFolder, synchronously for
 * C-GET and on a separate task for C-MOVE. Cancel only sets a flag, and the next progress response
 * turns it into an exception that ends the retrieve.
 */
using System;
using System.Linq;
using minoVel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;


namespace DICOMCommon
{
    public class DicomMove
    {
        public string DestinationFolder { get { return _StoreDir; } set { _StoreDir = value; } }

        public bool WasCanceled() { return _Canceled; }
        public string ErrMessage { get { return _errMsg; } }

        private bool _Canceled = false;
        /// <summary>
        /// Counts progress responses handled after cancellation. Once it is non-zero, the next
        /// response aborts the current thread.
        /// </summary>
        private int _CancelCount = 0;
        private DicomQueryEntry _qe;
        private string _StoreDir;
        private RetriveMethod _RetriveMethod;
        private string _errMsg;

        public delegate void MoveProgress(UInt16 status, UInt16 remaining, UInt16 completed,
                    UInt16 failed, UInt16 warning, string ErrorMess);
        public delegate void StoreProgress(string storedFileName);

        public delegate void OnMoveOperationEnded(DicomMove move, ushort status, ushort remaining, ushort completed,
                    ushort failed, ushort warning);
        MoveProgress _moveProgress = null;
        StoreProgress _storeProgress = null;

        /// <summary>
        /// Either delegate may be null, and both are checked before use.
        /// </summary>
        public DicomMove(MoveProgress updateFunc, StoreProgress loadFunc, DicomQueryEntry QE, string StoreDirectory)
        {
            _moveProgress = updateFunc;
            _storeProgress = loadFunc;
            _CancelCount = 0;
            _qe = QE;
            _StoreDir = StoreDirectory;
        }

        public void Cancel()
        {
            _Canceled = true;
        }

        /// <summary>
        /// Retrieves the study of the query entry from the server into the destination folder: C-GET when the
        /// server's RetrieveMethod says so, otherwise C-MOVE to LocalAE, whose C-STOREs are received on LocalPort.
        /// Progress goes to the move progress delegate, each stored file to the store progress delegate. A failure
        /// leaves its text in ErrMessage; a cancel ends the retrieve without one.
        /// </summary>
        public void Run(ServerInfo Server, string LocalAE, ushort LocalPort, int TimeOut, string LogName, DicomSecurity ds)
        {
            _RetriveMethod = (RetriveMethod)Server.RetrieveMethod;
            // Logging is started for each run and is flushed and stopped in finally, even when the
            // request throws.
            DCXAPP dcxApp = new DCXAPPClass();
            dcxApp.LogLevel = GlobalObjects.LogLevel;
            dcxApp.StartLogging(LogName);
            dcxApp.ConnectionTimeout = TimeOut;

            DCXREQ dcxReq = new DCXREQClass();
            // With TLS, a client security context for this server is attached before the request
            // is sent.
            if (Server.UseTLS)
                dcxReq.SecurityContext = ds.GetClientSecurityContext(SecurityType.StorageClient, Server.TargetAE, Server.TargetHostName, Server.TargetPort.ToString());
            // The store handler is attached before the method is chosen, so received files are
            // handled with either retrieve method.
            dcxReq.OnStoreDone += new IDCXREQEvents_OnStoreDoneEventHandler(OnStoreDoneEventHandler);
            try
            {
                if (_RetriveMethod == RetriveMethod.CGet)
                {
                    dcxReq.OnGetResponseRecieved += new IDCXREQEvents_OnGetResponseRecievedEventHandler(OnMoveResponseRecievedEx);
                    dcxReq.Get(LocalAE, Server.TargetAE, Server.TargetHostName, Server.TargetPort, CreateRetriveQuery());
                }
                else
                {
                    dcxReq.OnMoveResponseRecievedEx += new IDCXREQEvents_OnMoveResponseRecievedExEventHandler(OnMoveResponseRecievedEx);
                    dcxReq.MoveAndStore(LocalAE, Server.TargetAE, Server.TargetHostName, Server.TargetPort, LocalAE, CreateRetriveQuery(), LocalPort);
                }
            }
            catch (Exception ex)
            {
                // An error raised because of a cancel is not stored, so WasCanceled with an empty
                // ErrMessage marks a user cancel.
                if (!_Canceled)
                    _errMsg = ex.Message;
            }
            finally
            {
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }
        }

        /// <summary>
        /// Builds a study-level retrieve query from the query entry's patient name, patient ID and
        /// study UID.
        /// </summary>
        private DCXOBJ CreateRetriveQuery()
        {
            DCXOBJ obj = new minoVel.DCXOBJClass();
            DCXELM elm = new minoVel.DCXELMClass();
            //Query/retrive level (PATIENT->STUDY->SERIES->IMAGE)
            elm.Init((int)DICOM_TAGS_ENUM.QueryRetrieveLevel); elm.Value = "STUDY"; obj.insertElement(elm);

            elm.Init((int)DICOM_TAGS_ENUM.PatientName); elm.Value = _qe.PatientName; obj.insertElement(elm);

            elm.Init((int)DICOM_TAGS_ENUM.PatientID); elm.Value = _qe.PatientID; obj.insertElement(elm);

            elm.Init((int)DICOM_TAGS_ENUM.StudyInstanceUID); elm.Value = _qe.StudyUID; obj.insertElement(elm);

            return obj;
        }

        /// <summary>
        /// C-MOVE files are renamed on a separate task so the callback returns at once, which means
        /// store progress may arrive later and on another thread. C-GET files are renamed before
        /// the callback returns.
        /// </summary>
        private void OnStoreDoneEventHandler(string filename, Boolean status, ref Boolean accept)
        {
            if(_RetriveMethod==RetriveMethod.CGet)
                RenameFile(filename);
            else
                Task.Factory.StartNew(() => RenameFile(filename));
            accept = true;
        }

        /// <summary>
        /// Reads the SOP Instance UID and moves the file to &lt;store dir&gt;/&lt;UID&gt;.dcm,
        /// replacing any existing file of that name. A file without a UID is left where it is.
        /// </summary>
        private void RenameFile(string filename)
        {
            //Move file from temp folder to store folder
            String sInstanceUID = null;
            DCXOBJ obj = new DCXOBJClass();
            try
            {
                obj.openFile(filename);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                obj.getElementByTag((int)DICOM_TAGS_ENUM.SOPClassUID);
            }
            DCXELM elm = obj.getElementByTag((int)DICOM_TAGS_ENUM.SOPInstanceUID);
            if (elm != null)
            {
                sInstanceUID = elm.Value.ToString();
                if (Marshal.IsComObject(elm)) Marshal.ReleaseComObject(elm);
            }
            if (Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
            // The UID must be a plain file name. A value containing separators, such as "a/b",
            // changes what GetFileName returns, and the file is left in place.
            if (sInstanceUID != null && Path.GetFileName(sInstanceUID + ".dcm") == sInstanceUID + ".dcm")
            {
                String destname = Path.Combine(_StoreDir, sInstanceUID + ".dcm");
                if (File.Exists(destname))
                {
                    File.Delete(destname);
                }
                File.Move(filename, destname);
                if (_storeProgress != null)
                {
                    _storeProgress(destname);
                }
            }
        }

        /// <summary>
        /// Forwards each progress response and records a failure count in ErrMessage, giving
        /// "Failed - 2" for two failures. On cancel it throws a COMException with the code in
        /// E_COMMUNICATION_ABORTED to stop the request, and any response after that aborts the
        /// current thread.
        /// </summary>
        private void OnMoveResponseRecievedEx(UInt16 status, UInt16 remaining, UInt16 completed,
            UInt16 failed, UInt16 warning)
        {
            if (_CancelCount > 0)
                System.Threading.Thread.CurrentThread.Abort();

            if (_moveProgress != null)
            {
                _moveProgress(status, remaining, completed, failed, warning, "");
            }
            if (failed > 0)
            {
                _errMsg = "Failed - " + failed.ToString();
            }
            if (_Canceled)
            {
                _CancelCount++;
                Int32 E_COMMUNICATION_ABORTED = unchecked((Int32)0x80004004);
                throw new COMException("C-MOVE canceled by User", E_COMMUNICATION_ABORTED);
            }
        }
    }
}
