namespace minoVel
{
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IDCXAPPEvents_SinkHelper : minoVel._IDCXAPPEvents
    {
        public minoVel._IDCXAPPEvents_OnMaxLogCountEventHandler m_OnMaxLogCountDelegate;
        public int m_dwCookie;
        public void OnMaxLogCount(int Count, string ClosedFileName, ref string NewFileName)
        {
            if (m_OnMaxLogCountDelegate != null)
            {
                m_OnMaxLogCountDelegate(Count, ClosedFileName, ref NewFileName);
                return;
            }
        }
        internal _IDCXAPPEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnMaxLogCountDelegate = null;
        }
    }
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class IDCXACCEvents_SinkHelper : minoVel.IDCXACCEvents
    {
        public minoVel.IDCXACCEvents_OnCommitResultEventHandler m_OnCommitResultDelegate;
        public minoVel.IDCXACCEvents_OnConnectionEventHandler m_OnConnectionDelegate;
        public minoVel.IDCXACCEvents_OnStoreSetupEventHandler m_OnStoreSetupDelegate;
        public minoVel.IDCXACCEvents_OnStoreDoneEventHandler m_OnStoreDoneDelegate;
        public minoVel.IDCXACCEvents_OnTimeoutEventHandler m_OnTimeoutDelegate;
        public minoVel.IDCXACCEvents_OnStorageCommitRequestEventHandler m_OnStorageCommitRequestDelegate;
        public minoVel.IDCXACCEvents_OnAssocEndEventHandler m_OnAssocEndDelegate;
        public minoVel.IDCXACCEvents_OnEchoEventHandler m_OnEchoDelegate;
        public minoVel.IDCXACCEvents_OnFindEventHandler m_OnFindDelegate;
        public int m_dwCookie;
        public void OnCommitResult(bool Status, string TransactionUID, string SucceededInstances, string FailedInstances)
        {
            if (m_OnCommitResultDelegate != null)
            {
                m_OnCommitResultDelegate(Status, TransactionUID, SucceededInstances, FailedInstances);
                return;
            }
        }
        public void OnConnection(string CallingAETitle, string CalledAETitle, string CallingHost, ref bool AcceptConnection)
        {
            if (m_OnConnectionDelegate != null)
            {
                m_OnConnectionDelegate(CallingAETitle, CalledAETitle, CallingHost, ref AcceptConnection);
                return;
            }
        }
        public void OnStoreSetup(ref string Filename)
        {
            if (m_OnStoreSetupDelegate != null)
            {
                m_OnStoreSetupDelegate(ref Filename);
                return;
            }
        }
        public void OnStoreDone(string Filename, bool StorageStatus, ref bool AcceptStorage)
        {
            if (m_OnStoreDoneDelegate != null)
            {
                m_OnStoreDoneDelegate(Filename, StorageStatus, ref AcceptStorage);
                return;
            }
        }
        public void OnTimeout()
        {
            if (m_OnTimeoutDelegate != null)
            {
                m_OnTimeoutDelegate();
                return;
            }
        }
        public void OnStorageCommitRequest(string TransactionUID, string Instances, ref bool AcceptStorageCommit)
        {
            if (m_OnStorageCommitRequestDelegate != null)
            {
                m_OnStorageCommitRequestDelegate(TransactionUID, Instances, ref AcceptStorageCommit);
                return;
            }
        }
        public void OnAssocEnd()
        {
            if (m_OnAssocEndDelegate != null)
            {
                m_OnAssocEndDelegate();
                return;
            }
        }
        public void OnEcho()
        {
            if (m_OnEchoDelegate != null)
            {
                m_OnEchoDelegate();
                return;
            }
        }
        public minoVel.DCXOBJIterator OnFind(minoVel.DCXOBJ Identifier)
        {
            if (m_OnFindDelegate != null)
            {
                return m_OnFindDelegate(Identifier);
            }
            return default(minoVel.DCXOBJIterator);
        }
        internal IDCXACCEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnCommitResultDelegate = null;
            this.m_OnConnectionDelegate = null;
            this.m_OnStoreSetupDelegate = null;
            this.m_OnStoreDoneDelegate = null;
            this.m_OnTimeoutDelegate = null;
            this.m_OnStorageCommitRequestDelegate = null;
            this.m_OnAssocEndDelegate = null;
            this.m_OnEchoDelegate = null;
            this.m_OnFindDelegate = null;
        }
    }
    public enum APPLICATION_PROFILE
    {
        AP_GENERAL_PURPOSE = 0,
        AP_DEFAULT = 0,
        AP_GENERAL_PURPOSE_DVD = 1,
        AP_GENERAL_PURPOSE_MIME = 2,
        AP_USB_AND_FLASH = 3,
        AP_MPEG2_MPATML = 4,
        AP_BASIC_CARDIAC = 5,
        AP_XRAY_ANGIOGRAPHIC = 6,
        AP_XRAY_ANGIOGRAPHIC_DVD = 7,
        AP_DENTAL_RADIOGRAPH = 8,
        AP_CT_AND_MR = 9,
        AP_ULTRASOUND_ID_SF = 10,
        AP_ULTRASOUND_SC_SF = 11,
        AP_ULTRASOUND_CC_SF = 12,
        AP_ULTRASOUND_ID_MF = 13,
        AP_ULTRASOUND_SC_MF = 14,
        AP_ULTRASOUND_CC_MF = 15,
        AP_TWELVE_LEAD_ECG = 16,
        AP_HEMODYNAMIC_WAVEFORM = 17,
    }
