/*
 * Declares the managed view of several native COM interfaces, together with a video-properties
 * struct and the delegates for the acceptor event sink. The Guid and DispId on each declaration
 * are what the runtime uses to bind a call to the native object, so they must stay equal to the
 * native type library. IDCXAPP creates DCXOBJ, DCXELM and DCXOBJIterator instances, IDCXACC
 * returns a DCXOBJ from TakeStoredObject, and IDCXKIN takes objects directly or by file name and
 * exposes an Object.
 */
using System;
using System.Runtime.InteropServices;

namespace minoVel
{
    #region BeforeInterfaces

    /// <summary>
    /// Sequential layout with Pack 4: a 4-byte enum followed by six 16-bit fields, 16 bytes in all,
    /// in the order the native side reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct ENCAPSULATED_VIDEO_PROPS
    {
        public minoVel.VIDEO_FORMAT VideoFormat;
        /// <summary>
        /// Each short field holds at most 32767, which caps the dimensions, the aspect-ratio terms,
        /// the frame duration and the frame count.
        /// </summary>
        public short width;
        public short Height;
        public short PixelAspectRatioX;
        public short PixelAspectRatioY;
        public short FrameDurationMiliSec;
        public short NumberOfFrames;
    }
    #endregion
    [ComImport, Guid("A528E577-4978-440C-BF83-C31B3D4F6F62"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXACC
    {
        /// <summary>
        /// port is unsigned 16-bit, so it takes 0 to 65535 and a negative port cannot be expressed;
        /// timeout is a signed int.
        /// </summary>
        [DispId(0x00000001)]
        bool WaitForConnection([In, MarshalAs(UnmanagedType.BStr)] string ae_title, [In] ushort port, [In] int timeout);
        [DispId(0x00000002)]
        bool WaitForCommand([In] int timeout);
        /// <summary>
        /// TakeStoredObject takes no argument, so which DCXOBJ it returns depends only on the
        /// acceptor's own state; it comes back as an interface pointer.
        /// </summary>
        [DispId(0x00000008)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJ TakeStoredObject();
        [DispId(0x00000009)]
        DCXSEC SecurityContext { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
    }

    // Declaration for interface IDCXELM
    [ComImport, Guid("5A54CEA6-94AA-11D6-BDC8-00C04F03CA8B"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXELM
    {
        /// <summary>
        /// UnmanagedType.Struct on an object marshals it as a VARIANT, so Value can carry any type
        /// a VARIANT holds, from a number or string to an array.
        /// </summary>
        [DispId(0x00000001)]
        object Value { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(0x00000002)]
        void Init([In] int Tag);
        [DispId(0x00000003)]
        int Tag { get; }
        [DispId(0x00000004)]
        VR_CODE ValueRepresentation { get; [param: In] set; }
        [DispId(0x00000005)]
        uint Length { get; [param: In] set; }
        [DispId(0x00000006)]
        object ValueArray { [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(0x00000009)]
        void SetValueFromFile([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int offset, [In] int Length);
        /// <summary>
        /// SetRawData and GetRawData pass the value and length as 32-bit ints; the Ex versions
        /// below widen the value to a long.
        /// </summary>
        [DispId(0x0000000a)]
        void SetRawData([In] int newVal, [In] int newLen);
        [DispId(0x0000000b)]
        void GetRawData(out int Val, out int Len);
        /// <summary>
        /// Unlike SetValueFromFile, the offset is a long and the length a uint, so offsets past
        /// 2147483647 and lengths up to 4294967295 can be expressed.
        /// </summary>
        [DispId(0x0000000c)]
        void SetValueFromFileEx([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] long offset, [In] uint Length);
        [DispId(0x0000000d)]
        void SetRawDataEx([In] long newVal, [In] int newLen);
        [DispId(0x0000000e)]
        void GetRawDataEx(out long Val, out int Len);
    }

    // Declaration for interface IDCXELMIterator
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("50DDDE16-A9D6-11D6-BDCC-00C04F03CA8B")]
    public interface IDCXELMIterator
    {
        /// <summary>
        /// The three members form a cursor: test AtEnd, read the current element with Get, then
        /// call Next, repeating until AtEnd returns true.
        /// </summary>
        [DispId(0x00000001)]
        bool AtEnd();
        [DispId(0x00000002)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXELM Get();
        [DispId(0x00000003)]
        void Next();
    }

    // Declaration for interface IDCXACCEvents
    #region Definitions for IDCXACCEvents Events
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnCommitResultEventHandler(bool status, [MarshalAs(UnmanagedType.BStr)] string transaction_uid, [MarshalAs(UnmanagedType.BStr)] string succeeded_instances, [MarshalAs(UnmanagedType.BStr)] string failed_instances);
    /// <summary>
    /// accept_connection is by ref, so a handler answers the connection by assigning it; when the
    /// delegate is multicast, each target sees the value the previous one left.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnConnectionEventHandler([MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [MarshalAs(UnmanagedType.BStr)] string called_ae_title, [MarshalAs(UnmanagedType.BStr)] string calling_host, ref bool accept_connection);
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnStoreSetupEventHandler([MarshalAs(UnmanagedType.BStr)] ref string filename);
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnStoreDoneEventHandler([MarshalAs(UnmanagedType.BStr)] string filename, bool storage_status, ref bool accept_storage);
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnTimeoutEventHandler();
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnStorageCommitRequestEventHandler([MarshalAs(UnmanagedType.BStr)] string transaction_uid, [MarshalAs(UnmanagedType.BStr)] string instances, ref bool accept_storage_commit);
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnAssocEndEventHandler();
    [ComVisible(false)]
    public delegate void IDCXACCEvents_OnEchoEventHandler();
    /// <summary>
    /// OnFind is the only callback here that returns a value; if a multicast instance is invoked,
    /// only the last target's DCXOBJIterator is returned.
    /// </summary>
    [ComVisible(false)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public delegate DCXOBJIterator IDCXACCEvents_OnFindEventHandler([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ identifier);
    #endregion
    /// <summary>
    /// Dispatch-only sink, so the native side reaches each callback by its DispId, 1 through 9, and
    /// the order of declaration does not matter.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("5AFB516C-A337-4F4E-9445-D4B49AFFCFB3"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IDCXACCEvents
    {
        [DispId(0x00000001)]
        void OnCommitResult(bool status, [MarshalAs(UnmanagedType.BStr)] string transaction_uid, [MarshalAs(UnmanagedType.BStr)] string succeeded_instances, [MarshalAs(UnmanagedType.BStr)] string failed_instances);
        [DispId(0x00000002)]
        void OnConnection([MarshalAs(UnmanagedType.BStr)] string calling_ae_title, [MarshalAs(UnmanagedType.BStr)] string called_ae_title, [MarshalAs(UnmanagedType.BStr)] string calling_host, ref bool accept_connection);
        [DispId(0x00000003)]
        void OnStoreSetup([MarshalAs(UnmanagedType.BStr)] ref string filename);
        [DispId(0x00000004)]
        void OnStoreDone([MarshalAs(UnmanagedType.BStr)] string filename, bool storage_status, ref bool accept_storage);
        [DispId(0x00000005)]
        void OnTimeout();
        [DispId(0x00000006)]
        void OnStorageCommitRequest([MarshalAs(UnmanagedType.BStr)] string transaction_uid, [MarshalAs(UnmanagedType.BStr)] string instances, ref bool accept_storage_commit);
        [DispId(0x00000007)]
        void OnAssocEnd();
        [DispId(0x00000008)]
        void OnEcho();
        [DispId(0x00000009)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator OnFind([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ identifier);
    }

    // Declaration for interface IDCXAPP
    [ComImport, Guid("4B845115-673C-408F-A3DC-80BDBBEFB732"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXAPP
    {
        [DispId(0x00000001)]
        void StartLogging([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(0x00000002)]
        void StopLogging();
        [DispId(0x00000003)]
        LOG_LEVEL LogLevel { get; [param: In] set; }
        [DispId(0x00000004)]
        int ConnectionTimeout { get; [param: In] set; }
        /// <summary>
        /// WriteToLog takes its own LOG_LEVEL for each message, separate from the LogLevel property
        /// above.
        /// </summary>
        [DispId(0x00000007)]
        void WriteToLog([In] LOG_LEVEL LogLevel, [In, MarshalAs(UnmanagedType.BStr)] string message);
        [DispId(0x00000008)]
        void FlushLog();
        /// <summary>
        /// The three factory methods return DCXOBJ, DCXELM and DCXOBJIterator objects as interface
        /// pointers.
        /// </summary>
        [DispId(0x00000009)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJ CreateDCXOBJ();
        [DispId(0x0000000a)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXELM CreateDCXELM();
        [DispId(0x0000000b)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXOBJIterator CreateDCXOBJIterator();
    }

    // Declaration for interface IDCXDIC
    [ComImport, Guid("8A152A06-E50D-4E41-AB6F-0FA659BABE0E"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXDIC
    {
        /// <summary>
        /// LookupTagByName returns the tag as an int, the same type IDCXELM.Init and Tag use, while
        /// LookupTag takes a DICOM_TAGS_ENUM and returns nothing.
        /// </summary>
        [DispId(0x00000001)]
        int LookupTagByName([In, MarshalAs(UnmanagedType.BStr)] string tagname);
        [DispId(0x00000002)]
        void LookupTag([In] DICOM_TAGS_ENUM Tag);
    }

    // Declaration for interface IDCXIMG
    [ComImport, Guid("C9107682-4459-49CE-99C0-2E756A73DB9F"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXIMG
    {
        [DispId(0x00000001)]
        void LoadFile([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(0x00000002)]
        void SaveBitmap(int frame, [MarshalAs(UnmanagedType.BStr)] string filename);
        /// <summary>
        /// SetWindow and GetWindow exchange the same pair, center then width, as doubles;
        /// GetHistogramWindow also returns that pair, given a threshold argument.
        /// </summary>
        [DispId(0x00000003)]
        void SetWindow([In] double center, [In] double width);
        [DispId(0x00000004)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DCXIMG ScaledImage([In] int new_width, [In] int new_height);
        [DispId(0x00000006)]
        void GetBitmap([In] int frameNo, [In] int bufferSizeInBytes, [In] uint bufPtr);
        [DispId(0x00000009)]
        void GetWindow(out double center, out double width);
        [DispId(0x0000000c)]
        void GetHistogramWindow([In] double threshold, out double center, out double width);
    }

    // Declaration for interface IDCXKIN
    [ComImport, Guid("73474043-025C-4471-9435-09BC798CB0EC"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXKIN
    {
        /// <summary>
        /// Objects can be added either as a DCXOBJ or by file name, and Object exposes the result
        /// through a getter only.
        /// </summary>
        [DispId(0x00000001)]
        void AddFromObject([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
        [DispId(0x00000002)]
        void AddFromFile([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(0x00000003)]
        DCXOBJ Object { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
