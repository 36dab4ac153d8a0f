// Part of the toolkit stand-in (stubs/obrelix): DICOM encoding (PS3.5) and Part 10 files (PS3.10).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>Value representations and transfer syntaxes (PS3.5 6.2, 7.1, 10).</summary>
    internal static class DicomVR
    {
        public const string ImplicitLE = "1.2.840.10008.1.2", ExplicitLE = "1.2.840.10008.1.2.1",
            DeflatedLE = "1.2.840.10008.1.2.1.99", ExplicitBE = "1.2.840.10008.1.2.2";
        public const uint Undefined = 0xFFFFFFFF;
        public const int ItemTag = unchecked((int)0xFFFEE000), ItemDelimTag = unchecked((int)0xFFFEE00D),
            SeqDelimTag = unchecked((int)0xFFFEE0DD), PixelDataTag = 0x7FE00010;

        // Position = VR_CODE value for the VRs the enum has.
        static readonly string[] Codes = { "AE", "AS", "AT", "CS", "DA", "DS", "DT", "FL", "FD", "IS", "LO", "LT", "OB", "OF", "OW", "PN", "SH", "SL", "SQ", "SS", "ST", "TM", "UI", "UL", "US", "UT" };

        public static bool IsText(string vr) { return "AE AS CS DA DS DT IS LO LT PN SH ST TM UC UI UR UT".Contains(vr); }
        public static bool HasLongLength(string vr) { return "OB OD OF OL OV OW SQ SV UC UN UR UT UV".Contains(vr); }
        public static bool IsNative(string ts) { return ts == null || ts == ImplicitLE || ts == ExplicitLE || ts == ExplicitBE || ts == DeflatedLE; }

        /// <summary>Size of one binary number of the VR (what big endian swaps), 0 for text and bytes.</summary>
        public static int UnitSize(string vr)
        {
            switch (vr)
            {
                case "US": case "SS": case "OW": case "AT": return 2;
                case "UL": case "SL": case "FL": case "OF": case "OL": return 4;
                case "FD": case "OD": case "SV": case "UV": case "OV": return 8;
                default: return 0;
            }
        }

        /// <summary>The enum lacks UC, UR, OD, OL, OV, SV, UV: they show as the nearest VR_CODE (UC as LO, UR as UT, OD as OF) or as UNKNOWN.</summary>
        public static VR_CODE ToCode(string vr)
        {
            int i = Array.IndexOf(Codes, vr);
            if (i >= 0) return (VR_CODE)i;
            switch (vr)
            {
                case "UN": return VR_CODE.VR_CODE_UN;
                case "UC": return VR_CODE.VR_CODE_LO;
                case "UR": return VR_CODE.VR_CODE_UT;
                case "OD": return VR_CODE.VR_CODE_OF;
                default: return VR_CODE.VR_CODE_UNKNOWN;
            }
        }

        /// <summary>VR for an enum value; the current VR is kept when it shows as that value (so UC stays UC).</summary>
        public static string FromCode(VR_CODE code, string current)
        {
            if (current != null && ToCode(current) == code) return current;
            if ((int)code >= 0 && (int)code < Codes.Length) return Codes[(int)code];
            switch (code)
            {
                case VR_CODE.VR_CODE_ox: case VR_CODE.VR_CODE_lt: case VR_CODE.VR_CODE_PixelData: case VR_CODE.VR_CODE_OverlayData: return "OW";
                case VR_CODE.VR_CODE_xs: return "US";
                case VR_CODE.VR_CODE_up: return "UL";
                default: return "UN";
            }
        }

        public static bool IsVRChars(byte a, byte b) { return a >= 'A' && a <= 'Z' && b >= 'A' && b <= 'Z'; }
    }

    /// <summary>Reads data sets from memory: Part 10 files (preamble, "DICM", group 0002) or bare data sets,
    /// explicit/implicit VR little endian, explicit big endian, deflated; sequences and items of defined and undefined
    /// length; encapsulated pixel data as fragments. Parsed elements are stored as they come, so a failure keeps them.</summary>
    internal sealed class DicomParser
    {
        byte[] b;
        int p, end;
        bool explicitVR, bigEndian;
        DCXOBJClass root;

        DicomParser(byte[] data, int start, int stop, bool explicitVR, bool bigEndian, DCXOBJClass root)
        {
            b = data; p = start; end = stop; this.explicitVR = explicitVR; this.bigEndian = bigEndian; this.root = root;
        }

        /// <summary>Reads a whole file into obj (already empty): meta into obj.Meta, the data set into obj.</summary>
        public static void ReadFile(byte[] data, DCXOBJClass obj)
        {
            int start = data.Length >= 132 && data[128] == 'D' && data[129] == 'I' && data[130] == 'C' && data[131] == 'M' ? 132 : 0;
            var parser = new DicomParser(data, start, data.Length, true, false, obj);
            string ts = null;
            if (start == 132 || (data.Length >= 8 && data[0] == 2 && data[1] == 0 && DicomVR.IsVRChars(data[4], data[5])))
            {
                parser.ReadMeta(obj.Meta);
                obj.MetaExists = obj.Meta.Elements.Count > 0;
                ts = obj.Meta.GetString(0x00020010);
            }
            if (string.IsNullOrEmpty(ts)) ts = parser.GuessSyntax();
            obj.TransferSyntax = ts;
            if (ts == DicomVR.DeflatedLE)
            {
                using (var input = new DeflateStream(new MemoryStream(data, parser.p, data.Length - parser.p), CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    input.CopyTo(output);
                    parser = new DicomParser(output.ToArray(), 0, (int)output.Length, true, false, obj);
                }
            }
            else
            {
                parser.explicitVR = ts != DicomVR.ImplicitLE;
                parser.bigEndian = ts == DicomVR.ExplicitBE;
            }
            parser.ReadDataset(obj, parser.end, false);
        }

        /// <summary>Reads a bare data set in the given transfer syntax (as carried in network messages).</summary>
        public static void ReadDataset(byte[] data, int offset, int count, string ts, DCXOBJClass obj)
        {
            new DicomParser(data, offset, offset + count, ts != DicomVR.ImplicitLE, ts == DicomVR.ExplicitBE, obj).ReadDataset(obj, offset + count, false);
        }

        public int Position { get { return p; } }

        string GuessSyntax()
        {
            if (end - p < 6) return DicomVR.ImplicitLE;
            bool ex = DicomVR.IsVRChars(b[p + 4], b[p + 5]);
            if (ex && b[p] == 0 && b[p + 1] != 0) return DicomVR.ExplicitBE;
            return ex ? DicomVR.ExplicitLE : DicomVR.ImplicitLE;
        }

        void ReadMeta(DCXOBJClass meta)
        {
            while (end - p >= 8 && b[p] == 2 && b[p + 1] == 0) ReadElement(meta, ReadTag());
        }

        void ReadDataset(DCXOBJClass ds, int stop, bool untilDelimiter)
        {
            while (untilDelimiter || p < stop)
            {
                if (!untilDelimiter && stop - p < 8 && IsZero(p, stop)) { p = stop; return; } // trailing padding
                int tag = ReadTag();
                if (tag == DicomVR.ItemDelimTag) { ReadU32(); if (untilDelimiter) return; continue; }
                ReadElement(ds, tag);
            }
        }

        void ReadElement(DCXOBJClass ds, int tag)
        {
            string vr;
            uint len;
            if ((uint)tag >> 16 == 0xFFFE) throw Error("unexpected item tag " + Tag(tag) + " in a data set");
            Need(2);
            if (explicitVR && DicomVR.IsVRChars(b[p], b[p + 1]))
            {
                vr = Encoding.ASCII.GetString(b, p, 2);
                p += 2;
                if (DicomVR.HasLongLength(vr)) { Need(2); p += 2; len = ReadU32(); }
                else len = ReadU16();
            }
            else { vr = ImplicitVR(tag, ds); len = ReadU32(); }

            var el = new DCXELMClass(tag, vr);
            if (vr == "SQ" || (len == DicomVR.Undefined && vr == "UN"))
            {
                el.VR = "SQ";
                el.Items = new List<DCXOBJClass>();
                ds.Put(el);
                bool ex = explicitVR, be = bigEndian;
                if (vr == "UN") explicitVR = bigEndian = false; // PS3.5 6.2.2: UN of undefined length holds implicit VR LE
                try { ReadItems(el, len); }
                finally { explicitVR = ex; bigEndian = be; }
            }
            else if (len == DicomVR.Undefined)
            {
                el.Fragments = new List<byte[]>();
                ds.Put(el);
                ReadFragments(el);
            }
            else
            {
                Need(len);
                byte[] data = new byte[len];
                Buffer.BlockCopy(b, p, data, 0, (int)len);
                p += (int)len;
                if (bigEndian) Swap(data, DicomVR.UnitSize(vr));
                el.Data = data;
                ds.Put(el);
            }
        }

        void ReadItems(DCXELMClass seq, uint len)
        {
            int stop = 0;
            if (len != DicomVR.Undefined) { Need(len); stop = p + (int)len; }
            while (len == DicomVR.Undefined || p < stop)
            {
                int tag = ReadTag();
                uint itemLen = ReadU32();
                if (tag == DicomVR.SeqDelimTag) return;
                if (tag != DicomVR.ItemTag) throw Error("item expected in sequence " + Tag(seq.Tag) + ", found " + Tag(tag));
                var item = new DCXOBJClass();
                seq.Items.Add(item);
                if (itemLen == DicomVR.Undefined) ReadDataset(item, 0, true);
                else { Need(itemLen); ReadDataset(item, p + (int)itemLen, false); }
            }
        }

        void ReadFragments(DCXELMClass el)
        {
            while (true)
            {
                int tag = ReadTag();
                uint len = ReadU32();
                if (tag == DicomVR.SeqDelimTag) return;
                if (tag != DicomVR.ItemTag) throw Error("fragment expected in " + Tag(el.Tag) + ", found " + Tag(tag));
                Need(len);
                byte[] frag = new byte[len];
                Buffer.BlockCopy(b, p, frag, 0, (int)len);
                p += (int)len;
                el.Fragments.Add(frag);
            }
        }

        /// <summary>VR of an element in implicit VR: from the dictionary, resolving dcmtk's context-dependent VRs.</summary>
        string ImplicitVR(int tag, DCXOBJClass ds)
        {
            string vr = DicomDictionary.GetVR(tag);
            switch (vr)
            {
                case "px":
                    int bits = ds.GetInt(0x00280100, root.GetInt(0x00280100, 16));
                    return bits <= 8 ? "OB" : "OW";
                case "xs": return ds.GetInt(0x00280103, root.GetInt(0x00280103, 0)) == 1 ? "SS" : "US";
                case "ox": case "lt": return "OW";
                case "up": return "UL";
                case "na": return "UN";
                default: return vr;
            }
        }

        int ReadTag()
        {
            Need(4);
            int g = ReadU16(), e = ReadU16();
            return (g << 16) | e;
        }

        ushort ReadU16()
        {
            Need(2);
            ushort v = bigEndian ? (ushort)(b[p] << 8 | b[p + 1]) : (ushort)(b[p] | b[p + 1] << 8);
            p += 2;
            return v;
        }

        uint ReadU32()
        {
            Need(4);
            uint v = bigEndian ? (uint)(b[p] << 24 | b[p + 1] << 16 | b[p + 2] << 8 | b[p + 3]) : (uint)(b[p] | b[p + 1] << 8 | b[p + 2] << 16 | b[p + 3] << 24);
            p += 4;
            return v;
        }

        void Need(long n)
        {
            if (n > end - p) throw Error("unexpected end of data (" + n + " bytes needed, " + (end - p) + " left)");
        }

        bool IsZero(int from, int to)
        {
            for (int i = from; i < to; i++) if (b[i] != 0) return false;
            return true;
        }

        Exception Error(string message) { return new InvalidDataException(message + " at offset " + p); }

        static string Tag(int tag) { return "(" + ((uint)tag >> 16).ToString("X4") + "," + (tag & 0xFFFF).ToString("X4") + ")"; }

        internal static void Swap(byte[] data, int unit)
        {
            if (unit < 2) return;
            for (int i = 0; i + unit <= data.Length; i += unit) Array.Reverse(data, i, unit);
        }
    }

    /// <summary>Writes data sets in explicit or implicit VR little endian, with sequences and items of undefined length.</summary>
    internal static class DicomWriter
    {
        public const string ImplementationClassUID = "2.25.198204944662607059763101165302008313880";
        public const string ImplementationVersionName = "MODALIZERPLUS";

        /// <summary>Writes a Part 10 file: preamble, "DICM", a fresh meta group, the data set. Returns the meta written.</summary>
        public static DCXOBJClass WriteFile(string path, DCXOBJClass obj, string ts)
        {
            var meta = new DCXOBJClass();
            meta.Put(new DCXELMClass(0x00020001, "OB") { Data = new byte[] { 0, 1 } });
            string sopClass = obj.GetString(0x00080016), sopInstance = obj.GetString(0x00080018);
            if (sopClass != null) meta.Put(DCXELMClass.Text(0x00020002, "UI", sopClass));
            if (sopInstance != null) meta.Put(DCXELMClass.Text(0x00020003, "UI", sopInstance));
            meta.Put(DCXELMClass.Text(0x00020010, "UI", ts));
            meta.Put(DCXELMClass.Text(0x00020012, "UI", ImplementationClassUID));
            meta.Put(DCXELMClass.Text(0x00020013, "SH", ImplementationVersionName));
            byte[] group = Encode(meta, true);
            meta.Put(new DCXELMClass(0x00020000, "UL") { Data = BitConverter.GetBytes((uint)group.Length) });

            using (var w = new BinaryWriter(new BufferedStream(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read), 1 << 16)))
            {
                w.Write(new byte[128]);
                w.Write(Encoding.ASCII.GetBytes("DICM"));
                WriteElement(w, meta.Find(0x00020000), true);
                w.Write(group);
                WriteDataset(w, obj, ts != DicomVR.ImplicitLE, true);
            }
            return meta;
        }

        public static byte[] Encode(DCXOBJClass obj, bool explicitVR)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) WriteDataset(w, obj, explicitVR);
            return ms.ToArray();
        }

        /// <summary>In a file's data set, group 0002 and group lengths (which would be stale) are left out.</summary>
        public static void WriteDataset(BinaryWriter w, DCXOBJClass obj, bool explicitVR, bool inFile = false)
        {
            foreach (DCXELMClass el in obj.Elements)
                if (!inFile || ((el.Tag & 0xFFFF) != 0 && (uint)el.Tag >> 16 != 2))
                    WriteElement(w, el, explicitVR, inFile);
        }

        static void WriteElement(BinaryWriter w, DCXELMClass el, bool explicitVR, bool inFile = false)
        {
            if (el.Items != null)
            {
                Header(w, el.Tag, "SQ", DicomVR.Undefined, explicitVR);
                foreach (DCXOBJClass item in el.Items)
                {
                    Header(w, DicomVR.ItemTag, null, DicomVR.Undefined, false);
                    WriteDataset(w, item, explicitVR, inFile);
                    Header(w, DicomVR.ItemDelimTag, null, 0, false);
                }
                Header(w, DicomVR.SeqDelimTag, null, 0, false);
            }
            else if (el.Fragments != null)
            {
                Header(w, el.Tag, "OB", DicomVR.Undefined, explicitVR);
                if (el.Fragments.Count == 0) Header(w, DicomVR.ItemTag, null, 0, false);
                foreach (byte[] frag in el.Fragments)
                {
                    Header(w, DicomVR.ItemTag, null, (uint)(frag.Length + (frag.Length & 1)), false);
                    w.Write(frag);
                    if ((frag.Length & 1) == 1) w.Write((byte)0);
                }
                Header(w, DicomVR.SeqDelimTag, null, 0, false);
            }
            else
            {
                byte[] data = el.Data ?? new byte[0];
                int len = data.Length + (data.Length & 1);
                string vr = el.VR.Length == 2 && DicomVR.IsVRChars((byte)el.VR[0], (byte)el.VR[1]) ? el.VR : DicomDictionary.DefaultVR(el.Tag);
                if (explicitVR && len > 0xFFFF && !DicomVR.HasLongLength(vr)) vr = "UN";
                Header(w, el.Tag, vr, (uint)len, explicitVR);
                w.Write(data);
                if ((data.Length & 1) == 1) w.Write(DicomVR.IsText(vr) && vr != "UI" ? (byte)' ' : (byte)0);
            }
        }

        static void Header(BinaryWriter w, int tag, string vr, uint len, bool explicitVR)
        {
            w.Write((ushort)((uint)tag >> 16));
            w.Write((ushort)(tag & 0xFFFF));
            if (explicitVR && vr != null)
            {
                w.Write((byte)vr[0]);
                w.Write((byte)vr[1]);
                if (DicomVR.HasLongLength(vr)) { w.Write((ushort)0); w.Write(len); }
                else w.Write((ushort)len);
            }
            else w.Write(len);
        }
    }

    /// <summary>Unmanaged copy of bytes whose address callers keep: freed by Dispose or when collected. Low = below 4 GB
    /// (mmap with MAP_32BIT on x86-64 Unix; elsewhere a normal allocation, refused when above 4 GB).</summary>
    internal sealed class NativeBuffer : IDisposable
    {
        public IntPtr Address { get; private set; }
        readonly long size;
        readonly bool mapped;

        [DllImport("libc", EntryPoint = "mmap")] static extern IntPtr MMap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
        [DllImport("libc", EntryPoint = "munmap")] static extern int MUnmap(IntPtr addr, UIntPtr length);

        public NativeBuffer(byte[] data, bool low)
        {
            size = Math.Max(1, data.Length);
            if (low && IntPtr.Size == 8)
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix && RuntimeInformation.ProcessArchitecture == Architecture.X64)
                {
                    try
                    {
                        IntPtr a = MMap(IntPtr.Zero, (UIntPtr)(ulong)size, 3 /* PROT_READ|PROT_WRITE */, 0x62 /* MAP_PRIVATE|MAP_ANONYMOUS|MAP_32BIT */, -1, IntPtr.Zero);
                        if (a != new IntPtr(-1)) { Address = a; mapped = true; }
                    }
                    catch (Exception) { }
                }
            }
            if (!mapped) Address = Marshal.AllocHGlobal((IntPtr)size);
            if (low && (ulong)Address.ToInt64() + (ulong)size > uint.MaxValue)
            {
                Dispose();
                throw new COMException("No memory below 4 GB for a 32-bit pixel data address", unchecked((int)0x8007000E));
            }
            Marshal.Copy(data, 0, Address, data.Length);
        }

        void Free()
        {
            if (Address == IntPtr.Zero) return;
            if (mapped) MUnmap(Address, (UIntPtr)(ulong)size);
            else Marshal.FreeHGlobal(Address);
            Address = IntPtr.Zero;
        }

        public void Dispose() { Free(); GC.SuppressFinalize(this); }

        ~NativeBuffer() { Free(); }
    }
}
