/*
 * Declares the COM contracts of the minoVel DICOM toolkit: dual dispatch interfaces for network
 * requests, security settings, DICOMDIR access and structured reports, plus one interface per
 * object named after its coclass, which is what other code such as ReferencedSeriesModule types
 * its DCXOBJ items with. Event interfaces list what each object raises, each tied by
 * ComEventInterface to an outgoing dispatch interface and a provider type. DCXACCClass implements
 * DCXACC and its event interface itself, so the listener events declared here are the ones it
 * raises while serving an association. The STATSTG struct gives the marshalled layout of the
 * Windows storage statistics record.
 */
namespace minoVel
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// DispId numbers are how late-bound IDispatch callers reach each member, and because the
    /// interface is dual its declaration order also fixes the vtable slots, so neither the numbers
    /// nor the order can change without breaking COM callers.
    /// </summary>
    [ComImport, Guid("5D6BE776-AA71-4F5B-A505-E22C50EA1CEC"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXREQ
    {
        [DispId(1)]
        DCXSEC SecurityContext { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        /// <summary>
        /// Every network method here takes the same four leading arguments, the local and remote AE
        /// titles, the host and the port; the port is a ushort, so it is limited to 0 to 65535.
        /// </summary>
        [DispId(2)]
        void Echo([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port);
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string MPPS_Create([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
        [DispId(4)]
        void MPPS_Set([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj, [In, MarshalAs(UnmanagedType.BStr)] string instance_uid);
        /// <summary>
        /// Besides its string result this fills four out parameters, two flags and two instance
        /// strings, so a C# caller must supply variables for all four even when it reads only the
        /// return value.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string CommitFilesAndWaitForResult([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string filenames, [In] int timeout, out bool status, out bool success, [MarshalAs(UnmanagedType.BStr)] out string succeeded_instances, [MarshalAs(UnmanagedType.BStr)] out string failed_instances);
        /// <summary>
        /// Query, MoveAndStore and Get return nothing to the caller; DCXREQ also carries
        /// IDCXREQEvents_Event, whose response events are where replies can be handled.
        /// </summary>
        [DispId(6)]
        void Query([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string sop_class_uid, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query);
        /// <summary>
        /// MoveAndStore alone takes a destination AE title and a second port, store_port, separate
        /// from the port of the remote host.
        /// </summary>
        [DispId(7)]
        void MoveAndStore([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string destination_ae_title, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query, [In] ushort store_port);
        [DispId(8)]
        void Get([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query);
        [DispId(9)]
        void Send([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string filenames);
    }

    /// <summary>
    /// The certificate subject and accepted thumbprints are plain strings, while the verification
    /// method and certificate store are enum values.
    /// </summary>
    [ComImport, Guid("48170693-A953-4B8D-98BC-6FD3AAD346BA"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXSEC
    {
        [DispId(1)]
        string CertSubjectName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        string AcceptedThumbprints { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(3)]
        DCXSEC_VERIFICATION_METHOD VerificationMethod { get; [param: In] set; }
        [DispId(4)]
        bool MutualAuthentication { get; [param: In] set; }
        [DispId(5)]
        DCXSEC_CERT_STORE CertStore { get; [param: In] set; }
    }

    /// <summary>
    /// The iterator getters narrow one level at a time and each takes the keys of every level above
    /// it; a series leaf iterator, for example, needs the patient ID, the study UID and the series
    /// UID.
    /// </summary>
    [ComImport, Guid("2A53BA3C-BA39-4DFA-BA43-70B4D7D3DFA1"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXDICOMDIR
    {
        [DispId(1)]
        void Init([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(2)]
        void ScanAndCreate([In, MarshalAs(UnmanagedType.BStr)] string folder, [In] APPLICATION_PROFILE profile, [In, MarshalAs(UnmanagedType.BStr)] string fileset_id, [In] bool recursive);
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator getPatientIterator();
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator getStudyIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id);
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator getSeriesIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id, [In, MarshalAs(UnmanagedType.BStr)] string study_uid);
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator getSeriesLeafIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id, [In, MarshalAs(UnmanagedType.BStr)] string study_uid, [In, MarshalAs(UnmanagedType.BStr)] string series_uid);
    }

    [ComImport, Guid("F2154B31-0207-4F21-8510-B2F944BD465B"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXSR
    {
        [DispId(1)]
        void OpenDictionary([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(2)]
        void CreateNewReport([In, MarshalAs(UnmanagedType.BStr)] string sop_class_uid, [In, MarshalAs(UnmanagedType.BStr)] string title_code);
        [DispId(3)]
        void AddDictContainer([In, MarshalAs(UnmanagedType.BStr)] string code, [In] SR_CONTINUITY continuity);
        [DispId(4)]
        void AddDictTextValue([In, MarshalAs(UnmanagedType.BStr)] string code, [In, MarshalAs(UnmanagedType.BStr)] string text);
        [DispId(5)]
        void UpOneLevel();
        /// <summary>
        /// Object has only a getter, so the report can be read back as a DCXOBJ but not replaced
        /// through this interface.
        /// </summary>
        [DispId(6)]
        DCXOBJ Object { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// IDCXPrintImageBox declares no members, so everything reachable on a DCXPrintImageBox comes
    /// from its event interface.
    /// </summary>
    [ComImport, Guid("DEB19699-5ED6-4529-84B3-757FDE4D9E9F"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXPrintImageBox
    {
    }

    /// <summary>
    /// Each coclass-named interface carries the GUID of its default interface and a CoClass
    /// attribute, which lets C# write new DCXOBJ() and receive a DCXOBJClass; where the object
    /// raises events its event interface is added to the base list.
    /// </summary>
    [ComImport, Guid("5A54CEA3-94AA-11D6-BDC8-00C04F03CA8B"), CoClass(typeof(DCXOBJClass))]
    public interface DCXOBJ : IDCXOBJ { }

    [ComImport, Guid("5A54CEA6-94AA-11D6-BDC8-00C04F03CA8B"), CoClass(typeof(DCXELMClass))]
    public interface DCXELM : IDCXELM { }

    [ComImport, Guid("50DDDE16-A9D6-11D6-BDCC-00C04F03CA8B"), CoClass(typeof(DCXELMIteratorClass))]
    public interface DCXELMIterator : IDCXELMIterator { }

    [ComImport, Guid("36902312-9688-4AE6-9A29-80B0B9505382"), CoClass(typeof(DCXOBJIteratorClass))]
    public interface DCXOBJIterator : IDCXOBJIterator { }

    [ComImport, Guid("3918A38D-EB5A-4425-B903-BDB737639D78"), CoClass(typeof(DCXUIDClass))]
    public interface DCXUID : IDCXUID, _IDCXUIDEvents_Event { }

    [ComImport, Guid("4B845115-673C-408F-A3DC-80BDBBEFB732"), CoClass(typeof(DCXAPPClass))]
    public interface DCXAPP : IDCXAPP, _IDCXAPPEvents_Event { }

    [ComImport, Guid("A528E577-4978-440C-BF83-C31B3D4F6F62"), CoClass(typeof(DCXACCClass))]
    public interface DCXACC : IDCXACC, IDCXACCEvents_Event { }

    [ComImport, Guid("73474043-025C-4471-9435-09BC798CB0EC"), CoClass(typeof(DCXKINClass))]
    public interface DCXKIN : IDCXKIN { }

    [ComImport, Guid("5D6BE776-AA71-4F5B-A505-E22C50EA1CEC"), CoClass(typeof(DCXREQClass))]
    public interface DCXREQ : IDCXREQ, IDCXREQEvents_Event { }

    [ComImport, Guid("48170693-A953-4B8D-98BC-6FD3AAD346BA"), CoClass(typeof(DCXSECClass))]
    public interface DCXSEC : IDCXSEC, _IDCXSECEvents_Event { }

    [ComImport, Guid("2A53BA3C-BA39-4DFA-BA43-70B4D7D3DFA1"), CoClass(typeof(DCXDICOMDIRClass))]
    public interface DCXDICOMDIR : IDCXDICOMDIR { }

    [ComImport, Guid("F2154B31-0207-4F21-8510-B2F944BD465B"), CoClass(typeof(DCXSRClass))]
    public interface DCXSR : IDCXSR { }

    [ComImport, Guid("8A152A06-E50D-4E41-AB6F-0FA659BABE0E"), CoClass(typeof(DCXDICClass))]
    public interface DCXDIC : IDCXDIC, _IDCXDICEvents_Event { }

    [ComImport, Guid("C9107682-4459-49CE-99C0-2E756A73DB9F"), CoClass(typeof(DCXIMGClass))]
    public interface DCXIMG : IDCXIMG, _IDCXIMGEvents_Event { }

    [ComImport, Guid("CBD10230-ED49-4D61-A553-44103D0C59FC"), CoClass(typeof(DCXPrintPageClass))]
    public interface DCXPrintPage : IDCXPrintPage, _IDCXPrintPageEvents_Event { }

    [ComImport, Guid("DF6FCB82-22B3-4893-A044-D264F34CCD5E"), CoClass(typeof(DCXPrintSessionClass))]
    public interface DCXPrintSession : IDCXPrintSession { }

    /// <summary>
    /// DCXPrintImageBox has no CoClass attribute, so unlike the other interfaces here it cannot be
    /// created with new.
    /// </summary>
    [ComImport, Guid("DEB19699-5ED6-4529-84B3-757FDE4D9E9F")]
    public interface DCXPrintImageBox : IDCXPrintImageBox, _IDCXPrintImageBoxEvents_Event { }

    /// <summary>
    /// These outgoing interfaces are IDispatch-only and empty, and their matching _Event interfaces
    /// below declare no events, so UID, dictionary, image and print objects offer nothing to
    /// subscribe to.
    /// </summary>
    [ComImport, Guid("57F1AFD2-8B76-401A-80D0-F5891EC729EE"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXUIDEvents { }

    [ComImport, Guid("BC9C488C-3823-49C9-A9B4-AFAEA5CB52F9"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXPrintPageEvents { }

    [ComImport, Guid("8F5E00E0-5FB6-425D-8F4C-56403839ED54"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXIMGEvents { }

    [ComImport, Guid("518727FD-B2BE-4A4A-B0BA-051AF69E416A"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXPrintImageBoxEvents { }

    [ComImport, Guid("36D5191E-4A76-48B4-8E42-0DFE4C1F8EA1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXDICEvents { }

    /// <summary>
    /// The handler returns a bool to whoever raises OnSecureConnection; ComVisible(false) keeps the
    /// delegate out of the COM view of the assembly.
    /// </summary>
    [ComVisible(false)]
    public delegate bool _IDCXSECEvents_OnSecureConnectionEventHandler([MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [MarshalAs(UnmanagedType.BStr)] string Certificate);

    /// <summary>
    /// ComEventInterface pairs these events with the outgoing interface IDCXREQEvents and the
    /// provider type the runtime uses to wire += subscriptions on COM objects.
    /// </summary>
    [ComEventInterface(typeof(IDCXREQEvents), typeof(IDCXREQEvents_EventProvider)), ComVisible(false)]
    public interface IDCXREQEvents_Event
    {
        event IDCXREQEvents_OnFileSentEventHandler OnFileSent;
        event IDCXREQEvents_OnQueryResponseRecievedEventHandler OnQueryResponseRecieved;
        event IDCXREQEvents_OnMoveResponseRecievedEventHandler OnMoveResponseRecieved;
        event IDCXREQEvents_OnMoveResponseRecievedExEventHandler OnMoveResponseRecievedEx;
        event IDCXREQEvents_OnGetResponseRecievedEventHandler OnGetResponseRecieved;
        event IDCXREQEvents_OnStoreSetupEventHandler OnStoreSetup;
        event IDCXREQEvents_OnStoreDoneEventHandler OnStoreDone;
    }

    [ComEventInterface(typeof(IDCXACCEvents), typeof(IDCXACCEvents_EventProvider)), ComVisible(false)]
    public interface IDCXACCEvents_Event
    {
        /// <summary>
        /// DCXACCClass raises this after answering an incoming N-EVENT-REPORT, passing true when
        /// the event type is 1, then the transaction UID and the two instance lists read from the
        /// report.
        /// </summary>
        event IDCXACCEvents_OnCommitResultEventHandler OnCommitResult;
        /// <summary>
        /// The handler gets the calling and called AE titles, the peer host and a ref accept preset
        /// to whether the called title equals the listener's; leaving it false makes DCXACCClass
        /// reject the association.
        /// </summary>
        event IDCXACCEvents_OnConnectionEventHandler OnConnection;
        /// <summary>
        /// OnStoreSetup receives the file name by ref and may replace it before the object is
        /// written; OnStoreDone then gets that name, a written flag and a ref accept preset to
        /// true.
        /// </summary>
        event IDCXACCEvents_OnStoreSetupEventHandler OnStoreSetup;
        event IDCXACCEvents_OnStoreDoneEventHandler OnStoreDone;
        /// <summary>
        /// Raised when WaitForCommand receives nothing in time; the association stays open, so the
        /// caller can simply wait again.
        /// </summary>
        event IDCXACCEvents_OnTimeoutEventHandler OnTimeout;
        /// <summary>
        /// The handler gets the transaction UID, the instances as "uid;" per instance and a ref
        /// accept preset to true; leaving it true makes DCXACCClass report every listed instance as
        /// committed on the same association.
        /// </summary>
        event IDCXACCEvents_OnStorageCommitRequestEventHandler OnStorageCommitRequest;
        /// <summary>
        /// Raised after a release, abort or closed connection, including one seen while awaiting a
        /// commitment report's response; WaitForCommand returns false from then on until a new
        /// WaitForConnection succeeds.
        /// </summary>
        event IDCXACCEvents_OnAssocEndEventHandler OnAssocEnd;
        /// <summary>
        /// DCXACCClass raises this before it sends the C-ECHO success response.
        /// </summary>
        event IDCXACCEvents_OnEchoEventHandler OnEcho;
        /// <summary>
        /// Having any handler attached is what makes the listener accept Patient Root, Study Root
        /// and worklist FIND contexts; the iterator the handler returns supplies the pending
        /// matches, and null means none.
        /// </summary>
        event IDCXACCEvents_OnFindEventHandler OnFind;
    }

    [ComEventInterface(typeof(_IDCXAPPEvents), typeof(_IDCXAPPEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXAPPEvents_Event
    {
        event _IDCXAPPEvents_OnMaxLogCountEventHandler OnMaxLogCount;
    }

    [ComEventInterface(typeof(_IDCXSECEvents), typeof(_IDCXSECEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXSECEvents_Event
    {
        event _IDCXSECEvents_OnSecureConnectionEventHandler OnSecureConnection;
    }

    [ComEventInterface(typeof(_IDCXUIDEvents), typeof(_IDCXUIDEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXUIDEvents_Event { }

    [ComEventInterface(typeof(_IDCXDICEvents), typeof(_IDCXDICEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXDICEvents_Event { }

    [ComEventInterface(typeof(_IDCXIMGEvents), typeof(_IDCXIMGEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXIMGEvents_Event { }

    [ComEventInterface(typeof(_IDCXPrintPageEvents), typeof(_IDCXPrintPageEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXPrintPageEvents_Event { }

    [ComEventInterface(typeof(_IDCXPrintImageBoxEvents), typeof(_IDCXPrintImageBoxEvents_EventProvider)), ComVisible(false)]
    public interface _IDCXPrintImageBoxEvents_Event { }

    /// <summary>
    /// Mirrors the Windows STATSTG record; a C# struct is laid out sequentially by default, so the
    /// field order here is the marshalled layout and must not change.
    /// </summary>
    public struct tagSTATSTG
    {
        /// <summary>
        /// Marshalled as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        /// <summary>
        /// The size in bytes, held as an unsigned 64-bit value, hence _ULARGE_INTEGER rather than
        /// uint.
        /// </summary>
        public _ULARGE_INTEGER cbSize;
        /// <summary>
        /// mtime, ctime and atime are the modification, creation and last-access times, each in
        /// FILETIME form.
        /// </summary>
        public _FILETIME mtime;
        public _FILETIME ctime;
        public _FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
}
