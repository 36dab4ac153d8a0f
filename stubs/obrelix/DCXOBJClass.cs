// Stand-in for the OBRELIX toolkit class DCXOBJClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// A data set in memory: elements sorted by tag (as unsigned), the file meta group as a separate object, and the
    /// transfer syntax it was read in. Part 10 read/write is in DicomCodec.cs.
    /// </summary>
    public class DCXOBJClass : IDCXOBJ, DCXOBJ
    {
        internal readonly List<DCXELMClass> Elements = new List<DCXELMClass>();
        internal DCXOBJClass Meta;
        internal bool MetaExists;
        internal string TransferSyntax;
        NativeBuffer pixelRef;

        public DCXOBJClass() { }

        internal DCXOBJClass Clone()
        {
            var o = new DCXOBJClass { MetaExists = MetaExists, TransferSyntax = TransferSyntax, Meta = Meta == null ? null : Meta.Clone() };
            o.Elements.AddRange(Elements.Select(e => e.Clone()));
            return o;
        }

        int IndexOf(int tag)
        {
            int lo = 0, hi = Elements.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                uint t = (uint)Elements[mid].Tag;
                if (t == (uint)tag) return mid;
                if (t < (uint)tag) lo = mid + 1; else hi = mid - 1;
            }
            return ~lo;
        }

        /// <summary>Adds the element itself (no copy), replacing one with the same tag.</summary>
        internal void Put(DCXELMClass e)
        {
            int i = Elements.Count == 0 || (uint)Elements[Elements.Count - 1].Tag < (uint)e.Tag ? ~Elements.Count : IndexOf(e.Tag);
            if (i >= 0) Elements[i] = e; else Elements.Insert(~i, e);
        }

        internal DCXELMClass Find(int tag)
        {
            int i = IndexOf(tag);
            return i >= 0 ? Elements[i] : null;
        }

        /// <summary>The element's value as text (numbers invariant), null when absent or empty.</summary>
        internal string GetString(int tag)
        {
            DCXELMClass e = Find(tag);
            object v = e == null || e.Items != null ? null : e.Value;
            return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        internal int GetInt(int tag, int fallback)
        {
            double d;
            string s = GetString(tag);
            return s != null && double.TryParse(s.Split('\\')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : fallback;
        }

        /// <summary>Throws when the element is absent: callers rely on it to reject a file that openFile could not read.</summary>
        public virtual DCXELM getElementByTag(int Tag) { return Find(Tag) ?? throw Fail("No element " + Tag.ToString("X8"), 0x80004005); }
        public virtual DCXELM GetElement(int Tag) { return Find(Tag); }

        /// <summary>Stores a copy of the element (callers re-Init and reuse theirs), replacing one with the same tag.</summary>
        public virtual void insertElement(DCXELM e) { Put(((DCXELMClass)e).Clone()); }

        public virtual DCXELM RemoveElement(int Tag)
        {
            int i = IndexOf(Tag);
            if (i < 0) return null;
            DCXELMClass e = Elements[i];
            Elements.RemoveAt(i);
            return e;
        }

        /// <summary>A snapshot of the top-level elements: the object may be changed while it is walked.</summary>
        public virtual DCXELMIterator iterator() { return new DCXELMIteratorClass(Elements.ToArray()); }

        public virtual bool FileMetaInfoExists { get { return MetaExists; } }

        public virtual DCXOBJ FileMetaInfo { get { return Meta ?? (Meta = new DCXOBJClass()); } }

        /// <summary>Replaces the content with the file's. On a read error throws COMException and keeps what was read.</summary>
        public virtual void openFile(string filePath)
        {
            Elements.Clear();
            Meta = new DCXOBJClass();
            MetaExists = false;
            TransferSyntax = null;
            FreePixelRef();
            byte[] data;
            try { data = File.ReadAllBytes(filePath); }
            catch (UnauthorizedAccessException ex) when (!Directory.Exists(filePath)) { throw Fail("Cannot open " + filePath + ": permission denied (" + ex.Message + ")", 0x80070005); }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException) { throw Fail("Cannot open " + filePath + ": file not found", 0x80070002); }
            catch (Exception ex) { throw Fail("Cannot open " + filePath + ": " + ex.Message, 0x80004005); }
            try { DicomParser.ReadFile(data, this); }
            catch (Exception ex) { throw Fail("Error reading " + filePath + ": " + ex.Message, 0x80004005); }
        }

        /// <summary>Writes a Part 10 file with a new meta group: explicit VR little endian, or the transfer syntax read
        /// when the pixel data is encapsulated.</summary>
        public virtual void saveFile(string storagePath)
        {
            DCXELMClass px = Find(DicomVR.PixelDataTag);
            string ts = px != null && px.Fragments != null && !DicomVR.IsNative(TransferSyntax) ? TransferSyntax : DicomVR.ExplicitLE;
            try { Meta = DicomWriter.WriteFile(storagePath, this, ts); }
            catch (UnauthorizedAccessException ex) { throw Fail("Cannot write " + storagePath + ": permission denied (" + ex.Message + ")", 0x80070005); }
            catch (Exception ex) { throw Fail("Cannot write " + storagePath + ": " + ex.Message, 0x80004005); }
            MetaExists = true;
            TransferSyntax = ts;
        }

        /// <summary>Text dump: one line per element, "(gggg,eeee) VR [value] # length, keyword", items indented.</summary>
        public virtual void Dump(string filename)
        {
            try
            {
                using (var w = new StreamWriter(filename, false, new UTF8Encoding(false)))
                {
                    if (MetaExists)
                    {
                        w.WriteLine("# File meta information");
                        DumpElements(w, Meta, "");
                        w.WriteLine("# Data set");
                    }
                    DumpElements(w, this, "");
                }
            }
            catch (Exception ex) { throw Fail("Cannot write " + filename + ": " + ex.Message, 0x80004005); }
        }

        static void DumpElements(TextWriter w, DCXOBJClass obj, string indent)
        {
            foreach (DCXELMClass e in obj.Elements)
            {
                string head = indent + "(" + ((uint)e.Tag >> 16).ToString("X4") + "," + (e.Tag & 0xFFFF).ToString("X4") + ") " + e.VR + " ";
                string name = DicomDictionary.GetKeyword(e.Tag), comment = name.Length > 0 ? ", " + name : "";
                if (e.Items != null)
                {
                    w.WriteLine(head + "(sequence, " + e.Items.Count + " items) # u/l" + comment);
                    for (int i = 0; i < e.Items.Count; i++)
                    {
                        w.WriteLine(indent + "  (FFFE,E000) item " + (i + 1));
                        DumpElements(w, e.Items[i], indent + "    ");
                    }
                }
                else if (e.Fragments != null)
                {
                    w.WriteLine(head + "(encapsulated, " + e.Fragments.Count + " items: " + string.Join(", ", e.Fragments.Select(f => f.Length)) + " bytes) # u/l" + comment);
                }
                else
                {
                    object v = e.Value;
                    string s = v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
                    if (s.Length > 200) s = s.Substring(0, 200) + "...";
                    w.WriteLine(head + "[" + s.Replace("\r", "\\r").Replace("\n", "\\n") + "] # " + e.Length + comment);
                }
            }
        }

        /// <summary>Address of a copy of the native pixel data, kept until the next call or the object's end. The
        /// copy lies below 4 GB (the result is 32-bit) where the platform allows it, else a COMException is thrown.</summary>
        public virtual uint GetPixelDataRef()
        {
            DCXELMClass px = Find(DicomVR.PixelDataTag);
            if (px == null || px.Data == null) throw Fail(px == null ? "No pixel data" : "The pixel data is not native", 0x80004005);
            FreePixelRef();
            pixelRef = new NativeBuffer(px.Data, true);
            return (uint)pixelRef.Address.ToInt64();
        }

        void FreePixelRef()
        {
            if (pixelRef != null) { pixelRef.Dispose(); pixelRef = null; }
        }

        public virtual int GetEncapsulatedFrameLength(int frameNumber) { return Frame(frameNumber).Length; }

        /// <summary>Copies frame frameNumber (at most bufLen bytes) to the caller's buffer.</summary>
        public virtual void GetEncapsulatedFrameData(int frameNumber, ulong bufPtr, int bufLen)
        {
            byte[] f = Frame(frameNumber);
            Marshal.Copy(f, 0, new IntPtr((long)bufPtr), Math.Min(f.Length, bufLen));
        }

        /// <summary>Frame n of the encapsulated pixel data: the whole stream for MPEG or one frame; else one fragment per
        /// frame, grouped by the basic offset table or, without it, by JPEG start-of-image markers.</summary>
        byte[] Frame(int n)
        {
            DCXELMClass px = Find(DicomVR.PixelDataTag);
            if (px == null || px.Fragments == null || px.Fragments.Count == 0) throw Fail("No encapsulated pixel data", 0x80004005);
            List<byte[]> frags = px.Fragments.Skip(1).ToList();
            byte[] table = px.Fragments[0];
            int frames = Math.Max(1, GetInt(0x00280008, 1));
            var starts = new List<int>();
            if (frames == 1 || (TransferSyntax ?? "").StartsWith("1.2.840.10008.1.2.4.10", StringComparison.Ordinal)) starts.Add(0);
            else if (frags.Count == frames) starts.AddRange(Enumerable.Range(0, frames));
            else if (table.Length >= 4 * frames)
            {
                long pos = 0;
                int next = 0;
                for (int i = 0; i < frags.Count && next < frames; i++)
                {
                    if (pos >= BitConverter.ToUInt32(table, next * 4)) { starts.Add(i); next++; }
                    pos += 8 + frags[i].Length;
                }
            }
            else
                for (int i = 0; i < frags.Count; i++)
                    if (i == 0 || (frags[i].Length > 1 && frags[i][0] == 0xFF && frags[i][1] == 0xD8)) starts.Add(i);
            if (n < 0 || n >= starts.Count) throw Fail("Frame " + n + " not found (" + starts.Count + " frames)", 0x80070057);
            int end = n + 1 < starts.Count ? starts[n + 1] : frags.Count;
            if (end - starts[n] == 1) return frags[starts[n]];
            var ms = new MemoryStream();
            for (int i = starts[n]; i < end; i++) ms.Write(frags[i], 0, frags[i].Length);
            return ms.ToArray();
        }

        /// <summary>Pixel data from JPEG files ("a.jpg;b.jpg;"), one frame each, kept compressed (JPEG baseline).</summary>
        public virtual void SetJpegFrames(string filenames) { FrameEncapsulation.SetJpegFrames(this, filenames); }

        /// <summary>Native RGB pixel data from BMP files, one frame each.</summary>
        public virtual void SetBMPFrames(string filenames) { FrameEncapsulation.SetBMPFrames(this, filenames); }

        /// <summary>An MPEG-2 or MPEG-4 AVC file as encapsulated pixel data, described by props.</summary>
        public virtual void SetVideoStream(string filename, ENCAPSULATED_VIDEO_PROPS props) { FrameEncapsulation.SetVideoStream(this, filename, props); }

        internal static COMException Fail(string message, uint hresult)
        {
            DCXAPPClass.Log(LOG_LEVEL.LOG_LEVEL_ERROR, message);
            return new COMException(message, unchecked((int)hresult));
        }

        public virtual DCXELM createElement(int Tag) { throw new NotSupportedException(); }
        public virtual void Decode() { throw new NotSupportedException(); }
        public virtual DCXOBJ ClipImage(int left, int top, int right, int bottom, int z) { throw new NotSupportedException(); }
        public virtual void insertNextElement(DCXELM e) { throw new NotSupportedException(); }
        public virtual DCXOBJ getNextSequence(int Tag) { throw new NotSupportedException(); }
        public virtual DCXELMIterator getElementsByTag(int Tag) { throw new NotSupportedException(); }
        public virtual void ReadBuffer(int buffer, int Length) { throw new NotSupportedException(); }
        public virtual void EncodeLosslessJpeg() { throw new NotSupportedException(); }
        public virtual void EncodeJpeg(int quality) { throw new NotSupportedException(); }
        public virtual void MakePaletteColor() { throw new NotSupportedException(); }
        public virtual void SaveAs(string filename, TRANSFER_SYNTAX TransferSyntax, int quality, string workDir) { throw new NotSupportedException(); }
        public virtual void ScaleImage(int newWidth, int newHeight) { throw new NotSupportedException(); }
        public virtual void ReadBufferEx(uint bufPtr, uint bufLen) { throw new NotSupportedException(); }
        public virtual int GetEncapsulatedFrameRef(int frameNumber, out uint ptr) { throw new NotSupportedException(); }
        public virtual void Write(IStream stream) { throw new NotSupportedException(); }
        public virtual void EncodeJpeg2000(double compress_ratio) { throw new NotSupportedException(); }
    }
}
