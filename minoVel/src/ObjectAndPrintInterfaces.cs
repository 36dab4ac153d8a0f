/*
 * Declares the managed views of four COM dual interfaces: a print page, a print session, an object
 * that holds elements, and an iterator over such objects. No managed logic runs here, because
 * every member is an extern InternalCall that the runtime forwards to the COM server behind the
 * interface. The print interfaces take and return DCXOBJ values, so that object type links page,
 * session and iterator calls. Each interface's Guid, member order, DispIds and parameter types
 * form a binary contract with the server, so any edit must match the server's own definition
 * exactly.
 */
namespace minoVel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the interface identifier the runtime uses when it queries the server. FDual lets
    /// callers bind either through the vtable or through IDispatch by DispId. FNonExtensible fixes
    /// the dispatch member set to what is listed here.
    /// </summary>
    [ComImport, Guid("CBD10230-ED49-4D61-A553-44103D0C59FC"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXPrintPage
    {
        /// <summary>
        /// For a ComImport interface, vtable slots follow declaration order and not DispId order.
        /// Print therefore stays in the first slot even though its DispId is 4, and inserting or
        /// moving a member shifts every later slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Print();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void SetImageBox([In] int boxId, [MarshalAs(UnmanagedType.Interface), In] DCXPrintImageBox box);
        /// <summary>
        /// Takes the same box id and box as SetImageBox plus an attributes object of the shared
        /// DCXOBJ type, all marshaled as COM interface pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        void SetImageBoxEx([In] int boxId, [In, MarshalAs(UnmanagedType.Interface)] DCXPrintImageBox box, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ image_attributes);
        /// <summary>
        /// The return attribute makes the result come back as a COM interface pointer, which the
        /// runtime wraps before handing it to managed code.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        DCXPrintImageBox GetImageBox([In] int boxId);
    }

    [ComImport, Guid("DF6FCB82-22B3-4893-A044-D264F34CCD5E"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXPrintSession
    {
        /// <summary>
        /// CreatePage and CreatePageEx differ only by the extra DCXOBJ attributes argument, and
        /// DeletePage takes the same page type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void CreatePage([MarshalAs(UnmanagedType.Interface), In] DCXPrintPage page);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void CreatePageEx([In] [MarshalAs(UnmanagedType.Interface)] DCXPrintPage page, [MarshalAs(UnmanagedType.Interface), In] DCXOBJ page_attributes);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void DeletePage([MarshalAs(UnmanagedType.Interface), In] DCXPrintPage page);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        DCXOBJ GetPrinterInfo();
        /// <summary>
        /// WaitForPrinterInfo returns the same DCXOBJ type as GetPrinterInfo but takes an int count
        /// of seconds.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        DCXOBJ WaitForPrinterInfo([In] int secondsToWait);
    }

    /// <summary>
    /// Unlike the other three interfaces here, this one lacks FNonExtensible, so its IDispatch
    /// member set is not declared fixed.
    /// </summary>
    [ComImport, Guid("5A54CEA3-94AA-11D6-BDC8-00C04F03CA8B"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IDCXOBJ
    {
        /// <summary>
        /// getElementByTag, createElement, getNextSequence, getElementsByTag, RemoveElement and
        /// GetElement all key on the same int tag.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELM getElementByTag([In] int Tag);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELM createElement([In] int Tag);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void insertElement([MarshalAs(UnmanagedType.Interface), In] DCXELM e);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELMIterator iterator();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void Dump([MarshalAs(UnmanagedType.BStr), In] string filename);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void openFile([MarshalAs(UnmanagedType.BStr), In] string filePath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        void saveFile([MarshalAs(UnmanagedType.BStr), In] string storagePath);
        /// <summary>
        /// These attributes still apply to GetPixelDataRef below, because the blank line does not
        /// detach them from it.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]

        uint GetPixelDataRef();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        void Decode();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        DCXOBJ ClipImage([In] int left, [In] int top, [In] int right, [In] int bottom, [In] int z);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        void insertNextElement([In, MarshalAs(UnmanagedType.Interface)] DCXELM e);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        DCXOBJ getNextSequence([In] int Tag);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELMIterator getElementsByTag([In] int Tag);
        /// <summary>
        /// FileMetaInfoExists is get-only, and its getter takes a vtable slot at this position,
        /// between getElementsByTag and ReadBuffer.
        /// </summary>
        [DispId(14)]
        bool FileMetaInfoExists { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void ReadBuffer([In] int buffer, [In] int Length);
        [DispId(16), MethodImpl(MethodImplOptions.InternalCall)]
        void EncodeLosslessJpeg();
        [DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
        void EncodeJpeg(int quality);
        /// <summary>
        /// DispIds switch from decimal to hex here without changing their meaning: 0x12 is 18, 0x16
        /// is 22, and 0x23 is 35.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        void MakePaletteColor();
        [DispId(0x13)]
        DCXOBJ FileMetaInfo { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] TRANSFER_SYNTAX TransferSyntax, [In] int quality, [In, MarshalAs(UnmanagedType.BStr)] string workDir);
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)]
        void SetJpegFrames([In, MarshalAs(UnmanagedType.BStr)] string filenames);
        /// <summary>
        /// As with GetPixelDataRef, these attributes bind to SetBMPFrames across the blank line.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]

        void SetBMPFrames([In, MarshalAs(UnmanagedType.BStr)] string filenames);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELM RemoveElement([In] int Tag);
        [DispId(0x1a), MethodImpl(MethodImplOptions.InternalCall)]
        void ScaleImage([In] int newWidth, [In] int newHeight);
        /// <summary>
        /// ReadBufferEx takes two uint values where ReadBuffer takes two int values. Parameter
        /// widths are part of the native call frame, so changing one breaks the call.
        /// </summary>
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        void ReadBufferEx([In] uint bufPtr, [In] uint bufLen);
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        int GetEncapsulatedFrameLength([In] int frameNumber);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(30)]
        void GetEncapsulatedFrameData([In] int frameNumber, [In] ulong bufPtr, [In] int bufLen);
        /// <summary>
        /// Returns an int and also writes a uint through the out parameter, both supplied by the
        /// server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)]
        int GetEncapsulatedFrameRef([In] int frameNumber, out uint ptr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
        void Write([MarshalAs(UnmanagedType.Interface), In] IStream stream);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall)]
        DCXELM GetElement([In] int Tag);
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall)]
        void SetVideoStream([MarshalAs(UnmanagedType.BStr), In] string filename, [In] ENCAPSULATED_VIDEO_PROPS props);
        [DispId(0x23), MethodImpl(MethodImplOptions.InternalCall)]
        void EncodeJpeg2000([In] double compress_ratio);
    }

    /// <summary>
    /// Every member except Insert takes no arguments, so the iterator's position is state kept
    /// inside the server object.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("36902312-9688-4AE6-9A29-80B0B9505382")]
    public interface IDCXOBJIterator
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        bool AtEnd();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        DCXOBJ Get();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Next();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void Insert([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);
    }
}
