// Part of the toolkit stand-in (stubs/obrelix): DCXOBJ's SetJpegFrames, SetBMPFrames and SetVideoStream (PS3.5 8.2, A.4).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Puts image files into an object as its Image Pixel module and pixel data: JPEG files as encapsulated frames (one
    /// fragment each, empty basic offset table), BMP files decoded to native RGB, an MPEG file as one fragment. A missing
    /// SOP Class UID is set to the Secondary Capture or video class that fits.
    /// </summary>
    internal static class FrameEncapsulation
    {
        const string SC = "1.2.840.10008.5.1.4.1.1.7";

        /// <summary>"a.jpg;b.jpg;": JPEG baseline (8 bit) or extended (12 bit) frames; other JPEG processes are re-encoded as baseline.</summary>
        public static void SetJpegFrames(DCXOBJ obj, string filenames)
        {
            var frames = Files(filenames).Select(JpegFrame).ToList();
            int[] h = JpegHeader(frames[0]);
            int bits = h[0], rows = h[1], cols = h[2], samples = h[3];
            if (frames.Any(f => { int[] o = JpegHeader(f); return o[1] != rows || o[2] != cols || o[3] != samples; }))
                throw Fail("All frames must have the same size and colour components");
            PixelModule(obj, rows, cols, samples, samples == 1 ? "MONOCHROME2" : h[4] == 1 ? "YBR_FULL_422" : "YBR_FULL", bits, frames.Count);
            Put(obj, 0x00282110, "01");
            Put(obj, 0x00282114, "ISO_10918_1");
            SetEncapsulated(obj, frames, h[5] == 0xC1 ? "1.2.840.10008.1.2.4.51" : "1.2.840.10008.1.2.4.50");
            SetClass(obj, frames.Count, samples == 1 ? (bits > 8 ? SC + ".3" : SC + ".2") : SC + ".4");
        }

        /// <summary>"a.bmp;b.bmp;": every image decoded to 8-bit RGB, frames concatenated, explicit VR little endian.</summary>
        public static void SetBMPFrames(DCXOBJ obj, string filenames)
        {
            string[] files = Files(filenames);
            int rows = 0, cols = 0;
            var pixels = new MemoryStream();
            foreach (string file in files)
                try
                {
                    using (var bmp = new Bitmap(file))
                    {
                        if (pixels.Length == 0) { rows = bmp.Height; cols = bmp.Width; }
                        else if (bmp.Height != rows || bmp.Width != cols) throw Fail("All frames must have the same size");
                        BitmapData data = bmp.LockBits(new Rectangle(0, 0, cols, rows), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                        byte[] line = new byte[cols * 3];
                        for (int y = 0; y < rows; y++)
                        {
                            Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), line, 0, line.Length);
                            for (int x = 0; x < line.Length; x += 3) { byte b = line[x]; line[x] = line[x + 2]; line[x + 2] = b; }
                            pixels.Write(line, 0, line.Length);
                        }
                        bmp.UnlockBits(data);
                    }
                }
                catch (Exception ex) when (!(ex is COMException)) { throw Fail("Cannot read image " + file + ": " + ex.Message); }
            if (pixels.Length % 2 == 1) pixels.WriteByte(0);
            PixelModule(obj, rows, cols, 3, "RGB", 8, files.Length);
            var px = new DCXELM();
            px.Init(0x7FE00010);
            px.ValueRepresentation = VR_CODE.VR_CODE_OB;
            px.Value = pixels.ToArray();
            obj.insertElement(px);
            SetClass(obj, files.Length, SC + ".4");
        }

        /// <summary>The whole MPEG-2 / MPEG-4 AVC stream as one fragment; the transfer syntax follows props.VideoFormat
        /// (1 MPEG-2 MP@ML .100, 2 MP@HL .101, 3 MPEG-4 AVC HiP@4.1 .102, 4 BD-compatible .103, 5-7 .104-.106).</summary>
        public static void SetVideoStream(DCXOBJ obj, string filename, ENCAPSULATED_VIDEO_PROPS props)
        {
            int format = (int)props.VideoFormat;
            if (format < 1 || format > 7) throw Fail("Unknown video format " + format);
            byte[] stream;
            try { stream = File.ReadAllBytes(filename); }
            catch (Exception ex) { throw Fail("Cannot read video " + filename + ": " + ex.Message); }
            if (stream.Length % 2 == 1) Array.Resize(ref stream, stream.Length + 1);
            PixelModule(obj, props.Height, props.width, 3, "YBR_PARTIAL_420", 8, 0);
            Put(obj, 0x00280008, Math.Max(1, (int)props.NumberOfFrames).ToString());
            Put(obj, 0x00280009, new byte[] { 0x18, 0x00, 0x63, 0x10 });
            Put(obj, 0x00181063, props.FrameDurationMiliSec.ToString());
            if (props.PixelAspectRatioX > 0 && props.PixelAspectRatioY > 0) Put(obj, 0x00280034, props.PixelAspectRatioY + "\\" + props.PixelAspectRatioX);
            Put(obj, 0x00282110, "01");
            Put(obj, 0x00282114, format <= 2 ? "ISO_13818_2" : "ISO_14496_10");
            SetEncapsulated(obj, new List<byte[]> { stream }, "1.2.840.10008.1.2.4." + (99 + format));
            if (obj.GetElement(0x00080016) == null)
            {
                var modality = obj.GetElement(0x00080060);
                string m = modality == null || modality.Value == null ? "" : modality.Value.ToString().Trim();
                Put(obj, 0x00080016, "1.2.840.10008.5.1.4.1.1.77.1." + (m == "ES" ? "1" : m == "GM" ? "2" : "4") + ".1");
            }
        }

        /// <summary>The one hook into the core: pixel data kept as fragments (basic offset table first, empty here) and the
        /// transfer syntax saveFile writes for encapsulated pixel data.</summary>
        static void SetEncapsulated(DCXOBJ obj, List<byte[]> frames, string transferSyntax)
        {
            var px = new DCXELMClass();
            px.Init(0x7FE00010);
            px.ValueRepresentation = VR_CODE.VR_CODE_OB;
            px.Fragments = new List<byte[]> { new byte[0] };
            px.Fragments.AddRange(frames);
            obj.insertElement(px);
            ((DCXOBJClass)obj).TransferSyntax = transferSyntax;
        }

        static void PixelModule(DCXOBJ obj, int rows, int cols, int samples, string photometric, int bits, int frames)
        {
            Put(obj, 0x00280002, samples);
            Put(obj, 0x00280004, photometric);
            if (samples > 1) Put(obj, 0x00280006, 0); else obj.RemoveElement(0x00280006);
            if (frames > 1) Put(obj, 0x00280008, frames.ToString()); else obj.RemoveElement(0x00280008);
            Put(obj, 0x00280010, rows);
            Put(obj, 0x00280011, cols);
            Put(obj, 0x00280100, bits > 8 ? 16 : 8);
            Put(obj, 0x00280101, bits);
            Put(obj, 0x00280102, bits - 1);
            Put(obj, 0x00280103, 0);
        }

        /// <summary>Secondary Capture when the caller set no class: single frame, or the multi-frame class given (with the
        /// page number vector as frame increment and Burned In Annotation, type 1 there).</summary>
        static void SetClass(DCXOBJ obj, int frames, string multiFrameClass)
        {
            if (obj.GetElement(0x00080016) != null) return;
            Put(obj, 0x00080016, frames > 1 ? multiFrameClass : SC);
            if (obj.GetElement(0x00080064) == null) Put(obj, 0x00080064, "WSD");
            if (frames <= 1) return;
            Put(obj, 0x00280009, new byte[] { 0x18, 0x00, 0x01, 0x20 });
            Put(obj, 0x00182001, string.Join("\\", Enumerable.Range(1, frames)));
            if (obj.GetElement(0x00280301) == null) Put(obj, 0x00280301, "NO");
        }

        static string[] Files(string filenames)
        {
            string[] files = (filenames ?? "").Split(';').Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
            if (files.Length == 0) throw Fail("No image file given");
            return files;
        }

        /// <summary>The file's bytes, even length; JPEG processes other than baseline/extended (progressive, lossless, CMYK)
        /// are decoded and saved again as baseline.</summary>
        static byte[] JpegFrame(string file)
        {
            try
            {
                byte[] jpeg = File.ReadAllBytes(file);
                int[] h = JpegHeader(jpeg);
                if (!((h[5] == 0xC0 && h[0] == 8) || (h[5] == 0xC1 && (h[0] == 8 || h[0] == 12))) || (h[3] != 1 && h[3] != 3))
                    using (var img = Image.FromFile(file))
                    using (var ms = new MemoryStream())
                    {
                        var quality = new EncoderParameters(1);
                        quality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                        img.Save(ms, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), quality);
                        jpeg = ms.ToArray();
                    }
                if (jpeg.Length % 2 == 1) Array.Resize(ref jpeg, jpeg.Length + 1);
                return jpeg;
            }
            catch (Exception ex) when (!(ex is COMException)) { throw Fail("Cannot read JPEG " + file + ": " + ex.Message); }
        }

        /// <summary>From the start-of-frame segment: precision, rows, columns, components, 1 when the chroma is subsampled
        /// (components with different sampling factors), and the SOF marker.</summary>
        static int[] JpegHeader(byte[] j)
        {
            if (j.Length < 4 || j[0] != 0xFF || j[1] != 0xD8) throw Fail("Not a JPEG file");
            for (int p = 2; p + 9 < j.Length;)
            {
                if (j[p] != 0xFF) { p++; continue; }
                byte m = j[p + 1];
                if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD8)) { p += m == 0xFF ? 1 : 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    int n = j[p + 9], sub = 0;
                    for (int c = 1; c < n && p + 11 + 3 * c < j.Length; c++) if (j[p + 11 + 3 * c] != j[p + 11]) sub = 1;
                    return new[] { (int)j[p + 4], j[p + 5] << 8 | j[p + 6], j[p + 7] << 8 | j[p + 8], n, sub, m };
                }
                p += 2 + (j[p + 2] << 8 | j[p + 3]);
            }
            throw Fail("No JPEG frame header found");
        }

        static void Put(DCXOBJ obj, int tag, object value)
        {
            var e = new DCXELM();
            e.Init(tag);
            e.Value = value;
            obj.insertElement(e);
        }

        static COMException Fail(string message) { return new COMException(message, unchecked((int)0x80004005)); }
    }
}
