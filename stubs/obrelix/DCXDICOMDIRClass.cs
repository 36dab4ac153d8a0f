// Stand-in for the OBRELIX toolkit class DCXDICOMDIRClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// DICOMDIR (PS3.3 F, PS3.10 7-8): ScanAndCreate writes one for every Part 10 file under a folder, with PATIENT /
    /// STUDY / SERIES records and a leaf record per file (IMAGE, SR DOCUMENT, KEY OBJECT DOC, ENCAPSULATED DOC,
    /// PRESENTATION, WAVEFORM), linked by byte offsets. Init reads one and follows those offsets (or, when they do not
    /// match the records, the order of the records); the iterators return records filtered by the IDs given.
    /// </summary>
    public class DCXDICOMDIRClass : IDCXDICOMDIR, DCXDICOMDIR
    {
        class Node
        {
            public string Type, Key;
            public DCXOBJ Record;
            public SortedDictionary<uint, byte[]> Elements;
            public long Offset;
            public List<Node> Children = new List<Node>();
        }

        const uint ItemTag = 0xFFFEE000, ItemDelimTag = 0xFFFEE00D, SeqDelimTag = 0xFFFEE0DD, Undefined = 0xFFFFFFFF;
        static readonly string[] VRs = "AE AS AT CS DA DS DT FL FD IS LO LT OB OF OW PN SH SL SQ SS ST TM UI UL US UT".Split(' ');
        static readonly string[,] LeafTypes =
        {
            { "1.2.840.10008.5.1.4.1.1.88.59.", "KEY OBJECT DOC" }, { "1.2.840.10008.5.1.4.1.1.88.", "SR DOCUMENT" },
            { "1.2.840.10008.5.1.4.1.1.104.", "ENCAPSULATED DOC" }, { "1.2.840.10008.5.1.4.1.1.11.", "PRESENTATION" },
            { "1.2.840.10008.5.1.4.1.1.9.", "WAVEFORM" },
        };
        /// <summary>Keys per record type (PS3.3 F.5); the 1C ones in Optional are written only when the file has them.</summary>
        static readonly Dictionary<string, int[]> Keys = new Dictionary<string, int[]>
        {
            { "PATIENT", new[] { 0x00080005, 0x00100010, 0x00100020 } },
            { "STUDY", new[] { 0x00080005, 0x00080020, 0x00080030, 0x00080050, 0x00081030, 0x0020000D, 0x00200010 } },
            { "SERIES", new[] { 0x00080005, 0x00080060, 0x0020000E, 0x00200011 } },
            { "IMAGE", new[] { 0x00080005, 0x00200013 } },
            { "SR DOCUMENT", new[] { 0x00080005, 0x00080023, 0x00080033, 0x00200013, 0x0040A030, 0x0040A043, 0x0040A491, 0x0040A493 } },
            { "KEY OBJECT DOC", new[] { 0x00080005, 0x00080023, 0x00080033, 0x00200013, 0x0040A043 } },
            { "ENCAPSULATED DOC", new[] { 0x00080005, 0x00080023, 0x00080033, 0x00200013, 0x0040A043, 0x0040E001, 0x00420010, 0x00420012 } },
            { "PRESENTATION", new[] { 0x00080005, 0x00081115, 0x00200013, 0x00700080, 0x00700081, 0x00700082, 0x00700083, 0x00700084 } },
            { "WAVEFORM", new[] { 0x00080005, 0x00080023, 0x00080033, 0x00200013 } },
        };
        static readonly int[] Optional = { 0x00080005, 0x00081115, 0x0040A030, 0x0040E001 };

        List<Node> roots = new List<Node>();

        public virtual void Init(string filename)
        {
            var obj = new DCXOBJ();
            obj.openFile(filename);
            var records = new List<DCXOBJ>();
            DCXELM seq = obj.GetElement(0x00041220);
            var it = seq == null ? null : seq.Value as DCXOBJIterator;
            for (; it != null && !it.AtEnd(); it.Next()) records.Add(it.Get());
            List<long> offsets = ItemOffsets(File.ReadAllBytes(filename));
            roots = offsets != null && offsets.Count == records.Count ? ByOffsets(records, offsets, Number(obj, 0x00041200)) : new List<Node>();
            if (roots.Count == 0) roots = ByOrder(records);
        }

        public virtual DCXOBJIterator getPatientIterator() { return Iterator(roots.Where(n => n.Type == "PATIENT")); }

        public virtual DCXOBJIterator getStudyIterator(string patient_id) { return Iterator(Studies(patient_id, null)); }

        public virtual DCXOBJIterator getSeriesIterator(string patient_id, string study_uid) { return Iterator(Series(patient_id, study_uid, null)); }

        public virtual DCXOBJIterator getSeriesLeafIterator(string patient_id, string study_uid, string series_uid)
        {
            return Iterator(Series(patient_id, study_uid, series_uid).SelectMany(s => s.Children));
        }

        /// <summary>Writes folder/DICOMDIR for all Part 10 files below the folder (always the whole tree; the flag is not
        /// used). Files that cannot be read are left out.</summary>
        public virtual void ScanAndCreate(string folder, APPLICATION_PROFILE profile, string fileset_id, bool recursive)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var top = new Node();
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileName(file).Equals("DICOMDIR", StringComparison.OrdinalIgnoreCase) || !IsPart10(file)) continue;
                var obj = new DCXOBJ();
                try { obj.openFile(file); }
                catch (COMException) { continue; }
                DCXOBJ meta = obj.FileMetaInfo;
                string sopClass = Text(meta, 0x00020002) ?? Text(obj, 0x00080016) ?? "";
                string patientKey = Text(obj, 0x00100020) ?? "\0" + Text(obj, 0x00100010);
                Node series = Child(Child(Child(top, "PATIENT", patientKey, obj), "STUDY", Text(obj, 0x0020000D), obj), "SERIES", Text(obj, 0x0020000E), obj);
                string type = "IMAGE";
                for (int i = 0; i < LeafTypes.GetLength(0); i++)
                    if ((sopClass + ".").StartsWith(LeafTypes[i, 0], StringComparison.Ordinal)) { type = LeafTypes[i, 1]; break; }
                Node leaf = Record(type, obj);
                string[] parts = file.Substring(root.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                leaf.Elements[0x00041500] = Element(0x00041500, "CS", Encoding.ASCII.GetBytes(string.Join("\\", parts)));
                leaf.Elements[0x00041510] = Element(0x00041510, "UI", Encoding.ASCII.GetBytes(sopClass));
                leaf.Elements[0x00041511] = Element(0x00041511, "UI", Encoding.ASCII.GetBytes(Text(meta, 0x00020003) ?? Text(obj, 0x00080018) ?? ""));
                leaf.Elements[0x00041512] = Element(0x00041512, "UI", Encoding.ASCII.GetBytes(Text(meta, 0x00020010) ?? "1.2.840.10008.1.2.1"));
                series.Children.Add(leaf);
            }
            Write(Path.Combine(root, "DICOMDIR"), fileset_id ?? "", top.Children);
        }

        static Node Child(Node parent, string type, string key, DCXOBJ obj)
        {
            Node n = parent.Children.FirstOrDefault(c => c.Key == key);
            if (n == null) { n = Record(type, obj); n.Key = key; parent.Children.Add(n); }
            return n;
        }

        /// <summary>A record with its keys taken from the file; missing required keys are written empty, the character set
        /// only when a key needs it.</summary>
        static Node Record(string type, DCXOBJ obj)
        {
            var n = new Node { Type = type, Elements = new SortedDictionary<uint, byte[]>() };
            n.Elements[0x00041400] = UL(0x00041400, 0);
            n.Elements[0x00041410] = Element(0x00041410, "US", BitConverter.GetBytes((ushort)0xFFFF));
            n.Elements[0x00041420] = UL(0x00041420, 0);
            n.Elements[0x00041430] = Element(0x00041430, "CS", Encoding.ASCII.GetBytes(type));
            bool extended = false;
            foreach (int tag in Keys[type])
            {
                DCXELM e = obj.GetElement(tag);
                if (e == null && Optional.Contains(tag)) continue;
                if (e == null) { e = new DCXELM(); e.Init(tag); }
                n.Elements[(uint)tag] = Element(e);
                extended |= tag != 0x00080005 && Raw(e).Any(b => b >= 0x80 || b == 0x1B);
            }
            if (!extended) n.Elements.Remove(0x00080005);
            return n;
        }

        /// <summary>Part 10 in explicit VR little endian: records in depth-first order, each pointing to its next sibling
        /// and first child by the byte offset of its item from the start of the file.</summary>
        static void Write(string path, string filesetId, List<Node> top)
        {
            var order = new List<Node>();
            Flatten(top, order);
            byte[] metaBody = Concat(Element(0x00020001, "OB", new byte[] { 0, 1 }),
                Element(0x00020002, "UI", Encoding.ASCII.GetBytes("1.2.840.10008.1.3.10")),
                Element(0x00020003, "UI", Encoding.ASCII.GetBytes(new DCXUID().CreateUID(UID_TYPE.UID_TYPE_INSTANCE))),
                Element(0x00020010, "UI", Encoding.ASCII.GetBytes("1.2.840.10008.1.2.1")),
                Element(0x00020012, "UI", Encoding.ASCII.GetBytes(DicomWriter.ImplementationClassUID)),
                Element(0x00020013, "SH", Encoding.ASCII.GetBytes(DicomWriter.ImplementationVersionName)));
            byte[] meta = Concat(UL(0x00020000, (uint)metaBody.Length), metaBody);
            long pos = 132 + meta.Length + Head(filesetId, 0, 0).Length + 12;
            foreach (Node n in order) { n.Offset = pos; pos += 8 + n.Elements.Values.Sum(v => (long)v.Length); }
            Link(top);
            using (var w = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write)))
            {
                w.Write(new byte[128]);
                w.Write(Encoding.ASCII.GetBytes("DICM"));
                w.Write(meta);
                w.Write(Head(filesetId, top.Count > 0 ? top[0].Offset : 0, top.Count > 0 ? top[top.Count - 1].Offset : 0));
                byte[] items = Concat(order.Select(n => Item(Concat(n.Elements.Values.ToArray()))).ToArray());
                w.Write(Element(0x00041220, "SQ", items));
            }
        }

        static byte[] Head(string filesetId, long first, long last)
        {
            return Concat(Element(0x00041130, "CS", Encoding.ASCII.GetBytes(filesetId)), UL(0x00041200, first), UL(0x00041202, last),
                Element(0x00041212, "US", new byte[2]));
        }

        static void Flatten(List<Node> nodes, List<Node> order)
        {
            foreach (Node n in nodes) { order.Add(n); Flatten(n.Children, order); }
        }

        static void Link(List<Node> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].Elements[0x00041400] = UL(0x00041400, i + 1 < nodes.Count ? nodes[i + 1].Offset : 0);
                nodes[i].Elements[0x00041420] = UL(0x00041420, nodes[i].Children.Count > 0 ? nodes[i].Children[0].Offset : 0);
                Link(nodes[i].Children);
            }
        }

        /// <summary>Explicit VR little endian element, padded to even length (text with a space, UI and binary with 0).</summary>
        static byte[] Element(uint tag, string vr, byte[] value)
        {
            int len = value.Length + (value.Length & 1);
            bool longLength = "OB OD OF OL OV OW SQ SV UC UN UR UT UV".Contains(vr);
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms))
            {
                w.Write((ushort)(tag >> 16));
                w.Write((ushort)tag);
                w.Write(Encoding.ASCII.GetBytes(vr));
                if (longLength) { w.Write((ushort)0); w.Write((uint)len); } else w.Write((ushort)len);
                w.Write(value);
                if (len > value.Length) w.Write("AE AS CS DA DS DT IS LO LT PN SH ST TM UC UR UT".Contains(vr) ? (byte)' ' : (byte)0);
            }
            return ms.ToArray();
        }

        /// <summary>An element of the toolkit's objects, sequences with their items (all of defined length).</summary>
        static byte[] Element(DCXELM e)
        {
            int code = (int)e.ValueRepresentation;
            string vr = code >= 0 && code < VRs.Length ? VRs[code] : "UN";
            if (vr != "SQ") return Element((uint)e.Tag, vr, Raw(e));
            var items = new List<byte[]>();
            var it = e.Value as DCXOBJIterator;
            for (; it != null && !it.AtEnd(); it.Next())
            {
                var content = new List<byte[]>();
                DCXELMIterator elements = it.Get().iterator();
                for (; !elements.AtEnd(); elements.Next()) content.Add(Element(elements.Get()));
                items.Add(Item(Concat(content.ToArray())));
            }
            return Element((uint)e.Tag, "SQ", Concat(items.ToArray()));
        }

        static byte[] Item(byte[] content) { return Concat(BitConverter.GetBytes((ushort)0xFFFE), BitConverter.GetBytes((ushort)0xE000), BitConverter.GetBytes((uint)content.Length), content); }

        static byte[] UL(uint tag, long value) { return Element(tag, "UL", BitConverter.GetBytes((uint)value)); }

        static byte[] Concat(params byte[][] parts)
        {
            var r = new byte[parts.Sum(p => (long)p.Length)];
            long o = 0;
            foreach (byte[] p in parts) { Array.Copy(p, 0, r, o, p.Length); o += p.Length; }
            return r;
        }

        static byte[] Raw(DCXELM e)
        {
            long p;
            int len;
            e.GetRawDataEx(out p, out len);
            var data = new byte[Math.Max(0, len)];
            if (len > 0) Marshal.Copy(new IntPtr(p), data, 0, len);
            return data;
        }

        static string Text(DCXOBJ obj, int tag)
        {
            DCXELM e = obj.GetElement(tag);
            return e == null || e.Value == null ? null : e.Value.ToString().Trim();
        }

        static long Number(DCXOBJ obj, int tag)
        {
            DCXELM e = obj.GetElement(tag);
            return e == null || e.Value == null ? 0 : Convert.ToInt64(e.Value);
        }

        static bool IsPart10(string file)
        {
            try
            {
                var b = new byte[132];
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return fs.Read(b, 0, 132) == 132 && Encoding.ASCII.GetString(b, 128, 4) == "DICM";
            }
            catch (Exception) { return false; }
        }

        // Reading

        /// <summary>The records reachable from the root offset along next (0004,1400) and lower (0004,1420) offsets.</summary>
        static List<Node> ByOffsets(List<DCXOBJ> records, List<long> offsets, long first)
        {
            var at = new Dictionary<long, DCXOBJ>();
            for (int i = 0; i < records.Count; i++) at[offsets[i]] = records[i];
            var seen = new HashSet<long>();
            Func<long, List<Node>> chain = null;
            chain = offset =>
            {
                var list = new List<Node>();
                DCXOBJ r;
                while (offset != 0 && seen.Add(offset) && at.TryGetValue(offset, out r))
                {
                    if (r.GetElement(0x00041410) == null || Number(r, 0x00041410) != 0) list.Add(new Node { Record = r, Type = Text(r, 0x00041430), Children = chain(Number(r, 0x00041420)) });
                    offset = Number(r, 0x00041400);
                }
                return list;
            };
            return chain(first);
        }

        /// <summary>Without usable offsets: each record belongs to the last record of a higher level before it.</summary>
        static List<Node> ByOrder(List<DCXOBJ> records)
        {
            var top = new List<Node>();
            var path = new Node[4];
            foreach (DCXOBJ r in records)
            {
                var n = new Node { Record = r, Type = Text(r, 0x00041430) };
                int level = Math.Max(0, Array.IndexOf(new[] { "PATIENT", "STUDY", "SERIES" }, n.Type));
                if (n.Type != "PATIENT" && level == 0) level = 3;
                Node parent = path.Take(level).LastOrDefault(p => p != null);
                (parent == null ? top : parent.Children).Add(n);
                path[level] = n;
                for (int i = level + 1; i < 4; i++) path[i] = null;
            }
            return top;
        }

        IEnumerable<Node> Studies(string patientId, string studyUid)
        {
            return roots.Where(p => p.Type == "PATIENT" && Match(p.Record, 0x00100020, patientId))
                .SelectMany(p => p.Children).Where(s => s.Type == "STUDY" && Match(s.Record, 0x0020000D, studyUid));
        }

        IEnumerable<Node> Series(string patientId, string studyUid, string seriesUid)
        {
            return Studies(patientId, studyUid).SelectMany(s => s.Children).Where(s => s.Type == "SERIES" && Match(s.Record, 0x0020000E, seriesUid));
        }

        static DCXOBJIterator Iterator(IEnumerable<Node> nodes)
        {
            var it = new DCXOBJIterator();
            foreach (Node n in nodes) it.Insert(n.Record);
            return it;
        }

        /// <summary>The record's value equals the one given (null matches all), whether the caller decoded it as UTF-8 or not.</summary>
        static bool Match(DCXOBJ record, int tag, string value)
        {
            if (value == null) return true;
            value = value.Trim(' ', '\0');
            DCXELM e = record.GetElement(tag);
            if (e == null || e.Value == null) return value.Length == 0;
            byte[] raw = Raw(e);
            return e.Value.ToString().Trim(' ', '\0') == value || Encoding.UTF8.GetString(raw).Trim(' ', '\0') == value
                || Encoding.Default.GetString(raw).Trim(' ', '\0') == value;
        }

        /// <summary>Byte offsets of the items of the Directory Record Sequence, null when the file cannot be walked.</summary>
        static List<long> ItemOffsets(byte[] b)
        {
            try
            {
                if (b.Length < 132 || Encoding.ASCII.GetString(b, 128, 4) != "DICM") return null;
                int p = 132;
                while (p + 8 <= b.Length && BitConverter.ToUInt16(b, p) == 2) p = Skip(b, p, true);
                bool ex = p + 6 <= b.Length && char.IsUpper((char)b[p + 4]) && char.IsUpper((char)b[p + 5]);
                while (p + 8 <= b.Length)
                {
                    if (Tag(b, p) != 0x00041220) { p = Skip(b, p, ex); continue; }
                    uint len;
                    int q = Header(b, p, ex, out len);
                    long end = len == Undefined ? b.Length : q + (long)len;
                    var list = new List<long>();
                    while (q + 8 <= end && Tag(b, q) == ItemTag) { list.Add(q); q = SkipItem(b, q, ex); }
                    return list;
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException || ex is OverflowException) { }
            return null;
        }

        static uint Tag(byte[] b, int p) { return (uint)BitConverter.ToUInt16(b, p) << 16 | BitConverter.ToUInt16(b, p + 2); }

        /// <summary>Reads an element header at p: the value length, and the position of the value.</summary>
        static int Header(byte[] b, int p, bool ex, out uint len)
        {
            if (ex && Tag(b, p) >> 16 != 0xFFFE)
            {
                if ("OB OD OF OL OV OW SQ SV UC UN UR UT UV".Contains(Encoding.ASCII.GetString(b, p + 4, 2))) { len = BitConverter.ToUInt32(b, p + 8); return p + 12; }
                len = BitConverter.ToUInt16(b, p + 6);
                return p + 8;
            }
            len = BitConverter.ToUInt32(b, p + 4);
            return p + 8;
        }

        static int Skip(byte[] b, int p, bool ex)
        {
            uint len;
            int q = Header(b, p, ex, out len);
            if (len != Undefined) return checked(q + (int)len);
            while (Tag(b, q) != SeqDelimTag) q = SkipItem(b, q, ex);
            return q + 8;
        }

        static int SkipItem(byte[] b, int p, bool ex)
        {
            uint len = BitConverter.ToUInt32(b, p + 4);
            int q = p + 8;
            if (len != Undefined) return checked(q + (int)len);
            while (Tag(b, q) != ItemDelimTag) q = Skip(b, q, ex);
            return q + 8;
        }
    }
}
