// Part of the toolkit stand-in (stubs/obrelix): the DICOM data dictionary (PS3.6), read from dcmtk's dicom.dic.
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Tag -> VR and keyword. The entries come from dcmtk's data dictionary file (DCMDICTPATH, a dicom.dic next to
    /// this assembly, or /usr/share/libdcmtk*/dicom.dic), lines "(gggg,eeee)\tVR\tKeyword\tVM\tVersion"; ranges like
    /// (6000-60FF,3000) cover even numbers, -o- odd and -u- all. Unknown and private tags are UN.
    /// </summary>
    internal static class DicomDictionary
    {
        struct Entry { public string VR, Keyword; }
        struct Range { public uint G0, G1, E0, E1; public char GStep, EStep; public Entry Entry; }

        static readonly object sync = new object();
        static Dictionary<uint, Entry> exact;
        static List<Range> ranges;
        static readonly Dictionary<uint, Entry> cache = new Dictionary<uint, Entry>();

        public static string SourceFile { get; private set; }

        /// <summary>VR from the dictionary: two upper-case letters, or dcmtk's ox/px/xs/lt/up/na for context-dependent ones.</summary>
        public static string GetVR(int tag) { return Find((uint)tag).VR; }

        public static string GetKeyword(int tag) { return Find((uint)tag).Keyword; }

        /// <summary>VR for a new element without a data set around it: OW for ox/px/lt, US for xs, UL for up.</summary>
        public static string DefaultVR(int tag)
        {
            string vr = GetVR(tag);
            switch (vr)
            {
                case "ox": case "px": case "lt": return "OW";
                case "xs": return "US";
                case "up": return "UL";
                case "na": return "UN";
                default: return vr;
            }
        }

        static Entry Find(uint tag)
        {
            lock (sync)
            {
                if (exact == null) Load();
                Entry e;
                if (exact.TryGetValue(tag, out e) || cache.TryGetValue(tag, out e)) return e;
                e = new Entry { VR = "UN", Keyword = "" };
                uint g = tag >> 16, el = tag & 0xFFFF;
                for (int i = ranges.Count - 1; i >= 0; i--)
                {
                    Range r = ranges[i];
                    if (In(g, r.G0, r.G1, r.GStep) && In(el, r.E0, r.E1, r.EStep)) { e = r.Entry; break; }
                }
                // The cache stops growing at 100000 tags. Past that point, a lookup of a tag not
                // already cached scans the ranges again each time.
                if (cache.Count < 100000) cache[tag] = e;
                return e;
            }
        }

        static bool In(uint v, uint lo, uint hi, char step)
        {
            if (v < lo || v > hi) return false;
            if (lo == hi || step == 'u') return true;
            return step == 'o' ? (v & 1) == 1 : (v & 1) == 0;
        }

        static void Load()
        {
            exact = new Dictionary<uint, Entry>();
            ranges = new List<Range>();
            string file = FindFile();
            if (file != null)
            {
                try
                {
                    foreach (string line in File.ReadLines(file)) ParseLine(line);
                    SourceFile = file;
                }
                catch (Exception ex) { DCXAPPClass.Log(LOG_LEVEL.LOG_LEVEL_ERROR, "Cannot read the data dictionary " + file + ": " + ex.Message); }
            }
            if (exact.Count == 0)
            {
                DCXAPPClass.Log(LOG_LEVEL.LOG_LEVEL_ERROR, "No DICOM data dictionary found (dicom.dic); only a few tags are known");
                // With no readable dicom.dic, this stub knows only the Fallback lines. Every other
                // standard tag, such as (0008,0020), then reads as UN with an empty keyword.
                foreach (string line in Fallback) ParseLine(line);
            }
        }

        static string FindFile()
        {
            var candidates = new List<string>();
            string env = Environment.GetEnvironmentVariable("DCMDICTPATH");
            if (!string.IsNullOrEmpty(env)) candidates.AddRange(env.Split(Path.PathSeparator).Where(p => p.EndsWith("dicom.dic", StringComparison.OrdinalIgnoreCase)));
            candidates.Add(Path.Combine(Path.GetDirectoryName(typeof(DicomDictionary).Assembly.Location) ?? ".", "dicom.dic"));
            try
            {
                if (Directory.Exists("/usr/share"))
                    candidates.AddRange(Directory.GetDirectories("/usr/share", "libdcmtk*").OrderByDescending(d => d, StringComparer.Ordinal).Select(d => Path.Combine(d, "dicom.dic")));
            }
            catch (Exception) { }
            return candidates.FirstOrDefault(File.Exists);
        }

        static void ParseLine(string line)
        {
            // Lines that contain a double quote are skipped. Dictionary entries whose tag names a
            // private creator in quotes are therefore never loaded, and those private tags stay UN
            // in this stub.
            if (line.Length == 0 || line[0] != '(' || line.IndexOf('"') >= 0) return;
            string[] f = line.Split('\t');
            int close = f[0].IndexOf(')'), comma = f[0].IndexOf(',');
            if (f.Length < 3 || close < 0 || comma < 0) return;
            uint g0, g1, e0, e1; char gs, es;
            if (!ParseRange(f[0].Substring(1, comma - 1), out g0, out g1, out gs) ||
                !ParseRange(f[0].Substring(comma + 1, close - comma - 1), out e0, out e1, out es)) return;
            var entry = new Entry { VR = f[1].Trim(), Keyword = f[2].Trim() };
            if (g0 == g1 && e0 == e1) exact[(g0 << 16) | e0] = entry;
            else ranges.Add(new Range { G0 = g0, G1 = g1, E0 = e0, E1 = e1, GStep = gs, EStep = es, Entry = entry });
        }

        static bool ParseRange(string s, out uint lo, out uint hi, out char step)
        {
            step = 'e';
            string[] p = s.Split('-');
            if (p.Length == 3) { step = p[1].Length == 1 ? p[1][0] : 'e'; p = new[] { p[0], p[2] }; }
            lo = hi = 0;
            return p.Length <= 2 && uint.TryParse(p[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lo) &&
                   uint.TryParse(p[p.Length - 1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hi);
        }

        // Enough to read and write files when no dictionary file is installed.
        static readonly string[] Fallback =
        {
            "(0002,0000)\tUL\tFileMetaInformationGroupLength", "(0002,0001)\tOB\tFileMetaInformationVersion",
            "(0002,0002)\tUI\tMediaStorageSOPClassUID", "(0002,0003)\tUI\tMediaStorageSOPInstanceUID",
            "(0002,0010)\tUI\tTransferSyntaxUID", "(0002,0012)\tUI\tImplementationClassUID", "(0002,0013)\tSH\tImplementationVersionName",
            "(0008,0005)\tCS\tSpecificCharacterSet", "(0008,0016)\tUI\tSOPClassUID", "(0008,0018)\tUI\tSOPInstanceUID",
            "(0008,0060)\tCS\tModality", "(0010,0010)\tPN\tPatientName", "(0010,0020)\tLO\tPatientID",
            "(0020,000D)\tUI\tStudyInstanceUID", "(0020,000E)\tUI\tSeriesInstanceUID", "(0028,0002)\tUS\tSamplesPerPixel",
            "(0028,0004)\tCS\tPhotometricInterpretation", "(0028,0008)\tIS\tNumberOfFrames", "(0028,0010)\tUS\tRows",
            "(0028,0011)\tUS\tColumns", "(0028,0100)\tUS\tBitsAllocated", "(0028,0101)\tUS\tBitsStored", "(0028,0102)\tUS\tHighBit",
            "(0028,0103)\tUS\tPixelRepresentation", "(7FE0,0010)\tpx\tPixelData", "(0000-u-FFFF,0000)\tUL\tGenericGroupLength",
            "(0009-o-FFFF,0010-u-00FF)\tLO\tPrivateCreator",
        };
    }
}
