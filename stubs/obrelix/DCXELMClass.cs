// Stand-in for the OBRELIX toolkit class DCXELMClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// One data element: tag, VR and value. The value is kept as its little endian bytes (Data), as items (Items, for
    /// SQ) or as fragments of encapsulated data (Fragments, the basic offset table first). Data arrays are never changed
    /// in place, so copies of an element share them.
    /// </summary>
    public class DCXELMClass : IDCXELM, DCXELM
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591), StrictUtf8 = new UTF8Encoding(false, true);

        int tag;
        internal string VR = "UN";
        internal byte[] Data;
        internal List<DCXOBJClass> Items;
        internal List<byte[]> Fragments;
        NativeBuffer raw;

        public DCXELMClass() { }

        internal DCXELMClass(int tag, string vr) { this.tag = tag; VR = vr; }

        internal static DCXELMClass Text(int tag, string vr, string value) { return new DCXELMClass(tag, vr) { Data = Encoding.ASCII.GetBytes(value) }; }

        /// <summary>A copy that shares no items with this one (data arrays are shared, being read-only).</summary>
        internal DCXELMClass Clone()
        {
            return new DCXELMClass(tag, VR)
            {
                Data = Data,
                Items = Items == null ? null : Items.Select(i => i.Clone()).ToList(),
                Fragments = Fragments == null ? null : new List<byte[]>(Fragments)
            };
        }

        public virtual void Init(int Tag)
        {
            tag = Tag;
            VR = DicomDictionary.DefaultVR(Tag);
            Clear();
            if (raw != null) { raw.Dispose(); raw = null; }
        }

        void Clear()
        {
            Data = null;
            Fragments = null;
            Items = VR == "SQ" ? new List<DCXOBJClass>() : null;
        }

        public virtual int Tag { get { return tag; } }

        public virtual VR_CODE ValueRepresentation
        {
            get { return DicomVR.ToCode(VR); }
            set
            {
                VR = DicomVR.FromCode(value, VR);
                if (VR == "SQ") { Data = null; Fragments = null; if (Items == null) Items = new List<DCXOBJClass>(); }
                else Items = null;
            }
        }

        /// <summary>Value length in bytes; undefined (0xFFFFFFFF) for sequences and encapsulated data.</summary>
        public virtual uint Length
        {
            get { return Items != null || Fragments != null ? DicomVR.Undefined : (uint)(Data == null ? 0 : Data.Length); }
            set
            {
                if (Items != null) return;
                byte[] d = new byte[value];
                if (Data != null) Buffer.BlockCopy(Data, 0, d, 0, Math.Min(Data.Length, d.Length));
                Data = d;
                Fragments = null;
            }
        }

        /// <summary>
        /// Get: null when empty; a string for text VRs (values joined by '\'); a boxed number for one US/SS/UL/SL/FL/FD
        /// value, else the numbers as a '\'-joined string; hex bytes/words joined by '\' for OB/UN/OW; for SQ a new
        /// DCXOBJIterator over the items. Set: string, number, DateTime (as DA/TM/DT), array, byte[], DCXOBJIterator;
        /// numbers in strings are read invariant, or in the current culture when that fails (text of a boxed float).
        /// </summary>
        public virtual object Value
        {
            get
            {
                if (Items != null) return new DCXOBJIteratorClass(Items);
                if (Data == null || Data.Length == 0) return null;
                if (DicomVR.IsText(VR)) return DecodeText(Data, VR == "ST" || VR == "LT" || VR == "UT");
                if (VR == "AT") return string.Join("\\", Enumerable.Range(0, Data.Length / 4).Select(i => "(" + BitConverter.ToUInt16(Data, i * 4).ToString("X4") + "," + BitConverter.ToUInt16(Data, i * 4 + 2).ToString("X4") + ")"));
                if (DicomVR.UnitSize(VR) == 0) return string.Join("\\", Data.Select(x => x.ToString("X2")));
                if (VR == "OW") return string.Join("\\", Words().Select(x => x.ToString("X4")));
                object[] numbers = Numbers();
                if (numbers.Length == 1 && VR[0] != 'O') return numbers[0];
                return string.Join("\\", numbers.Select(FormatNumber));
            }
            set
            {
                Clear();
                if (value == null) return;
                var it = value as DCXOBJIteratorClass;
                if (it != null) { VR = "SQ"; Items = it.All.Cast<DCXOBJClass>().ToList(); return; }
                if (VR == "SQ")
                {
                    if (value as string == "") return;
                    throw new COMException("A sequence value must be a DCXOBJIterator", unchecked((int)0x80070057));
                }
                var bytes = value as byte[];
                Data = bytes != null ? (byte[])bytes.Clone() : Encode(value);
            }
        }

        /// <summary>float[] for FL, int[] for SL, ushort[] for US/OW/OB (OB as little endian words); null when empty or other VRs.</summary>
        public virtual object ValueArray
        {
            get
            {
                if (Data == null || Data.Length == 0) return null;
                switch (VR)
                {
                    case "FL": return Enumerable.Range(0, Data.Length / 4).Select(i => BitConverter.ToSingle(Data, i * 4)).ToArray();
                    case "SL": return Enumerable.Range(0, Data.Length / 4).Select(i => BitConverter.ToInt32(Data, i * 4)).ToArray();
                    case "US": case "OW": case "OB": return Words();
                    default: return null;
                }
            }
        }

        public virtual void SetValueFromFile(string filename, int offset, int Length)
        {
            try
            {
                using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(offset, SeekOrigin.Begin);
                    int n = Length > 0 ? Length : (int)(fs.Length - offset);
                    byte[] d = new byte[n];
                    int got = 0, r;
                    while (got < n && (r = fs.Read(d, got, n - got)) > 0) got += r;
                    if (got < n) throw new EndOfStreamException("the file has only " + (offset + got) + " bytes");
                    Clear();
                    Data = d;
                }
            }
            catch (Exception ex) when (!(ex is COMException))
            {
                throw new COMException("Cannot read value from " + filename + ": " + ex.Message, unchecked((int)0x80004005));
            }
        }

        /// <summary>Copies newLen bytes (already encoded text or little endian binary) from the address.</summary>
        public virtual void SetRawDataEx(long newVal, int newLen)
        {
            byte[] d = new byte[Math.Max(0, newLen)];
            if (newLen > 0) Marshal.Copy(new IntPtr(newVal), d, 0, newLen);
            Clear();
            Data = d;
        }

        /// <summary>The value bytes at an unmanaged address, valid until the next call, Init, or the element's collection.</summary>
        public virtual void GetRawDataEx(out long Val, out int Len)
        {
            if (raw != null) { raw.Dispose(); raw = null; }
            Val = 0;
            Len = Data == null ? 0 : Data.Length;
            if (Len == 0) return;
            raw = new NativeBuffer(Data, false);
            Val = raw.Address.ToInt64();
        }

        public virtual void SetRawData(int newVal, int newLen) { throw new NotSupportedException(); }
        public virtual void GetRawData(out int Val, out int Len) { throw new NotSupportedException(); }
        public virtual void SetValueFromFileEx(string filename, long offset, uint Length) { throw new NotSupportedException(); }

        ushort[] Words()
        {
            var w = new ushort[(Data.Length + 1) / 2];
            Buffer.BlockCopy(Data, 0, w, 0, Data.Length);
            return w;
        }

        object[] Numbers()
        {
            int size = DicomVR.UnitSize(VR), n = Data.Length / size;
            var r = new object[n];
            for (int i = 0; i < n; i++)
            {
                int o = i * size;
                switch (VR)
                {
                    case "US": r[i] = BitConverter.ToUInt16(Data, o); break;
                    case "SS": r[i] = BitConverter.ToInt16(Data, o); break;
                    case "UL": case "OL": r[i] = BitConverter.ToUInt32(Data, o); break;
                    case "SL": r[i] = BitConverter.ToInt32(Data, o); break;
                    case "FL": case "OF": r[i] = BitConverter.ToSingle(Data, o); break;
                    case "FD": case "OD": r[i] = BitConverter.ToDouble(Data, o); break;
                    case "SV": r[i] = BitConverter.ToInt64(Data, o); break;
                    default: r[i] = BitConverter.ToUInt64(Data, o); break;
                }
            }
            return r;
        }

        static string FormatNumber(object n)
        {
            if (n is float) return ((float)n).ToString("R", Inv);
            if (n is double) return ((double)n).ToString("R", Inv);
            return Convert.ToString(n, Inv);
        }

        /// <summary>Text bytes: UTF-8 when they are valid UTF-8, else ISO 8859-1; padding removed.</summary>
        internal static string DecodeText(byte[] d, bool keepLeadingSpaces)
        {
            string s;
            if (d.All(x => x < 0x80)) s = Encoding.ASCII.GetString(d);
            else
            {
                try { s = StrictUtf8.GetString(d); }
                catch (ArgumentException) { s = Latin1.GetString(d); }
            }
            s = s.TrimEnd(' ', '\0');
            return keepLeadingSpaces ? s : s.TrimStart(' ');
        }

        /// <summary>ISO 8859-1 when every character fits, else UTF-8.</summary>
        static byte[] EncodeText(string s) { return (s.All(c => c <= 0xFF) ? Latin1 : Encoding.UTF8).GetBytes(s); }

        byte[] Encode(object value)
        {
            if (DicomVR.IsText(VR)) return EncodeText(ToText(value));
            var values = new List<object>();
            if (value is string)
            {
                string s = ((string)value).Trim();
                if (s.Length > 0) values.AddRange(s.Split('\\'));
            }
            else if (value is IEnumerable) values.AddRange(((IEnumerable)value).Cast<object>());
            else values.Add(value);
            if (values.Count == 0) return null;

            if (VR == "AT")
                return values.SelectMany(v =>
                {
                    uint t = v is string ? uint.Parse(((string)v).Replace("(", "").Replace(",", "").Replace(")", "").Trim(), NumberStyles.HexNumber, Inv) : Convert.ToUInt32(v, Inv);
                    return BitConverter.GetBytes((ushort)(t >> 16)).Concat(BitConverter.GetBytes((ushort)t));
                }).ToArray();
            bool hex = VR == "OW" || DicomVR.UnitSize(VR) == 0;
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms))
                foreach (object v in values)
                {
                    string s = v as string;
                    if (hex)
                    {
                        ulong x;
                        if (s == null) x = Convert.ToUInt64(v, Inv);
                        else if (!ulong.TryParse(s.Trim(), NumberStyles.HexNumber, Inv, out x)) throw new COMException("Not a hex value for VR " + VR + ": " + s, unchecked((int)0x80070057));
                        if (VR == "OW") w.Write((ushort)x); else w.Write((byte)x);
                        continue;
                    }
                    double d;
                    if (s == null) d = Convert.ToDouble(v, Inv);
                    else if (!double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d) && !double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out d)) throw new COMException("Not a number for VR " + VR + ": " + s, unchecked((int)0x80070057));
                    switch (VR)
                    {
                        case "US": w.Write((ushort)Math.Round(d)); break;
                        case "SS": w.Write((short)Math.Round(d)); break;
                        case "UL": case "OL": w.Write((uint)Math.Round(d)); break;
                        case "SL": w.Write((int)Math.Round(d)); break;
                        case "FL": case "OF": w.Write((float)d); break;
                        case "FD": case "OD": w.Write(d); break;
                        case "SV": w.Write((long)Math.Round(d)); break;
                        default: w.Write((ulong)Math.Round(d)); break;
                    }
                }
            return ms.ToArray();
        }

        string ToText(object value)
        {
            if (value is string) return (string)value;
            if (value is DateTime)
            {
                var t = (DateTime)value;
                switch (VR)
                {
                    case "DA": return t.ToString("yyyyMMdd", Inv);
                    case "TM": return t.ToString("HHmmss", Inv);
                    case "DT": return t.ToString("yyyyMMddHHmmss", Inv);
                }
            }
            if (value is IEnumerable) return string.Join("\\", ((IEnumerable)value).Cast<object>().Select(ToText));
            if (VR == "DS" && (value is double || value is float))
            {
                string s = Convert.ToDouble(value, Inv).ToString("R", Inv);
                return s.Length <= 16 ? s : Convert.ToDouble(value, Inv).ToString("G10", Inv);
            }
            return Convert.ToString(value, Inv);
        }
    }
}
