/*
 * Loads an ECG from a DICOM file and draws it as a bitmap of lead traces on graph paper, sized to
 * the viewer box. LoadFile walks the waveform groups. It keeps the first original group as the
 * rhythm group and the first derived one as the median group. ReadGroup decodes each group into
 * per-channel millivolt arrays, and ReadAnnotations then builds two text blocks from the rhythm
 * group and the annotation items. GetFrameBitmap draws lazily: Render lays out the chosen group
 * with BuildStrips and StandardOrder, and runs again only after a size change or SetProperty sets
 * _NeedToRender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using DICOMCommon;
using DICOMViewerDAL;
using minoVel;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     ECG object drawn as the traces of its waveform channels on ECG paper (25 mm/s), sized to the box it is shown in.
    ///     Reads the Waveform Sequence (5400,0100): channels, samples, sampling frequency, channel definitions
    ///     (label, sensitivity, baseline) and the Waveform Data (5400,1010); and the Waveform Annotation Sequence (0040,B020)
    ///     for the measurements ("ECGData") and the diagnostic texts ("Diagnostics").</summary>
    public class ECGImage : IBaseImage
    {
        #region IBaseImage Members

        /// <summary>
        /// Samples of one multiplex group; Values holds one array per channel, index-aligned with
        /// Labels, and each array is Samples long.
        /// </summary>
        private class WaveformGroup
        {
            public double SamplingFrequency;
            public int Samples;
            public List<string> Labels = new List<string>();
            public List<double[]> Values = new List<double[]>(); //per channel, in mV

            /// <summary>
            /// Length in seconds; 5000 samples at 500 Hz give 10 s. ReadGroup returns null for a
            /// frequency that is not positive, so a kept group never divides by zero here.
            /// </summary>
            public double Duration
            {
                get { return Samples / SamplingFrequency; }
            }
        }

        /// <summary>
        ///     One lead drawn in one cell of the layout: the part of the lead from Start to End seconds.</summary>
        private class Strip
        {
            /// <summary>
            /// Index into Labels and Values; BuildStrips drops any strip whose index is -1.
            /// </summary>
            public int Channel;
            public int Row;
            public int Column;
            public double Start;
            public double End;
        }

        /// <summary>
        /// Order matters: the 3x4 layout reads this list three at a time per column, and the rhythm
        /// rows take lead II at index 1, V1 at 6 and V5 at 10.
        /// </summary>
        private static readonly string[] StandardLeads = { "I", "II", "III", "aVR", "aVL", "aVF", "V1", "V2", "V3", "V4", "V5", "V6" };

        /// <summary>
        /// Together with the box width this sets the scale, because the whole duration spans the
        /// width.
        /// </summary>
        private const double PaperSpeed = 25; //mm per second

        /// <summary>
        /// _Rhythm stays null until a file loads, and IsImageLoaded and GetFrameBitmap test it;
        /// _Median can stay null even after a load.
        /// </summary>
        private WaveformGroup _Rhythm = null;
        private WaveformGroup _Median = null;

        private string _ECGData = "";
        private string _Diagnostics = "";

        private List<DICOMPresentationModule> _DICOMPresentationModules = null;

        private int _BoxWidth = 0;
        private int _BoxHeight = 0;

        private ECGGainType _Gain = ECGGainType.Gain10;
        private ECGLeadType _LeadType = ECGLeadType.Regular;
        private ECGGridType _GridType = ECGGridType.OneMillimeters;
        private ECGColorSet _ColorSet = ECGColorSet.Red_Black;

        /// <summary>
        /// Cached result of Render, kept until _NeedToRender is set, and disposed when replaced or
        /// by CleanMemory.
        /// </summary>
        private Bitmap bitmap = null;
        private bool _NeedToRender = true;

        private Font _font = new Font("Verdana", 8);

        public List<DICOMPresentationModule> DICOMPresentationModules
        {
            get { return _DICOMPresentationModules; }
        }

        /// <summary>
        ///     Width of the box the ECG is drawn in.</summary>
        public int Width
        {
            get
            {
                return _BoxWidth;
            }
            set
            {
                // Zero, negative or unchanged widths are ignored, so the cached bitmap is not
                // redrawn needlessly.
                if (value > 0 && value != _BoxWidth)
                {
                    _BoxWidth = value;
                    _NeedToRender = true;
                }
            }
        }

        /// <summary>
        ///     Height of the box the ECG is drawn in.</summary>
        public int Height
        {
            get
            {
                return _BoxHeight;
            }
            set
            {
                if (value > 0 && value != _BoxHeight)
                {
                    _BoxHeight = value;
                    _NeedToRender = true;
                }
            }
        }

        public bool IsLUT
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// The COM object is released in finally, also when no waveform is found and the method
        /// throws. resModule is stored only after a successful read, and a box that was never sized
        /// gets 1000 x 750.
        /// </summary>
        public void LoadFile(string imgPath, String SOPInstanceUID, List<DICOMPresentationModule> resModule)
        {
            DCXOBJ obj = new DCXOBJ();
            try
            {
                obj.openFile(imgPath);
                WaveformGroup rhythm = null, median = null;
                DCXOBJIterator groups = Sequence(obj, (int)DICOM_TAGS_ENUM.WaveformSequence);
                while (groups != null && !groups.AtEnd())
                {
                    DCXOBJ item = groups.Get();
                    WaveformGroup group = ReadGroup(item);
                    if (group != null)
                    {
                        // Only the first group of each kind is kept, so any later groups are
                        // ignored; derived groups feed the Median layout.
                        if (Text(item, (int)DICOM_TAGS_ENUM.WaveformOriginality) == "DERIVED")
                        {
                            if (median == null) median = group;
                        }
                        else if (rhythm == null)
                        {
                            rhythm = group;
                        }
                    }
                    groups.Next();
                }
                // A file with only derived groups still shows, because the median group is then
                // used as the rhythm group.
                if (rhythm == null) rhythm = median;
                if (rhythm == null)
                {
                    throw new InvalidOperationException("No waveform in " + imgPath);
                }
                // _Rhythm must be set before ReadAnnotations, which reads its label count,
                // frequency and duration.
                _Rhythm = rhythm;
                _Median = median;
                ReadAnnotations(obj);
            }
            finally
            {
                if (Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
            }

            _DICOMPresentationModules = resModule;
            if (_BoxWidth <= 0 || _BoxHeight <= 0)
            {
                _BoxWidth = 1000;
                _BoxHeight = 750;
            }
            _NeedToRender = true;
        }

        public void InitImage()
        {
            _Rhythm = null;
            _Median = null;
        }

        public bool IsImageLoaded()
        {
            return (_Rhythm != null);
        }

        public bool IsGSPSSelected()
        {
            return (_DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0);
        }

        public string GetGSPSFilePath()
        {
            return _DICOMPresentationModules != null && _DICOMPresentationModules.Count > 0 ? _DICOMPresentationModules[0].FilePath : "";
        }

        /// <summary>
        ///     The ECG as drawn in the box (an ECG has one frame).</summary>
        public Bitmap GetFrameBitmap(int FrameNum)
        {
            if (_Rhythm == null)
            {
                return null;
            }
            // Redraws only after a setting or the size changed. The earlier bitmap is disposed
            // first, so a bitmap returned before a change can no longer be used. FrameNum is
            // ignored.
            if (_NeedToRender || bitmap == null)
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                bitmap = Render();
                _NeedToRender = false;
            }
            return bitmap;
        }

        /// <summary>
        /// An ECG has no window: setting one does nothing, and reading gives zeros.
        /// </summary>
        public void SetWindow(double WC, double WW)
        {

        }

        public void GetWindow(out double wc, out double ww)
        {
            ww = 0;
            wc = 0;
        }

        public void CleanMemory()
        {
            // Afterwards IsImageLoaded is false and GetFrameBitmap returns null until the next
            // LoadFile.
            InitImage();
            _ECGData = "";
            _Diagnostics = "";
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
        }

        /// <summary>
        ///     Sets the gain, the lead layout, the grid or the colours: PropertyName is the name of the enum
        ///     (ECGGainType, ECGLeadType, ECGGridType, ECGColorSet), PropertyValue its value as a number or a name.</summary>
        public bool SetProperty(string PropertyName, string PropertyValue)
        {
            // Any other name returns false and changes nothing.
            switch (PropertyName)
            {
                case "ECGGainType":
                    return SetEnum(PropertyValue, ref _Gain);
                case "ECGLeadType":
                    return SetEnum(PropertyValue, ref _LeadType);
                case "ECGGridType":
                    return SetEnum(PropertyValue, ref _GridType);
                case "ECGColorSet":
                    return SetEnum(PropertyValue, ref _ColorSet);
                default:
                    return false;
            }
        }

        /// <summary>
        ///     "ECGData": the acquisition and the measurements, one a line; "Diagnostics": the diagnostic texts;
        ///     the enum names of SetProperty: the current value as a number.</summary>
        public string GetProperty(string PropertyName)
        {
            switch (PropertyName)
            {
                case "ECGData":
                    return _ECGData;
                case "Diagnostics":
                    return _Diagnostics;
                case "ECGGainType":
                    return ((int)_Gain).ToString();
                case "ECGLeadType":
                    return ((int)_LeadType).ToString();
                case "ECGGridType":
                    return ((int)_GridType).ToString();
                case "ECGColorSet":
                    return ((int)_ColorSet).ToString();
                default:
                    return "";
            }
        }

        public string[] GetLUTS()
        {
            return null;
        }

        public void SelectLUT(int LUTIndex)
        {

        }

        #endregion

        #region Reading
        /// <summary>
        /// TryParse accepts a name in any case, or a number. IsDefined then rejects numbers outside
        /// the enum; for example, "99" parses but is refused. Any accepted value forces a redraw,
        /// even one equal to the current value.
        /// </summary>
        private bool SetEnum<T>(string PropertyValue, ref T field) where T : struct
        {
            T value;
            if (!Enum.TryParse(PropertyValue, true, out value) || !Enum.IsDefined(typeof(T), value))
            {
                return false;
            }
            field = value;
            _NeedToRender = true;
            return true;
        }

        /// <summary>
        /// Null when the tag is absent or its value is not a sequence iterator.
        /// </summary>
        private static DCXOBJIterator Sequence(DCXOBJ obj, int tag)
        {
            DCXELM el = obj.GetElement(tag);
            return el == null ? null : el.Value as DCXOBJIterator;
        }

        /// <summary>
        /// Returns null for a null object, a missing tag or an empty sequence, so lookups can be
        /// chained through absent items.
        /// </summary>
        private static DCXOBJ FirstItem(DCXOBJ obj, int tag)
        {
            DCXOBJIterator it = obj == null ? null : Sequence(obj, tag);
            return it == null || it.AtEnd() ? null : it.Get();
        }

        /// <summary>
        /// A null object gives an empty string, which lets callers pass FirstItem results without
        /// checking them.
        /// </summary>
        private static string Text(DCXOBJ obj, int tag)
        {
            return obj == null ? "" : DCXFunctions.GetElementValueAsString(obj, tag, false).Trim();
        }

        /// <summary>
        /// Only the first of backslash-separated values is parsed, with the invariant culture;
        /// "2.5\1" gives 2.5, and an empty or unparsable value gives defaultValue.
        /// </summary>
        private static double Number(DCXOBJ obj, int tag, double defaultValue)
        {
            double v;
            string s = Text(obj, tag).Split('\\')[0];
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        /// <summary>
        ///     One multiplex group: the samples of each channel in mV, (sample + baseline) x sensitivity x correction.</summary>
        private static WaveformGroup ReadGroup(DCXOBJ item)
        {
            WaveformGroup group = new WaveformGroup();
            int channels = (int)Number(item, (int)DICOM_TAGS_ENUM.NumberOfWaveformChannels, 0);
            group.Samples = (int)Number(item, (int)DICOM_TAGS_ENUM.NumberOfWaveformSamples, 0);
            group.SamplingFrequency = Number(item, (int)DICOM_TAGS_ENUM.SamplingFrequency, 0);
            int bits = (int)Number(item, (int)DICOM_TAGS_ENUM.WaveformBitsAllocated, 16);
            string interpretation = Text(item, (int)DICOM_TAGS_ENUM.WaveformSampleInterpretation);
            DCXELM data = item.GetElement((int)DICOM_TAGS_ENUM.WaveformData);
            // A group that lacks channels, samples, a positive frequency or data is skipped by
            // returning null.
            if (channels <= 0 || group.Samples <= 0 || group.SamplingFrequency <= 0 || data == null)
            {
                return null;
            }

            int size;
            long ptr;
            // The raw bytes are copied out of the element's buffer before decoding.
            data.GetRawDataEx(out ptr, out size);
            byte[] raw = new byte[size];
            if (size > 0)
            {
                Marshal.Copy((IntPtr)ptr, raw, 0, size);
            }
            // Any bit count other than 8 is read as 16-bit samples.
            int bytes = bits == 8 ? 1 : 2;
            // Samples is capped to what the data holds: 96000 bytes of 12 two-byte channels allow
            // 4000 samples, even when the header says 5000.
            group.Samples = Math.Min(group.Samples, raw.Length / (bytes * channels));

            // Definitions are used in step with the channel index. Once they run out, the
            // remaining channels get their number as label, sensitivity 1 read as microvolts, and
            // baseline 0.
            DCXOBJIterator definitions = Sequence(item, (int)DICOM_TAGS_ENUM.ChannelDefinitionSequence);
            for (int c = 0; c < channels; c++)
            {
                DCXOBJ def = definitions != null && !definitions.AtEnd() ? definitions.Get() : null;
                string label = Text(def, (int)DICOM_TAGS_ENUM.ChannelLabel);
                if (label == "")
                {
                    label = Text(FirstItem(def, (int)DICOM_TAGS_ENUM.ChannelSourceSequence), (int)DICOM_TAGS_ENUM.CodeMeaning);
                }
                group.Labels.Add(ShortLabel(label == "" ? (c + 1).ToString() : label));

                double sensitivity = def == null ? 1 : Number(def, (int)DICOM_TAGS_ENUM.ChannelSensitivity, 1);
                string units = Text(FirstItem(def, (int)DICOM_TAGS_ENUM.ChannelSensitivityUnitsSequence), (int)DICOM_TAGS_ENUM.CodeValue);
                // The codes uV, mV and V convert to millivolts; any other or missing code is
                // treated as microvolts.
                double toMilliVolt = units == "uV" ? 0.001 : units == "V" ? 1000 : units == "mV" ? 1 : 0.001;
                // For example, a sensitivity of 2.5 with units uV and correction 1 gives 0.0025 mV
                // per count.
                double factor = sensitivity * (def == null ? 1 : Number(def, (int)DICOM_TAGS_ENUM.ChannelSensitivityCorrectionFactor, 1)) * toMilliVolt;
                double baseline = def == null ? 0 : Number(def, (int)DICOM_TAGS_ENUM.ChannelBaseline, 0);

                double[] values = new double[group.Samples];
                for (int s = 0; s < group.Samples; s++)
                {
                    // Samples are interleaved: each sample holds all channels in turn. With 12
                    // channels of 2 bytes, sample 2 of channel 3 starts at byte (2*12+3)*2 = 54.
                    int o = (s * channels + c) * bytes;
                    // 8-bit data is unsigned unless the interpretation is SB; 16-bit data is
                    // signed unless it is US.
                    int v;
                    if (bytes == 1)
                        v = interpretation == "SB" ? (int)(sbyte)raw[o] : (int)raw[o];
                    else
                        v = interpretation == "US" ? (int)BitConverter.ToUInt16(raw, o) : BitConverter.ToInt16(raw, o);
                    // The baseline is added before scaling: raw 400, baseline 0 and factor 0.0025
                    // give 1 mV.
                    values[s] = (v + baseline) * factor;
                }
                group.Values.Add(values);
                if (definitions != null) definitions.Next();
            }
            return group;
        }

        /// <summary>
        ///     "Lead I (Einthoven)" becomes "I", "Lead aVR" becomes "aVR".</summary>
        private static string ShortLabel(string label)
        {
            // The text from " (" on is cut only when it is not at the start; a "Lead " prefix in
            // any case is then removed.
            int p = label.IndexOf(" (");
            if (p > 0) label = label.Substring(0, p);
            if (label.StartsWith("Lead ", StringComparison.OrdinalIgnoreCase)) label = label.Substring(5);
            return label.Trim();
        }

        private void ReadAnnotations(DCXOBJ obj)
        {
            List<string> data = new List<string>();
            List<string> diagnostics = new List<string>();
            // The measurement text starts with three lines about the rhythm group.
            data.Add("Leads: " + _Rhythm.Labels.Count);
            data.Add("Sampling: " + _Rhythm.SamplingFrequency.ToString("0.#") + " Hz");
            data.Add("Duration: " + _Rhythm.Duration.ToString("0.0#") + " s");

            DCXOBJIterator annotations = Sequence(obj, (int)DICOM_TAGS_ENUM.WaveformAnnotationSequence);
            while (annotations != null && !annotations.AtEnd())
            {
                DCXOBJ item = annotations.Get();
                string text = Text(item, (int)DICOM_TAGS_ENUM.UnformattedTextValue);
                // Items with text go to Diagnostics. Numeric items that name no channels become
                // "name: value units" lines, such as "QT Interval: 400 ms". Per-channel
                // measurements and all other items are skipped.
                if (text != "")
                {
                    diagnostics.Add(text);
                }
                else if (Text(item, (int)DICOM_TAGS_ENUM.NumericValue) != "" && item.GetElement((int)DICOM_TAGS_ENUM.ReferencedWaveformChannels) == null)
                {
                    string name = Text(FirstItem(item, (int)DICOM_TAGS_ENUM.ConceptNameCodeSequence), (int)DICOM_TAGS_ENUM.CodeMeaning);
                    string units = Text(FirstItem(item, (int)DICOM_TAGS_ENUM.MeasurementUnitsCodeSequence), (int)DICOM_TAGS_ENUM.CodeValue);
                    data.Add(name + ": " + Text(item, (int)DICOM_TAGS_ENUM.NumericValue) + (units == "" ? "" : " " + units));
                }
                annotations.Next();
            }
            _ECGData = string.Join(Environment.NewLine, data);
            _Diagnostics = string.Join(Environment.NewLine, diagnostics);
        }
        #endregion

        #region Drawing
        /// <summary>
        ///     Index of each standard lead (I, II, III, aVR, aVL, aVF, V1-V6) in the group, by label; the channel order
        ///     when the labels are not the standard ones; -1 where there is no channel.</summary>
        private static int[] StandardOrder(WaveformGroup group)
        {
            // A standard match needs all twelve labels, compared without case. If one is missing,
            // leads are taken by position; 8 channels give 0-7, and -1 for the last four.
            int[] order = new int[StandardLeads.Length];
            bool standard = true;
            for (int i = 0; i < StandardLeads.Length; i++)
            {
                order[i] = group.Labels.FindIndex(l => string.Equals(l, StandardLeads[i], StringComparison.OrdinalIgnoreCase));
                standard &= order[i] >= 0;
            }
            if (!standard)
            {
                for (int i = 0; i < order.Length; i++) order[i] = i < group.Labels.Count ? i : -1;
            }
            return order;
        }

        /// <summary>
        ///     The strips of the lead layout: Regular and Median one lead a row over the whole time; 3x4 (I-III, aVR-aVF,
        ///     V1-V3, V4-V6, each column a quarter of the time), plus lead II, or V1, II and V5, over the whole time;
        ///     6x2 (I-aVF, V1-V6, each column half the time).</summary>
        private List<Strip> BuildStrips(WaveformGroup group, out int rows, out int columns)
        {
            List<Strip> strips = new List<Strip>();
            double t = group.Duration;
            int[] order = StandardOrder(group);
            rows = group.Labels.Count;
            columns = 1;
            switch (_LeadType)
            {
                case ECGLeadType.ThreeXFour:
                case ECGLeadType.ThreeXFourPlusOne:
                case ECGLeadType.ThreeXFourPlusThree:
                    columns = 4;
                    // Column c holds leads c*3 to c*3+2 of the standard order over the c-th
                    // quarter of the time; with 10 s, column 1 (aVR-aVF) covers 2.5-5 s.
                    for (int c = 0; c < 4; c++)
                        for (int r = 0; r < 3; r++)
                            strips.Add(new Strip { Channel = order[c * 3 + r], Row = r, Column = c, Start = c * t / 4, End = (c + 1) * t / 4 });
                    // These rhythm rows go below the 3x4 block and span the whole width.
                    int[] rhythm = _LeadType == ECGLeadType.ThreeXFour ? new int[0] : _LeadType == ECGLeadType.ThreeXFourPlusOne ? new[] { order[1] } : new[] { order[6], order[1], order[10] };
                    for (int r = 0; r < rhythm.Length; r++)
                        strips.Add(new Strip { Channel = rhythm[r], Row = 3 + r, Column = 0, Start = 0, End = t });
                    rows = 3 + rhythm.Length;
                    break;
                case ECGLeadType.SixXTwo:
                    columns = 2;
                    rows = 6;
                    // Column 0 holds I-aVF over the first half of the time, and column 1 holds
                    // V1-V6 over the second half.
                    for (int c = 0; c < 2; c++)
                        for (int r = 0; r < 6; r++)
                            strips.Add(new Strip { Channel = order[c * 6 + r], Row = r, Column = c, Start = c * t / 2, End = (c + 1) * t / 2 });
                    break;
                // Regular, Median and any other value draw each channel in its own row, with rows
                // already set to the channel count.
                default:
                    for (int i = 0; i < group.Labels.Count; i++)
                        strips.Add(new Strip { Channel = i, Row = i, Column = 0, Start = 0, End = t });
                    break;
            }
            // Leads missing from the group are dropped, which leaves their cells empty.
            strips.RemoveAll(s => s.Channel < 0);
            return strips;
        }

        /// <summary>
        ///     Grid colour and trace colour of the colour set (white paper).</summary>
        private void GetColors(out Color grid, out Color trace)
        {
            switch (_ColorSet)
            {
                case ECGColorSet.Blue_Black:
                    grid = Color.Blue;
                    trace = Color.Black;
                    break;
                case ECGColorSet.Green_Black:
                    grid = Color.Green;
                    trace = Color.Black;
                    break;
                case ECGColorSet.Gray_Green:
                    grid = Color.Gray;
                    trace = Color.Green;
                    break;
                default:
                    grid = Color.Red;
                    trace = Color.Black;
                    break;
            }
        }

        private Bitmap Render()
        {
            // The median group is used only in the Median layout, and only when the file had one.
            WaveformGroup group = _LeadType == ECGLeadType.Median && _Median != null ? _Median : _Rhythm;
            int w = _BoxWidth, h = _BoxHeight;
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            int rows, columns;
            List<Strip> strips = BuildStrips(group, out rows, out columns);
            // Makes the whole duration fill the width: 1000 px for 10 s gives 4 px/mm, and a
            // column holding a quarter of the time then fills a quarter of the width.
            double pxPerMm = w / (PaperSpeed * group.Duration);
            // Gain is in mm per mV, and any other value draws at 10; at 4 px/mm, 1 mV is then 40
            // px.
            double gain = _Gain == ECGGainType.Gain40 ? 40 : _Gain == ECGGainType.Gain20 ? 20 : _Gain == ECGGainType.Gain5 ? 5 : 10; //mm per mV
            // Rows share the height evenly; Math.Max avoids a division by zero for a group with no
            // rows.
            float rowHeight = (float)h / Math.Max(1, rows);
            float columnWidth = (float)w / columns;
            Color gridColor, traceColor;
            GetColors(out gridColor, out traceColor);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (_GridType != ECGGridType.None)
                {
                    using (Pen minor = new Pen(Color.FromArgb(50, gridColor)))
                    using (Pen major = new Pen(Color.FromArgb(130, gridColor)))
                    {
                        // 1 mm lines are drawn only when they are at least 3 px apart; otherwise
                        // only 5 mm lines are drawn. Every fifth millimetre uses the darker pen,
                        // so with a 5 mm step every line is dark.
                        double step = _GridType == ECGGridType.OneMillimeters && pxPerMm >= 3 ? 1 : 5;
                        // Lines start at the top-left corner and continue at the same spacing
                        // until both the width and the height are covered.
                        for (int i = 0; i * step * pxPerMm < Math.Max(w, h); i++)
                        {
                            float p = (float)(i * step * pxPerMm);
                            Pen pen = (int)Math.Round(i * step) % 5 == 0 ? major : minor;
                            if (p < w) g.DrawLine(pen, p, 0, p, h);
                            if (p < h) g.DrawLine(pen, 0, p, w, p);
                        }
                    }
                }

                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(traceColor, 1))
                using (SolidBrush brush = new SolidBrush(traceColor))
                {
                    foreach (Strip strip in strips)
                    {
                        double[] values = group.Values[strip.Channel];
                        // The sample range of the strip's time span: at 500 Hz, 2.5-5 s gives
                        // samples 1250-2499, and last is capped at the array length.
                        int first = (int)(strip.Start * group.SamplingFrequency);
                        int last = Math.Min(values.Length, (int)(strip.End * group.SamplingFrequency));
                        float left = strip.Column * columnWidth;
                        float baseline = strip.Row * rowHeight + rowHeight / 2;
                        // DrawLines needs at least two points, so a shorter range draws only the
                        // label.
                        if (last - first > 1)
                        {
                            PointF[] points = new PointF[last - first];
                            for (int s = first; s < last; s++)
                            {
                                // x advances 25 mm per second of samples from the cell's left
                                // edge, and positive millivolts go up from the row's middle line.
                                points[s - first] = new PointF(left + (float)((s - first) / group.SamplingFrequency * PaperSpeed * pxPerMm),
                                                               baseline - (float)(values[s] * gain * pxPerMm));
                            }
                            g.DrawLines(pen, points);
                        }
                        // The label is drawn at the top-left of the cell even when no trace was
                        // drawn.
                        g.DrawString(group.Labels[strip.Channel], _font, brush, left + 2, strip.Row * rowHeight + 2);
                    }
                }
            }
            return bmp;
        }
        #endregion
    }
}