#if !OBRELIX_STANDIN
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("minoVel.IDCXACCEvents\0\0")]
    [System.Runtime.InteropServices.GuidAttribute("987999EE-E47B-4DDA-A3AD-4D8B6714ACD3")]
    public class DCXACCClass : minoVel.IDCXACC, minoVel.DCXACC, minoVel.IDCXACCEvents_Event
    {
        public virtual extern event minoVel.IDCXACCEvents_OnCommitResultEventHandler OnCommitResult;
        public virtual extern event minoVel.IDCXACCEvents_OnConnectionEventHandler OnConnection;
        public virtual extern event minoVel.IDCXACCEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual extern event minoVel.IDCXACCEvents_OnStoreDoneEventHandler OnStoreDone;
        public virtual extern event minoVel.IDCXACCEvents_OnTimeoutEventHandler OnTimeout;
        public virtual extern event minoVel.IDCXACCEvents_OnStorageCommitRequestEventHandler OnStorageCommitRequest;
        public virtual extern event minoVel.IDCXACCEvents_OnAssocEndEventHandler OnAssocEnd;
        public virtual extern event minoVel.IDCXACCEvents_OnEchoEventHandler OnEcho;
        public virtual extern event minoVel.IDCXACCEvents_OnFindEventHandler OnFind;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern bool WaitForConnection([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ae_title, [System.Runtime.InteropServices.InAttribute()] ushort port, [System.Runtime.InteropServices.InAttribute()] int timeout);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern bool WaitForCommand([System.Runtime.InteropServices.InAttribute()] int timeout);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern minoVel.DCXOBJ TakeStoredObject();
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern minoVel.DCXSEC SecurityContext { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.GuidAttribute("71D29583-64D1-4147-8763-6AF0CEE462DF")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("minoVel._IDCXAPPEvents\0\0")]
    public class DCXAPPClass : minoVel.IDCXAPP, minoVel.DCXAPP, minoVel._IDCXAPPEvents_Event
    {
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern minoVel.LOG_LEVEL LogLevel { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern int ConnectionTimeout { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern event minoVel._IDCXAPPEvents_OnMaxLogCountEventHandler OnMaxLogCount;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern void StartLogging([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void StopLogging();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void WriteToLog([System.Runtime.InteropServices.InAttribute()] minoVel.LOG_LEVEL LogLevel, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string message);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern void FlushLog();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern minoVel.DCXOBJ CreateDCXOBJ();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern minoVel.DCXELM CreateDCXELM();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern minoVel.DCXOBJIterator CreateDCXOBJIterator();
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("minoVel._IDCXDICEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.GuidAttribute("B4D58F21-19BB-4E9E-A6D7-BBA095AE0457")]
    public class DCXDICClass : minoVel.IDCXDIC, minoVel.DCXDIC, minoVel._IDCXDICEvents_Event
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern int LookupTagByName([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string tagname);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void LookupTag([System.Runtime.InteropServices.InAttribute()] minoVel.DICOM_TAGS_ENUM Tag);
    }
#endif
}
