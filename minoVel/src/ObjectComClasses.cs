/*
 * Declares creatable COM classes, each bound by its Guid to a native server class. Constructing
 * one with new asks COM to create the server object, and every extern member forwards to it. Each
 * class implements an I-prefixed interface plus a second interface of the same base name. The
 * image and print page classes also name an event source through ComSourceInterfaces, so handlers
 * can be attached. DCXOBJ is what the kin, object iterator, print page and print session classes
 * take or return, while the object class itself hands out elements and element iterators.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace minoVel
{

    /// <summary>
    /// ComImport with FCanCreate lets `new DCXELMClass()` create the native object through COM.
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so the object
    /// is reached only through the interfaces listed.
    /// </summary>
    [ComImport]
    [Guid("71A4E4A0-0CC8-4DC4-820B-B7F27215EB7A")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DCXELMClass : IDCXELM, DCXELM
    {
        /// <summary>
        /// UnmanagedType.Struct marshals an object as a VARIANT, so the CLR type seen at run time
        /// depends on what the server stores. Callers should test the type rather than assume one.
        /// </summary>
        [DispId(1)]
        public extern virtual object Value { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }

        /// <summary>
        /// Tag has no setter; Init, which takes an int tag, is the only member here that receives
        /// one.
        /// </summary>
        [DispId(3)]
        public extern virtual int Tag { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(4)]
        public extern virtual VR_CODE ValueRepresentation { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }

        [DispId(5)]
        public extern virtual uint Length { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }

        /// <summary>
        /// ValueArray is also a VARIANT but is get-only, unlike Value.
        /// </summary>
        [DispId(6)]
        public extern virtual object ValueArray { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }

        /// <summary>
        /// Offset and length are int here. SetValueFromFileEx below takes a long offset and a uint
        /// length, so an offset above 2,147,483,647 can only be expressed through the Ex form.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetValueFromFile([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int offset, [In] int Length);

        /// <summary>
        /// Declaration order here need not follow DispId order: Init carries DispId 2 yet appears
        /// after SetValueFromFile with DispId 9. Dispatch binds by the number.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void Init([In] int Tag);

        /// <summary>
        /// SetRawData and GetRawData carry the value as a 32-bit int, while SetRawDataEx and
        /// GetRawDataEx below carry it as a 64-bit long. Both forms keep the length as an int.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetRawData([In] int newVal, [In] int newLen);

        /// <summary>
        /// Both results come back through out parameters, so nothing is returned directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public extern virtual void GetRawData(out int Val, out int Len);

        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetValueFromFileEx([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] long offset, [In] uint Length);

        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetRawDataEx([In] long newVal, [In] int newLen);

        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void GetRawDataEx(out long Val, out int Len);

    }

    /// <summary>
    /// Exposes only AtEnd, Get and Next with DispIds 1 to 3. The object iterator class below adds
    /// Insert as DispId 4.
    /// </summary>
    [ComImport]
    [Guid("0FADC2B7-9901-44CF-9BE7-F14F0E302FFC")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DCXELMIteratorClass : IDCXELMIterator, DCXELMIterator
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual bool AtEnd();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELM Get();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void Next();
    }

    /// <summary>
    /// The source-interface string lists names separated by null characters and ends with a double
    /// null, which the \x0\x0 supplies. The runtime uses it to connect handlers added through
    /// _IDCXIMGEvents_Event to the server's events.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("minoVel._IDCXIMGEvents\x0\x0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    [Guid("787F0D7E-F42D-4B06-8DB4-3AC90C7F29E5")]
    public class DCXIMGClass : IDCXIMG, _IDCXIMGEvents_Event, DCXIMG
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void LoadFile([In, MarshalAs(UnmanagedType.BStr)] string filename);

        /// <summary>
        /// SaveBitmap's parameters carry no [In] attribute, unlike the rest. By-value int and BSTR
        /// parameters already default to in-only, so marshaling is the same.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SaveBitmap(int frame, [MarshalAs(UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Takes the same two doubles, center and width, that GetWindow returns through out
        /// parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void SetWindow([In] double center, [In] double width);

        /// <summary>
        /// Returns a new DCXIMG interface pointer, whereas DCXOBJClass.ScaleImage returns void.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXIMG ScaledImage([In] int new_width, [In] int new_height);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void GetBitmap([In] int frameNo, [In] int bufferSizeInBytes, [In] uint bufPtr);

        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void GetWindow(out double center, out double width);

        /// <summary>
        /// Takes a threshold and writes back the same center and width pair that GetWindow
        /// produces.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void GetHistogramWindow([In] double threshold, out double center, out double width);

    }

    /// <summary>
    /// Input arrives either as a DCXOBJ through AddFromObject or as a BSTR file path through
    /// AddFromFile. The read-only Object property then returns a DCXOBJ.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    [Guid("16A5520F-1387-4528-8500-DED6AD91F518")]
    public class DCXKINClass : IDCXKIN, DCXKIN
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void AddFromObject([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void AddFromFile([In, MarshalAs(UnmanagedType.BStr)] string filename);

        [DispId(3)]
        public extern virtual DCXOBJ Object { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    }

    /// <summary>
    /// Implements IDCXOBJ member for member. Each DispId here is the decimal form of the one on the
    /// interface, for example 0x1a there is 26 here, and the two must stay equal.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    [Guid("D0F02240-CB2C-468B-9DF5-E0FC4CA94839")]
    public class DCXOBJClass : IDCXOBJ, DCXOBJ
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELM getElementByTag([In] int Tag);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELM createElement([In] int Tag);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void insertElement([In, MarshalAs(UnmanagedType.Interface)] DCXELM e);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELMIterator iterator();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void Dump([In, MarshalAs(UnmanagedType.BStr)] string filename);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void openFile([In, MarshalAs(UnmanagedType.BStr)] string filePath);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void saveFile([In, MarshalAs(UnmanagedType.BStr)] string storagePath);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual uint GetPixelDataRef();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public extern virtual void Decode();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXOBJ ClipImage([In] int left, [In] int top, [In] int right, [In] int bottom, [In] int z);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public extern virtual void insertNextElement([In, MarshalAs(UnmanagedType.Interface)] DCXELM e);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(12)]
        public extern virtual DCXOBJ getNextSequence([In] int Tag);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELMIterator getElementsByTag([In] int Tag);

        /// <summary>
        /// FileMetaInfo is declared right after FileMetaInfoExists here, while in IDCXOBJ it
        /// follows MakePaletteColor. Their DispIds, 14 and 19, still match the interface.
        /// </summary>
        [DispId(14)]
        public extern virtual bool FileMetaInfoExists { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(19)]
        public extern virtual DCXOBJ FileMetaInfo { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void ReadBuffer([In] int buffer, [In] int Length);

        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void EncodeLosslessJpeg();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public extern virtual void EncodeJpeg(int quality);

        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void MakePaletteColor();

        /// <summary>
        /// Passes both strings as BSTRs and the TRANSFER_SYNTAX enum and quality as by-value
        /// values.
        /// </summary>
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] TRANSFER_SYNTAX TransferSyntax, [In] int quality, [In, MarshalAs(UnmanagedType.BStr)] string workDir);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public extern virtual void SetJpegFrames([In, MarshalAs(UnmanagedType.BStr)] string filenames);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public extern virtual void SetBMPFrames([In, MarshalAs(UnmanagedType.BStr)] string filenames);

        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELM RemoveElement([In] int Tag);

        [DispId(26)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void ScaleImage([In] int newWidth, [In] int newHeight);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public extern virtual void ReadBufferEx([In] uint bufPtr, [In] uint bufLen);

        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual int GetEncapsulatedFrameLength([In] int frameNumber);

        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void GetEncapsulatedFrameData([In] int frameNumber, [In] ulong bufPtr, [In] int bufLen);

        /// <summary>
        /// ptr carries [Out] as well as out. C# out already implies OutAttribute, so the extra
        /// attribute changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        public extern virtual int GetEncapsulatedFrameRef([In] int frameNumber, [Out] out uint ptr);

        /// <summary>
        /// The stream goes to the server as a COM interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public extern virtual void Write([In, MarshalAs(UnmanagedType.Interface)] IStream stream);

        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXELM GetElement([In] int Tag);

        [DispId(34)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetVideoStream([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] ENCAPSULATED_VIDEO_PROPS props);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        public extern virtual void EncodeJpeg2000([In] double compress_ratio);

    }

    /// <summary>
    /// Matches IDCXOBJIterator: three navigation members plus Insert, which takes a DCXOBJ.
    /// </summary>
    [ComImport]
    [Guid("CAF5C7C4-46E0-4135-BB90-BF7A5C9AD497")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DCXOBJIteratorClass : IDCXOBJIterator, DCXOBJIterator
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual bool AtEnd();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXOBJ Get();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void Next();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void Insert([In, MarshalAs(UnmanagedType.Interface)] DCXOBJ obj);

    }

    /// <summary>
    /// The event source is _IDCXPrintPageEvents, and the sink helper declared for that interface
    /// holds only a cookie field.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("minoVel._IDCXPrintPageEvents\x0\x0")]
    [ComImport]
    [Guid("DF7E884F-687B-4FE5-BCD0-95CD822EDD4F")]
    public class DCXPrintPageClass : IDCXPrintPage, _IDCXPrintPageEvents_Event, DCXPrintPage
    {
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void Print();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetImageBox([In] int boxId, [In, MarshalAs(UnmanagedType.Interface)] DCXPrintImageBox box);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void SetImageBoxEx([In] int boxId, [In, MarshalAs(UnmanagedType.Interface)] DCXPrintImageBox box, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ image_attributes);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXPrintImageBox GetImageBox([In] int boxId);
    }

    /// <summary>
    /// No ComSourceInterfaces attribute is present, so unlike the print page class this class
    /// exposes no events.
    /// </summary>
    [ComImport]
    [Guid("5F1CC900-69B4-48B8-B132-37AD1E3AA27D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DCXPrintSessionClass : IDCXPrintSession, DCXPrintSession
    {
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void CreatePage([In, MarshalAs(UnmanagedType.Interface)] DCXPrintPage page);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void CreatePageEx([In, MarshalAs(UnmanagedType.Interface)] DCXPrintPage page, [In, MarshalAs(UnmanagedType.Interface)] DCXOBJ page_attributes);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void DeletePage([In, MarshalAs(UnmanagedType.Interface)] DCXPrintPage page);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public extern virtual DCXOBJ GetPrinterInfo();

        /// <summary>
        /// Takes a seconds count as int and returns a DCXOBJ interface pointer, like
        /// GetPrinterInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(7)]
        public extern virtual DCXOBJ WaitForPrinterInfo([In] int secondsToWait);
    }
}
