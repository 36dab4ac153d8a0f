// Stand-in for the OBRELIX toolkit class DCXIMGClass, the toolkit's image class (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Renders the frames of an image file as 24-bit RGB (PS3.3 C.7.6.3 Image Pixel, C.11.1 Modality LUT, C.11.2 window):
    /// native grey pixel data of 8 or 16 bits allocated, unsigned or signed, through the rescale (slope, intercept) and
    /// the window; MONOCHROME1 inverted. Native RGB (interleaved or planar), YBR_FULL, YBR_FULL_422 and PALETTE COLOR
    /// are shown as stored. Encapsulated JPEG frames are decoded by System.Drawing; grey ones are windowed too. The
    /// first window is the file's first Window Center/Width, else the range of frame 0.
    /// </summary>
    public class DCXIMGClass : IDCXIMG, _IDCXIMGEvents_Event, DCXIMG
    {
        sealed class Lut
        {
            public int Entries, First, Bits;
            public int[] Data;

            public int Map(double v)
            {
                int i = (int)Math.Round(v) - First;
                return Data[i < 0 ? 0 : i >= Data.Length ? Data.Length - 1 : i];
            }
        }

        DCXOBJClass obj;
        bool encapsulated, grey, inverted, signed;
        int rows, cols, frames, samples, bitsAllocated, bitsStored, highBit, planar;
        string photometric;
        double slope, intercept, center, width;
        Lut[] palette;

        public DCXIMGClass() { }

        /// <summary>Reads the file and its image attributes; throws COMException when it has no pixel data it can show.</summary>
        public virtual void LoadFile(string filename)
        {
            var o = new DCXOBJClass();
            o.openFile(filename);
            DCXELMClass px = o.Find(DicomVR.PixelDataTag);
            if (px == null || (px.Data == null && px.Fragments == null)) throw DCXOBJClass.Fail("No pixel data in " + filename, 0x80004005);
            int r = o.GetInt(0x00280010, 0), c = o.GetInt(0x00280011, 0);
            if (r <= 0 || c <= 0) throw DCXOBJClass.Fail("No image size in " + filename, 0x80004005);
            encapsulated = px.Fragments != null;
            rows = r;
            cols = c;
            samples = Math.Max(1, o.GetInt(0x00280002, 1));
            frames = Math.Max(1, o.GetInt(0x00280008, 1));
            bitsAllocated = o.GetInt(0x00280100, 8);
            bitsStored = Math.Min(Math.Max(1, o.GetInt(0x00280101, bitsAllocated)), 16);
            highBit = o.GetInt(0x00280102, bitsStored - 1);
            signed = o.GetInt(0x00280103, 0) == 1;
            planar = o.GetInt(0x00280006, 0);
            photometric = (o.GetString(0x00280004) ?? (samples == 1 ? "MONOCHROME2" : "RGB")).Trim().ToUpperInvariant();
            grey = samples == 1 && photometric != "PALETTE COLOR";
            inverted = photometric == "MONOCHROME1";
            if (!encapsulated && bitsAllocated != 8 && bitsAllocated != 16)
                throw DCXOBJClass.Fail("Pixel data of " + bitsAllocated + " bits allocated is not supported: " + filename, 0x80004001);
            if (encapsulated && (!grey || bitsStored > 8)) { bitsStored = 8; highBit = 7; signed = false; } // as decoded by System.Drawing
            double[] s = Numbers(o.GetString(0x00281053)), i = Numbers(o.GetString(0x00281052));
            slope = s.Length > 0 && s[0] != 0 ? s[0] : 1;
            intercept = i.Length > 0 ? i[0] : 0;

            palette = null;
            if (photometric == "PALETTE COLOR")
            {
                palette = new[] { ReadLut(o.Find(0x00281101), o.Find(0x00281201)), ReadLut(o.Find(0x00281102), o.Find(0x00281202)), ReadLut(o.Find(0x00281103), o.Find(0x00281203)) };
                if (palette.Any(p => p == null)) throw DCXOBJClass.Fail("No palette in " + filename, 0x80004005);
            }
            obj = o;

            double[] wc = Numbers(o.GetString(0x00281050)), ww = Numbers(o.GetString(0x00281051));
            if (!grey) { center = 128; width = 256; }
            else if (wc.Length > 0 && ww.Length > 0 && ww[0] >= 1) { center = wc[0]; width = ww[0]; }
            else HistogramWindow(0, out center, out width);
        }

        public virtual void SetWindow(double center, double width)
        {
            this.center = center;
            this.width = Math.Max(1, width);
        }

        public virtual void GetWindow(out double center, out double width)
        {
            center = this.center;
            width = this.width;
        }

        /// <summary>Saves a frame rendered with the current window as a 24-bit image file: PNG, JPEG or GIF by the
        /// extension, else BMP. Throws COMException on a bad frame.</summary>
        public virtual void SaveBitmap(int frame, string filename)
        {
            CheckLoaded();
            if (frame < 0 || frame >= frames) throw DCXOBJClass.Fail("Frame " + frame + " not found (" + frames + " frames)", 0x80070057);
            using (Bitmap b = Render(frame))
            {
                string ext = (Path.GetExtension(filename) ?? "").ToLowerInvariant();
                ImageFormat f = ext == ".png" ? ImageFormat.Png : ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg : ext == ".gif" ? ImageFormat.Gif : ImageFormat.Bmp;
                try { b.Save(filename, f); }
                catch (Exception ex) { throw DCXOBJClass.Fail("Cannot write " + filename + ": " + ex.Message, 0x80004005); }
            }
        }

        public virtual void GetHistogramWindow(double threshold, out double center, out double width) { throw new NotSupportedException(); }
        public virtual DCXIMG ScaledImage(int new_width, int new_height) { throw new NotSupportedException(); }
        public virtual void GetBitmap(int frameNo, int bufferSizeInBytes, uint bufPtr) { throw new NotSupportedException(); }

        void CheckLoaded()
        {
            if (obj == null) throw DCXOBJClass.Fail("No image loaded", 0x8000FFFF);
        }

        Bitmap Render(int frame)
        {
            Bitmap b = encapsulated ? Decode(frame) : new Bitmap(cols, rows, PixelFormat.Format24bppRgb);
            if (encapsulated && !grey) return b;
            int w = b.Width, h = b.Height, stride;
            byte[] bits = ReadBits(b, out stride);
            if (grey)
            {
                byte[] table = GreyTable();
                int[] idx = encapsulated ? null : StoredValues(frame, w * h);
                for (int y = 0; y < h; y++)
                    for (int x = 0, p = y * stride; x < w; x++, p += 3)
                    {
                        byte v = table[idx == null ? bits[p] : idx[y * w + x]];
                        bits[p] = bits[p + 1] = bits[p + 2] = v;
                    }
            }
            else
                Colour(frame, bits, stride);
            WriteBits(b, bits);
            return b;
        }

        /// <summary>Grey output for every stored value (the low bitsStored bits of a pixel): sign, rescale, window, inversion.</summary>
        byte[] GreyTable()
        {
            int n = 1 << bitsStored;
            var t = new byte[n];
            double low = center - 0.5 - (width - 1) / 2, high = center - 0.5 + (width - 1) / 2;
            for (int i = 0; i < n; i++)
            {
                double m = Modality(i), v;
                if (m <= low) v = 0;
                else if (m > high) v = 255;
                else v = ((m - (center - 0.5)) / Math.Max(1, width - 1) + 0.5) * 255;
                byte o = (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
                t[i] = inverted ? (byte)(255 - o) : o;
            }
            return t;
        }

        double Modality(int stored)
        {
            int v = signed && (stored & (1 << (bitsStored - 1))) != 0 ? stored - (1 << bitsStored) : stored;
            return v * slope + intercept;
        }

        /// <summary>The stored values (low bitsStored bits) of the n pixels of a native grey frame.</summary>
        int[] StoredValues(int frame, int n)
        {
            byte[] d = NativeFrame(frame, n * bitsAllocated / 8);
            int shift = Math.Max(0, highBit + 1 - bitsStored), mask = (1 << bitsStored) - 1;
            var v = new int[n];
            if (bitsAllocated == 8)
                for (int i = 0; i < n; i++) v[i] = (d[i] >> shift) & mask;
            else
                for (int i = 0; i < n; i++) v[i] = ((d[2 * i] | d[2 * i + 1] << 8) >> shift) & mask;
            return v;
        }

        /// <summary>The bytes of one native frame.</summary>
        byte[] NativeFrame(int frame, int size)
        {
            byte[] all = obj.Find(DicomVR.PixelDataTag).Data;
            long offset = (long)frame * size;
            if (all == null || offset + size > all.Length) throw DCXOBJClass.Fail("The pixel data is shorter than frame " + frame, 0x80004005);
            var d = new byte[size];
            Buffer.BlockCopy(all, (int)offset, d, 0, size);
            return d;
        }

        /// <summary>Native colour pixels into 24-bit BGR rows.</summary>
        void Colour(int frame, byte[] bits, int stride)
        {
            int n = rows * cols, bytes = bitsAllocated / 8;
            bool ybr422 = photometric == "YBR_FULL_422";
            byte[] d = NativeFrame(frame, (palette != null ? n : ybr422 ? 2 * n : 3 * n) * bytes);
            int down = Math.Max(0, bitsStored - 8);
            Func<int, int> sample = k => bytes == 1 ? d[k] : Math.Min(255, (d[2 * k] | d[2 * k + 1] << 8) >> down);
            for (int i = 0; i < n; i++)
            {
                int r, g, b;
                if (palette != null)
                {
                    int v = bytes == 1 ? d[i] : d[2 * i] | d[2 * i + 1] << 8;
                    r = PaletteByte(palette[0], v); g = PaletteByte(palette[1], v); b = PaletteByte(palette[2], v);
                }
                else if (ybr422)
                {
                    int k = (i & ~1) * 2;
                    Ybr(sample(k + (i & 1)), sample(k + 2), sample(k + 3), out r, out g, out b);
                }
                else
                {
                    int s0 = planar == 1 ? i : 3 * i, s1 = planar == 1 ? n + i : 3 * i + 1, s2 = planar == 1 ? 2 * n + i : 3 * i + 2;
                    r = sample(s0); g = sample(s1); b = sample(s2);
                    if (photometric == "YBR_FULL") Ybr(r, g, b, out r, out g, out b);
                }
                int p = (i / cols) * stride + (i % cols) * 3;
                bits[p] = (byte)b;
                bits[p + 1] = (byte)g;
                bits[p + 2] = (byte)r;
            }
        }

        static int PaletteByte(Lut l, int v)
        {
            int x = l.Map(v);
            return l.Bits > 8 ? x >> (l.Bits - 8) : x & 0xFF;
        }

        /// <summary>YBR_FULL to RGB (PS3.3 C.7.6.3.1.2).</summary>
        static void Ybr(int y, int cb, int cr, out int r, out int g, out int b)
        {
            r = Clamp(y + 1.402 * (cr - 128));
            g = Clamp(y - 0.344136 * (cb - 128) - 0.714136 * (cr - 128));
            b = Clamp(y + 1.772 * (cb - 128));
        }

        static int Clamp(double v) { return (int)Math.Max(0, Math.Min(255, Math.Round(v))); }

        /// <summary>An encapsulated JPEG frame decoded into a 24-bit bitmap.</summary>
        Bitmap Decode(int frame)
        {
            int len = obj.GetEncapsulatedFrameLength(frame);
            var data = new byte[len];
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { obj.GetEncapsulatedFrameData(frame, (ulong)h.AddrOfPinnedObject().ToInt64(), len); }
            finally { h.Free(); }
            try
            {
                using (var ms = new MemoryStream(data))
                using (var src = new Bitmap(ms, false))
                {
                    var b = new Bitmap(src.Width, src.Height, PixelFormat.Format24bppRgb);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel);
                    }
                    return b;
                }
            }
            catch (Exception ex)
            {
                throw DCXOBJClass.Fail("Cannot decode frame " + frame + " (transfer syntax " + obj.TransferSyntax + "): " + ex.Message, 0x80004005);
            }
        }

        /// <summary>Window over the range of the modality values of a frame.</summary>
        void HistogramWindow(int frame, out double center, out double width)
        {
            var count = new long[1 << bitsStored];
            if (encapsulated)
            {
                using (Bitmap b = Decode(frame))
                {
                    int stride;
                    byte[] bits = ReadBits(b, out stride);
                    for (int y = 0; y < b.Height; y++)
                        for (int x = 0; x < b.Width; x++) count[bits[y * stride + 3 * x]]++;
                }
            }
            else
                foreach (int v in StoredValues(frame, rows * cols)) count[v]++;
            var values = Enumerable.Range(0, count.Length).Where(v => count[v] > 0).Select(Modality).ToList();
            double low = values.Min(), high = values.Max();
            width = Math.Max(1, high - low + 1);
            center = low + width / 2;
        }

        /// <summary>A LUT from its descriptor (entries, first value mapped, bits per entry) and its data (16-bit words;
        /// entries of 8 bits may also come packed two to a word).</summary>
        static Lut ReadLut(DCXELMClass descriptor, DCXELMClass data)
        {
            if (descriptor == null || data == null || descriptor.Data == null || descriptor.Data.Length < 6 || data.Data == null) return null;
            byte[] ds = descriptor.Data, d = data.Data;
            var l = new Lut
            {
                Entries = BitConverter.ToUInt16(ds, 0) == 0 ? 65536 : BitConverter.ToUInt16(ds, 0),
                First = descriptor.VR == "SS" ? (int)BitConverter.ToInt16(ds, 2) : BitConverter.ToUInt16(ds, 2),
                Bits = BitConverter.ToUInt16(ds, 4)
            };
            bool packed = l.Bits <= 8 && d.Length < 2 * l.Entries;
            int n = Math.Min(l.Entries, packed ? d.Length : d.Length / 2);
            if (n <= 0) return null;
            l.Data = new int[n];
            for (int i = 0; i < n; i++) l.Data[i] = packed ? d[i] : BitConverter.ToUInt16(d, 2 * i);
            return l;
        }

        static double[] Numbers(string s)
        {
            var r = new List<double>();
            if (s != null)
                foreach (string p in s.Split('\\'))
                {
                    double v;
                    if (double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) r.Add(v);
                }
            return r.ToArray();
        }

        static byte[] ReadBits(Bitmap b, out int stride)
        {
            BitmapData bd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                stride = bd.Stride;
                var bits = new byte[stride * b.Height];
                Marshal.Copy(bd.Scan0, bits, 0, bits.Length);
                return bits;
            }
            finally { b.UnlockBits(bd); }
        }

        static void WriteBits(Bitmap b, byte[] bits)
        {
            BitmapData bd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try { Marshal.Copy(bits, 0, bd.Scan0, Math.Min(bits.Length, bd.Stride * b.Height)); }
            finally { b.UnlockBits(bd); }
        }
    }
}
