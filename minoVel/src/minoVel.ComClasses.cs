/*
 * Declares managed wrappers for four COM classes: each is marked ComImport with a Guid, so
 * constructing one makes the runtime create the registered COM object, and each extern member
 * forwards through the interfaces the class lists, with strings passed as BSTRs. DCXREQClass holds
 * the network calls, which all take calling and called AE titles, a host and a ushort port, and it
 * raises events through its source interface. A DCXSECClass settings object can be handed to
 * DCXREQClass through SecurityContext. DCXDICOMDIRClass and DCXSRClass produce DCXOBJIterator and
 * DCXOBJ values, the object type that the MPPS, Query, MoveAndStore and Get calls take.
 */
namespace minoVel
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComSourceInterfaces takes a list of interface names ended by a double null, so the event
    /// source is IDCXREQEvents. ClassInterface None means no class interface is generated, so
    /// callers reach the object only through IDCXREQ, DCXREQ and the event interface.
    /// </summary>
    [ComImport, Guid("BCB1F70B-EFE9-4091-98B8-0FA5082FD418"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("minoVel.IDCXREQEvents\0\0")]
    public class DCXREQClass : IDCXREQ, DCXREQ, IDCXREQEvents_Event
    {
        /// <summary>
        /// Late-bound callers dispatch by number, so each DispId must match the one in the type
        /// library. Changing or reusing a number sends calls to the wrong member.
        /// </summary>
        [DispId(1)]
        public virtual extern DCXSEC SecurityContext { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
        /// <summary>
        /// Echo returns nothing. With default interop signatures, a failing HRESULT from the COM
        /// call surfaces as a COMException, as it does for every method here.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Echo([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port);
        /// <summary>
        /// The returned BSTR is converted to a managed string, and the native copy is freed by the
        /// marshaler.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string MPPS_Create([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
        /// <summary>
        /// MPPS_Set takes the same connection arguments and DCXOBJ as MPPS_Create, plus an
        /// instance_uid string.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void MPPS_Set([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj, [In, MarshalAs(UnmanagedType.BStr)] string instance_uid);
        /// <summary>
        /// Four results come back through out parameters alongside the returned string. The out
        /// strings are allocated by the COM side and converted like the return value. filenames is
        /// one string, not an array, and timeout is a plain int.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string CommitFilesAndWaitForResult([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string filenames, [In] int timeout, out bool status, out bool success, [MarshalAs(UnmanagedType.BStr)] out string succeeded_instances, [MarshalAs(UnmanagedType.BStr)] out string failed_instances);
        /// <summary>
        /// Query returns nothing, so callers receive its results only through
        /// OnQueryResponseRecieved.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Query([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string sop_class_uid, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query);
        /// <summary>
        /// MoveAndStore takes two ushorts: port for the peer and store_port as a separate value.
        /// Both are limited to 0 to 65535.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void MoveAndStore([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string destination_ae_title, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query, [In] ushort store_port);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Get([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ query);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Send([In, MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string called_ae_title, [In, MarshalAs(UnmanagedType.BStr)] string host, [In] ushort port, [In, MarshalAs(UnmanagedType.BStr)] string filenames);
        /// <summary>
        /// These extern events add and remove handlers through the connection point of
        /// IDCXREQEvents. Handlers run when the COM object calls back, and an event with no
        /// subscribers has no callback to raise.
        /// </summary>
        public virtual extern event IDCXREQEvents_OnFileSentEventHandler OnFileSent;
        public virtual extern event IDCXREQEvents_OnQueryResponseRecievedEventHandler OnQueryResponseRecieved;
        public virtual extern event IDCXREQEvents_OnMoveResponseRecievedEventHandler OnMoveResponseRecieved;
        public virtual extern event IDCXREQEvents_OnMoveResponseRecievedExEventHandler OnMoveResponseRecievedEx;
        public virtual extern event IDCXREQEvents_OnGetResponseRecievedEventHandler OnGetResponseRecieved;
        public virtual extern event IDCXREQEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual extern event IDCXREQEvents_OnStoreDoneEventHandler OnStoreDone;
    }

    /// <summary>
    /// The source interface here is _IDCXSECEvents, with OnSecureConnection as its single event.
    /// </summary>
    [ComImport, Guid("EF988C74-3009-4FDB-BE31-D1D4E448B1B5"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("minoVel._IDCXSECEvents\0\0")]
    public class DCXSECClass : IDCXSEC, DCXSEC, _IDCXSECEvents_Event
    {
        [DispId(1)]
        public virtual extern string CertSubjectName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        public virtual extern string AcceptedThumbprints { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Both enum-typed properties cross the COM boundary as their underlying integer values.
        /// </summary>
        [DispId(3)]
        public virtual extern DCXSEC_VERIFICATION_METHOD VerificationMethod { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(4)]
        public virtual extern bool MutualAuthentication { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(5)]
        public virtual extern DCXSEC_CERT_STORE CertStore { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        public virtual extern event _IDCXSECEvents_OnSecureConnectionEventHandler OnSecureConnection;
    }

    /// <summary>
    /// This class lists no ComSourceInterfaces, so it exposes no events, and its results come only
    /// from return values.
    /// </summary>
    [ComImport, Guid("C4A3FBD9-CE0E-4BDC-8456-A8B21B13487A"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class DCXDICOMDIRClass : IDCXDICOMDIR, DCXDICOMDIR
    {
        /// <summary>
        /// Init and ScanAndCreate both return nothing, so any state they set up stays inside the
        /// COM object for the iterator calls below.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Init([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ScanAndCreate([In, MarshalAs(UnmanagedType.BStr)] string folder, [In] APPLICATION_PROFILE profile, [In, MarshalAs(UnmanagedType.BStr)] string fileset_id, [In] bool recursive);
        /// <summary>
        /// The iterators narrow level by level. getStudyIterator needs a patient_id,
        /// getSeriesIterator adds a study_uid, and getSeriesLeafIterator adds a series_uid, so a
        /// caller walks patients first and then feeds each level's keys into the next call.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DCXOBJIterator getPatientIterator();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DCXOBJIterator getStudyIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DCXOBJIterator getSeriesIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id, [In, MarshalAs(UnmanagedType.BStr)] string study_uid);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DCXOBJIterator getSeriesLeafIterator([In, MarshalAs(UnmanagedType.BStr)] string patient_id, [In, MarshalAs(UnmanagedType.BStr)] string study_uid, [In, MarshalAs(UnmanagedType.BStr)] string series_uid);
    }

    /// <summary>
    /// The report calls return nothing and act on state held inside the COM object, so their order
    /// decides the content that Object later exposes.
    /// </summary>
    [ComImport, Guid("53E8FECF-E35C-4D15-B485-CF6798F858D3"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class DCXSRClass : IDCXSR, DCXSR
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OpenDictionary([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CreateNewReport([In, MarshalAs(UnmanagedType.BStr)] string sop_class_uid, [In, MarshalAs(UnmanagedType.BStr)] string title_code);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddDictContainer([In, MarshalAs(UnmanagedType.BStr)] string code, [In] SR_CONTINUITY continuity);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddDictTextValue([In, MarshalAs(UnmanagedType.BStr)] string code, [In, MarshalAs(UnmanagedType.BStr)] string text);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void UpOneLevel();
        /// <summary>
        /// Object has only a getter. It returns the report as a DCXOBJ, the type the DCXREQClass
        /// calls accept.
        /// </summary>
        [DispId(6)]
        public virtual extern DCXOBJ Object { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
