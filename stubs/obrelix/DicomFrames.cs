// Part of the toolkit stand-in (stubs/obrelix): pixel data made from JPEG, BMP and video files (PS3.5 8.2, A.4).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    internal static class DicomFrames
    {
        static readonly string[] VideoSyntaxes = { "1.2.840.10008.1.2.4.100", "1.2.840.10008.1.2.4.101", "1.2.840.10008.1.2.4.102", "1.2.840.10008.1.2.4.103", "1.2.840.10008.1.2.4.104", "1.2.840.10008.1.2.4.105", "1.2.840.10008.1.2.4.106" };

        static string[] Split(string files) { return files.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).Where(f => f.Length > 0).ToArray(); }

        /// <summary>Each JPEG file becomes one frame (one fragment) of JPEG baseline (or extended, for 12 bits) pixel data.</summary>
        public static void SetJpeg(DCXOBJClass obj, string files)
        {
            var frames = new List<byte[]>();
            int rows = 0, cols = 0, comps = 0, bits = 0;
            string photometric = null, ts = null;
            foreach (string file in Split(files))
            {
                byte[] jpeg = Read(file);
                int h, w, c, p, hv; byte sof;
                if (!ReadFrameHeader(jpeg, out sof, out p, out h, out w, out c, out hv)) throw DCXOBJClass.Fail("Not a JPEG file: " + file, 0x80070057);
                if (frames.Count > 0 && (h != rows || w != cols || c != comps || p != bits)) throw DCXOBJClass.Fail("All frames must have the same size and format: " + file, 0x80070057);
                rows = h; cols = w; comps = c; bits = p;
                photometric = c == 1 ? "MONOCHROME2" : hv > 0x11 ? "YBR_FULL_422" : "YBR_FULL";
                ts = sof == 0xC1 || p > 8 ? "1.2.840.10008.1.2.4.51" : "1.2.840.10008.1.2.4.50"; // other processes are stored as baseline
                frames.Add(jpeg);
            }
            if (frames.Count == 0) throw DCXOBJClass.Fail("No JPEG files given", 0x80070057);
            SetImagePixel(obj, rows, cols, comps, photometric, bits, frames.Count);
            Put(obj, 0x00282110, "01");
            Put(obj, 0x00282114, "ISO_10918_1");
            SetFragments(obj, frames, true, ts);
        }

        /// <summary>Each BMP file becomes one frame of native 8-bit RGB pixel data.</summary>
        public static void SetBmp(DCXOBJClass obj, string files)
        {
            var data = new MemoryStream();
            int rows = 0, cols = 0, n = 0;
            foreach (string file in Split(files))
            {
                try
                {
                    using (var bmp = new Bitmap(file))
                    {
                        if (n > 0 && (bmp.Height != rows || bmp.Width != cols)) throw DCXOBJClass.Fail("All frames must have the same size: " + file, 0x80070057);
                        rows = bmp.Height; cols = bmp.Width; n++;
                        BitmapData bd = bmp.LockBits(new Rectangle(0, 0, cols, rows), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                        byte[] line = new byte[cols * 3];
                        for (int y = 0; y < rows; y++)
                        {
                            Marshal.Copy(bd.Scan0 + y * bd.Stride, line, 0, line.Length);
                            for (int x = 0; x < line.Length; x += 3) { byte t = line[x]; line[x] = line[x + 2]; line[x + 2] = t; } // BGR -> RGB
                            data.Write(line, 0, line.Length);
                        }
                        bmp.UnlockBits(bd);
                    }
                }
                catch (Exception ex) when (!(ex is COMException)) { throw DCXOBJClass.Fail("Cannot read " + file + ": " + ex.Message, 0x80004005); }
            }
            if (n == 0) throw DCXOBJClass.Fail("No BMP files given", 0x80070057);
            SetImagePixel(obj, rows, cols, 3, "RGB", 8, n);
            obj.Put(new DCXELMClass(DicomVR.PixelDataTag, "OB") { Data = data.ToArray() });
            obj.TransferSyntax = DicomVR.ExplicitLE;
        }

        /// <summary>The video file as one fragment of MPEG-2 / MPEG-4 AVC pixel data (by props.VideoFormat), with the
        /// image pixel and cine attributes from props.</summary>
        public static void SetVideo(DCXOBJClass obj, string file, ENCAPSULATED_VIDEO_PROPS props)
        {
            int format = (int)props.VideoFormat;
            if (format < 1 || format > VideoSyntaxes.Length) throw DCXOBJClass.Fail("Unknown video format " + format, 0x80070057);
            byte[] video = Read(file);
            SetImagePixel(obj, props.Height, props.width, 3, "YBR_PARTIAL_420", 8, Math.Max((short)1, props.NumberOfFrames));
            obj.Put(new DCXELMClass(0x00280009, "AT") { Data = new byte[] { 0x18, 0x00, 0x63, 0x10 } }); // frame increment pointer -> FrameTime
            Put(obj, 0x00181063, props.FrameDurationMiliSec.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (props.PixelAspectRatioX > 0 && props.PixelAspectRatioY > 0) Put(obj, 0x00280034, props.PixelAspectRatioX + "\\" + props.PixelAspectRatioY);
            Put(obj, 0x00282110, "01");
            SetFragments(obj, new List<byte[]> { video }, false, VideoSyntaxes[format - 1]);
        }

        static void SetImagePixel(DCXOBJClass obj, int rows, int cols, int samples, string photometric, int bits, int frames)
        {
            Put(obj, 0x00280002, (ushort)samples);
            Put(obj, 0x00280004, photometric);
            if (samples > 1) Put(obj, 0x00280006, (ushort)0); else obj.RemoveElement(0x00280006);
            Put(obj, 0x00280008, frames.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Put(obj, 0x00280010, (ushort)rows);
            Put(obj, 0x00280011, (ushort)cols);
            Put(obj, 0x00280100, (ushort)(bits > 8 ? 16 : 8));
            Put(obj, 0x00280101, (ushort)bits);
            Put(obj, 0x00280102, (ushort)(bits - 1));
            Put(obj, 0x00280103, (ushort)0);
        }

        static void Put(DCXOBJClass obj, int tag, object value)
        {
            var e = new DCXELMClass();
            e.Init(tag);
            e.Value = value;
            obj.Put(e);
        }

        /// <summary>Pixel data of the frames as fragments, with a basic offset table when asked.</summary>
        static void SetFragments(DCXOBJClass obj, List<byte[]> frames, bool offsetTable, string ts)
        {
            var table = new MemoryStream();
            long pos = 0;
            foreach (byte[] f in frames)
            {
                if (offsetTable) table.Write(BitConverter.GetBytes((uint)pos), 0, 4);
                pos += 8 + f.Length + (f.Length & 1);
            }
            var frags = new List<byte[]> { table.ToArray() };
            frags.AddRange(frames);
            obj.Put(new DCXELMClass(DicomVR.PixelDataTag, "OB") { Fragments = frags });
            obj.TransferSyntax = ts;
        }

        static byte[] Read(string file)
        {
            try { return File.ReadAllBytes(file); }
            catch (Exception ex) { throw DCXOBJClass.Fail("Cannot read " + file + ": " + ex.Message, ex is UnauthorizedAccessException ? 0x80070005 : 0x80004005); }
        }

        /// <summary>The first start-of-frame segment of a JPEG stream: marker, precision, size, components and the
        /// first component's sampling factors (0x22 for 4:2:0).</summary>
        static bool ReadFrameHeader(byte[] j, out byte sof, out int precision, out int rows, out int cols, out int comps, out int sampling)
        {
            sof = 0; precision = rows = cols = comps = sampling = 0;
            if (j.Length < 4 || j[0] != 0xFF || j[1] != 0xD8) return false;
            int p = 2;
            while (p + 4 <= j.Length)
            {
                if (j[p] != 0xFF) { p++; continue; }
                byte m = j[p + 1];
                if (m == 0xFF) { p++; continue; }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { p += 2; continue; }
                int len = j[p + 2] << 8 | j[p + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    if (p + 12 > j.Length) return false;
                    sof = m; precision = j[p + 4]; rows = j[p + 5] << 8 | j[p + 6]; cols = j[p + 7] << 8 | j[p + 8]; comps = j[p + 9]; sampling = j[p + 11];
                    return rows > 0 && cols > 0 && comps > 0;
                }
                if (m == 0xD9 || m == 0xDA) return false;
                p += 2 + len;
            }
            return false;
        }
    }
}
