/*
 * Declares the COM-facing types that cross the interop boundary: event-sink interfaces, a UID
 * interface, stream interfaces, numbered enums and one struct. Interfaces marked
 * InterfaceIsIDispatch are called by DispId, so those numbers must match the native event source.
 * Interfaces based on IUnknown are called by vtable slot, so for them the order of the methods is
 * what counts. Enum values are the integers the native component sends and receives, so
 * renumbering a member changes what crosses the boundary. The delegates at the end give each
 * callback a managed handler type with the same parameter list.
 */
namespace minoVel {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Event sink for requests; each callback is dispatched by its DispId, 1 through 7, and the ref
    /// parameters of OnStoreSetup and OnStoreDone let the handler hand a filename or an accept flag
    /// back to the caller.
    /// </summary>
    [ComImport()]
    [Guid("E9DC98AE-D29D-4A48-B81F-042C8A884E13")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDCXREQEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileSent(bool succeeded, [MarshalAs(UnmanagedType.BStr)] string filename);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnQueryResponseRecieved([MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMoveResponseRecieved(bool succeeded);
        
        /// <summary>
        /// Unlike OnMoveResponseRecieved, which carries only a flag, this passes a status and four
        /// counts, each an unsigned 16-bit value from 0 to 65535.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMoveResponseRecievedEx(ushort status, ushort remaining, ushort completed, ushort failed, ushort warning);
        
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnGetResponseRecieved(ushort status, ushort remaining, ushort completed, ushort failed, ushort warning);
        
        /// <summary>
        /// filename is passed by ref, so a value the handler assigns replaces the one the caller
        /// supplied.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnStoreSetup([MarshalAs(UnmanagedType.BStr)] ref string filename);
        
        /// <summary>
        /// accept_storage is by ref so the handler can answer with its own decision after seeing
        /// filename and storage_status.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnStoreDone([MarshalAs(UnmanagedType.BStr)] string filename, bool storage_status, ref bool accept_storage);
    }
    
    /// <summary>
    /// Dual interface with the same two DispIds, 1 and 2, as the members of DCXUIDClass.
    /// </summary>
    [ComImport()]
    [Guid("3918A38D-EB5A-4425-B903-BDB737639D78")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXUID {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetRoot([In()] [MarshalAs(UnmanagedType.BStr)] string prefix);
        
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string CreateUID([In()] UID_TYPE type);
    }
    
    /// <summary>
    /// default(IMAGE_BITS_ALLOCATED) is 0, which names no member, so an unset field of this type
    /// holds an unnamed value.
    /// </summary>
    public enum IMAGE_BITS_ALLOCATED {
        
        IBA_8 = 8,
        
        IBA_16 = 16,
    }
    
    public enum IMAGE_BITS_STORED {
        
        IBS_8 = 8,
        
        IBS_10 = 10,
        
        IBS_12 = 12,
        
        IBS_16 = 16,
    }
    
    /// <summary>
    /// Each high bit is one less than the matching IMAGE_BITS_STORED value: 8 gives 7, 10 gives 9,
    /// 12 gives 11 and 16 gives 15.
    /// </summary>
    public enum IMAGE_HIGH_BIT {
        
        IHB_7 = 7,
        
        IHB_9 = 9,
        
        IHB_11 = 11,
        
        IHB_15 = 15,
    }
    
    /// <summary>
    /// Starts at 0, so default(IMAGE_PHOTOMETRIC_INTERPRETATION) is IPI_MONOCHROME1.
    /// </summary>
    public enum IMAGE_PHOTOMETRIC_INTERPRETATION {
        
        IPI_MONOCHROME1 = 0,
        
        IPI_MONOCHROME2 = 1,
        
        IPI_RGB = 2,
    }
    
    public enum IMAGE_PIXEL_REPRESENTATION {
        
        IPR_UNSIGNED = 0,
        
        IPR_SIGNED = 1,
    }
    
    public enum IMAGE_PLANAR_CONFIGURATION {
        
        IPC_INTERLEAVE = 0,
        
        IPC_SEPARATED = 1,
    }
    
    /// <summary>
    /// Only 1 and 3 are named; any other sample count is an unnamed value of this enum.
    /// </summary>
    public enum IMAGE_SAMPLES_PER_PIXEL {
        
        ISPP_1 = 1,
        
        ISPP_3 = 3,
    }
    
    /// <summary>
    /// Levels rise in the order listed, from LOG_LEVEL_NONE at 0 to LOG_LEVEL_DEBUG at 5, so a
    /// numeric comparison orders them.
    /// </summary>
    public enum LOG_LEVEL {
        
        LOG_LEVEL_NONE = 0,
        
        LOG_LEVEL_FATAL = 1,
        
        LOG_LEVEL_ERROR = 2,
        
        LOG_LEVEL_WARNING = 3,
        
        LOG_LEVEL_INFO = 4,
        
        LOG_LEVEL_DEBUG = 5,
    }
    
    /// <summary>
    /// CNU_ONLOSSYCOMPRESSION is 0, so it is the value a default-initialized field of this type
    /// holds.
    /// </summary>
    public enum NEW_INSTANCE_CREATION_POLICY {
        
        CNU_ONLOSSYCOMPRESSION = 0,
        
        CNU_ALWAYS = 1,
        
        CNU_NEVER = 2,
    }
    
    public enum PRINT_COLOR_SPACE {
        
        PCS_GRAY = 0,
        
        PCS_COLOR = 1,
    }
    
    public enum PRINT_PAGE_ORIENTATION {
        
        PPO_PORTRAIT = 0,
        
        PPO_LANDSACPE = 1,
    }
    
    /// <summary>
    /// Numbering starts at 1, so default(SR_CONTINUITY) is 0 and matches neither member; the same
    /// holds for SR_GRAPHIC_TYPE, SR_TEMPORAL_RANGE_TYPE and VIDEO_FORMAT.
    /// </summary>
    public enum SR_CONTINUITY {
        
        SR_SEPARATE = 1,
        
        SR_CONTINUOUS = 2,
    }
    
    public enum SR_GRAPHIC_TYPE {
        
        SR_GT_POINT = 1,
        
        SR_GT_MULTIPOINT = 2,
        
        SR_GT_POLYLINE = 3,
        
        SR_GT_CIRCLE = 4,
        
        SR_GT_ELLIPSE = 5,
    }
    
    /// <summary>
    /// Numbering starts at 2, so neither 0 nor 1 names a relationship.
    /// </summary>
    public enum SR_RELATIONSHIP_TYPE {
        
        SR_RT_CONTAINS = 2,
        
        SR_RT_HAS_OBS_CONTEXT = 3,
        
        SR_RT_HAS_ACQ_CONTEXT = 4,
        
        SR_RT_HAS_CONCEPT_MOD = 5,
        
        SR_RT_HAS_PROPERTIES = 6,
        
        SR_RT_INFERRED_FROM = 7,
        
        SR_RT_SELECTED_FROM = 8,
    }
    
    public enum SR_TEMPORAL_RANGE_TYPE {
        
        SR_TR_POINT = 1,
        
        SR_TR_MULTIPOINT = 2,
        
        SR_TR_SEGMENT = 3,
        
        SR_TR_MULTISEGMENT = 4,
        
        SR_TR_BEGIN = 5,
        
        SR_TR_END = 6,
    }
    
    /// <summary>
    /// The video entries run from 12 to 20 and sit 11 above their VIDEO_FORMAT counterparts:
    /// TS_MPEG4 is 14 while VIDEO_FORMAT.MPEG4 is 3. Converting between the two enums therefore
    /// needs that offset or an explicit mapping, not a plain cast.
    /// </summary>
    public enum TRANSFER_SYNTAX {
        
        TS_OTHER = 0,
        
        TS_LEI = 1,
        
        TS_LEE = 2,
        
        TS_BEE = 3,
        
        TS_LOSSLESS_JPEG_DEFAULT = 4,
        
        TS_LOSSLESS_JPEG_ANY_PREDICTOR = 5,
        
        TS_JPEG = 6,
        
        TS_RLE = 7,
        
        TS_JPEG_2000_LOSSLESS_ONLY = 8,
        
        TS_JPEG_2000 = 9,
        
        TS_JPEG_2000_P2_LOSSLESS_ONLY = 10,
        
        TS_JPEG_2000_P2 = 11,
        
        TS_MPEG2_MAIN_PROFILE_AT_MAIN_LEVEL = 12,
        
        TS_MPEG2_MAIN_PROFILE_AT_HIGH_LEVEL = 13,
        
        TS_MPEG4 = 14,
        
        TS_MPEG4_BD_COMP = 15,
        
        TS_MPEG4_4_2_2D = 16,
        
        TS_MPEG4_4_2_3D = 17,
        
        TS_MPEG4_4_2_STEREO = 18,
        
        TS_HEVC_MAIN_PROFILE = 19,
        
        TS_HEVC_MAIN_10_PROFILE = 20,
    }
    
    /// <summary>
    /// UID_TYPE_OTHER is 0, the value a default-initialized UID_TYPE holds; CreateUID takes one of
    /// these.
    /// </summary>
    public enum UID_TYPE {
        
        UID_TYPE_OTHER = 0,
        
        UID_TYPE_STUDY = 1,
        
        UID_TYPE_SERIES = 2,
        
        UID_TYPE_INSTANCE = 3,
        
        UID_TYPE_SCM_TRANSACTION = 4,
        
        UID_TYPE_MPPS = 5,
    }
    
    public enum VIDEO_FORMAT {
        
        MPEG2_AT_MAIN_LEVEL = 1,
        
        MPEG2_AT_HIGH_LEVEL = 2,
        
        MPEG4 = 3,
        
        MPEG4_BD_COMPATIBLE = 4,
        
        MPEG4_4_2_2D = 5,
        
        MPEG4_4_2_3D = 6,
        
        MPEG4_4_2_STEREO = 7,
        
        HEVC_MAIN_PROFILE = 8,
        
        HEVC_MAIN_10_PROFILE = 9,
    }
    
    /// <summary>
    /// Values run without gaps from 0 to 43, so any value below 0 or above 43 names no member.
    /// </summary>
    public enum VR_CODE {
        
        VR_CODE_AE = 0,
        
        VR_CODE_AS = 1,
        
        VR_CODE_AT = 2,
        
        VR_CODE_CS = 3,
        
        VR_CODE_DA = 4,
        
        VR_CODE_DS = 5,
        
        VR_CODE_DT = 6,
        
        VR_CODE_FL = 7,
        
        VR_CODE_FD = 8,
        
        VR_CODE_IS = 9,
        
        VR_CODE_LO = 10,
        
        VR_CODE_LONGTEXT = 11,
        
        VR_CODE_OB = 12,
        
        VR_CODE_OF = 13,
        
        VR_CODE_OW = 14,
        
        VR_CODE_PN = 15,
        
        VR_CODE_SH = 16,
        
        VR_CODE_SL = 17,
        
        VR_CODE_SQ = 18,
        
        VR_CODE_SS = 19,
        
        VR_CODE_ST = 20,
        
        VR_CODE_TM = 21,
        
        VR_CODE_UI = 22,
        
        VR_CODE_UL = 23,
        
        VR_CODE_US = 24,
        
        VR_CODE_UT = 25,
        
        VR_CODE_ox = 26,
        
        VR_CODE_xs = 27,
        
        VR_CODE_lt = 28,
        
        VR_CODE_na = 29,
        
        VR_CODE_up = 30,
        
        VR_CODE_item = 31,
        
        VR_CODE_metainfo = 32,
        
        VR_CODE_dataset = 33,
        
        VR_CODE_fileFormat = 34,
        
        VR_CODE_dicomDir = 35,
        
        VR_CODE_dirRecord = 36,
        
        VR_CODE_pixelSQ = 37,
        
        VR_CODE_pixelItem = 38,
        
        VR_CODE_UNKNOWN = 39,
        
        VR_CODE_UN = 40,
        
        VR_CODE_PixelData = 41,
        
        VR_CODE_OverlayData = 42,
        
        VR_CODE_UNKNOWN2B = 43,
    }
    
    /// <summary>
    /// Sequential layout with Pack 4 keeps the two 32-bit halves in this order for the native side.
    /// The 64-bit value is ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime, so high 1 and low 0
    /// give 4294967296.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _FILETIME {
        
        public uint dwLowDateTime;
        
        public uint dwHighDateTime;
    }
    
    /// <summary>
    /// Dispatch-only sink with a single callback, OnMaxLogCount at DispId 1; new_file_name is by
    /// ref so the handler can return a name to the caller.
    /// </summary>
    [ComImport()]
    [Guid("3B73F109-11A0-4716-930C-8CACB90AAEE2")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IDCXAPPEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMaxLogCount(int count, [MarshalAs(UnmanagedType.BStr)] string closed_file_name, [MarshalAs(UnmanagedType.BStr)] ref string new_file_name);
    }
    
    /// <summary>
    /// Based on IUnknown, so calls go through vtable slots in declaration order rather than by
    /// DispId; reordering these two methods changes which native method each call reaches.
    /// </summary>
    [ComImport()]
    [Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISequentialStream {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteRead(out byte pv, [In()] uint cb, out uint pcbRead);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteWrite([In()] ref byte pv, [In()] uint cb, out uint pcbWritten);
    }
    
    /// <summary>
    /// Managed interface inheritance does not extend the COM vtable, so RemoteRead and RemoteWrite
    /// are declared again here. They come first to keep their slots ahead of RemoteSeek and the
    /// rest.
    /// </summary>
    [ComImport()]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream : ISequentialStream {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteRead(out byte pv, [In()] uint cb, out uint pcbRead);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteWrite([In()] ref byte pv, [In()] uint cb, out uint pcbWritten);
        
        /// <summary>
        /// Positions are passed as _LARGE_INTEGER and _ULARGE_INTEGER, and dwOrigin selects the
        /// base the move is measured from.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteSeek([In()] _LARGE_INTEGER dlibMove, [In()] uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSize([In()] _ULARGE_INTEGER libNewSize);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteCopyTo([In()] [MarshalAs(UnmanagedType.Interface)] IStream pstm, [In()] _ULARGE_INTEGER cb, out _ULARGE_INTEGER pcbRead, out _ULARGE_INTEGER pcbWritten);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Commit([In()] uint grfCommitFlags);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Revert();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LockRegion([In()] _ULARGE_INTEGER libOffset, [In()] _ULARGE_INTEGER cb, [In()] uint dwLockType);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockRegion([In()] _ULARGE_INTEGER libOffset, [In()] _ULARGE_INTEGER cb, [In()] uint dwLockType);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stat(out tagSTATSTG pstatstg, [In()] uint grfStatFlag);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IStream ppstm);
    }
    
    /// <summary>
    /// ComVisible(false) keeps these handler delegates out of what is exposed to COM; each matches
    /// the parameter list of the callback of the same name.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnFileSentEventHandler(bool succeeded, [MarshalAs(UnmanagedType.BStr)] string filename);
    
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnGetResponseRecievedEventHandler(ushort status, ushort remaining, ushort completed, ushort failed, ushort warning);
    
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnMoveResponseRecievedEventHandler(bool succeeded);
    
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnMoveResponseRecievedExEventHandler(ushort status, ushort remaining, ushort completed, ushort failed, ushort warning);
    
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnQueryResponseRecievedEventHandler([MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
    
    /// <summary>
    /// accept_storage is by ref, so when this delegate is multicast each target sees the value the
    /// previous one left.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnStoreDoneEventHandler([MarshalAs(UnmanagedType.BStr)] string filename, bool storage_status, ref bool accept_storage);
    
    [ComVisible(false)]
    public delegate void IDCXREQEvents_OnStoreSetupEventHandler([MarshalAs(UnmanagedType.BStr)] ref string filename);
    
    [ComVisible(false)]
    public delegate void _IDCXAPPEvents_OnMaxLogCountEventHandler(int count, [MarshalAs(UnmanagedType.BStr)] string closed_file_name, [MarshalAs(UnmanagedType.BStr)] ref string new_file_name);
}
