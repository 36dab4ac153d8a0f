/*
 * Builds and draws the corner texts of a view. LoadAnnotations reads patient and study attributes
 * through the toolkit object into per-corner line lists. UpdateManipulatorValues formats the
 * window and zoom, CalculateRectangles adds the lower-left corner and measures a rectangle for
 * each corner, and DrawAnnotations paints what was last measured. Place and DrawText are shared
 * with the per-part annotations, so both lay out and shadow text the same way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using DICOMCommon;
using DICOMViewerDAL;
using minoVel;

namespace DICOMViewLibrary
{
    /// <summary>
    ///     Texts in the corners of the whole view: patient (left up), study and series (right up), window and zoom
    ///     (left down). The texts of each part of the grid are in DICOMOnePartAnnotations.</summary>
    public class DICOMAnnotations
    {
        private ImageManipulator _ImageManipulator;

        /// <summary>
        /// Lines per corner; the lower-left entry is rebuilt on every CalculateRectangles.
        /// </summary>
        private Dictionary<AnnotationPosition, List<string>> _Texts = new Dictionary<AnnotationPosition, List<string>>();

        private Dictionary<AnnotationPosition, RectangleF> _Rectangles = new Dictionary<AnnotationPosition, RectangleF>();

        private string _WindowText = "";

        private string _ZoomText = "";

        private bool _BlackWhite = true;

        private Font _font = new Font("Verdana", 9);

        private SolidBrush _TextBrush = new SolidBrush(Color.White);

        private SolidBrush _ShadowBrush = new SolidBrush(Color.Black);

        private const int Margin = 5;

        public DICOMAnnotations(ImageManipulator imgMan)
        {
            _ImageManipulator = imgMan;
        }

        /// <summary>
        ///     Reads patient, study and series attributes from the file of the image.</summary>
        public void LoadAnnotations(ImageFile imgInfo)
        {
            // Cleared first, so an empty path leaves no texts of the previous image behind.
            _Texts.Clear();
            if (imgInfo == null || imgInfo.FilePath == "")
            {
                return;
            }

            DCXOBJ obj = new DCXOBJ();
            try
            {
                obj.openFile(imgInfo.FilePath);
            }
            catch (COMException)
            {
                //what has been read is used
            }
            try
            {
                // ISO_IR 192 is the DICOM name of UTF-8; the flag tells the following reads how to
                // decode text.
                bool unicode = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SpecificCharacterSet, false).Contains("ISO_IR 192");

                // Name components are separated by '^', so A^B shows as "A B". NotEmpty drops
                // missing values, and the Trim removes the space left when birth date or sex is
                // missing.
                _Texts[AnnotationPosition.LeftUp] = NotEmpty(
                    DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientName, unicode).Replace('^', ' ').Trim(),
                    DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientID, unicode),
                    (FormatDate(DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientBirthDate, unicode)) + " " + DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.PatientSex, unicode)).Trim());

                // The "Se:" prefix appears only when the series has a number.
                string seriesNumber = DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SeriesNumber, unicode);
                _Texts[AnnotationPosition.RightUp] = NotEmpty(
                    DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.InstitutionName, unicode),
                    DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyDescription, unicode),
                    (FormatDate(DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyDate, unicode)) + " " + FormatTime(DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.StudyTime, unicode))).Trim(),
                    ((seriesNumber == "" ? "" : "Se: " + seriesNumber + " ") + DCXFunctions.GetElementValueAsString(obj, (int)DICOM_TAGS_ENUM.SeriesDescription, unicode)).Trim());
            }
            finally
            {
                // Released in finally, so the toolkit object is freed even when a read throws.
                if (Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
            }
        }

        /// <summary>
        ///     Takes the window and the zoom from the manipulator.</summary>
        public void UpdateManipulatorValues()
        {
            DisplayParameters dp = _ImageManipulator.CurrentDisplayParameters;
            // Invariant culture keeps the numbers free of culture-specific formatting; Math.Round
            // rounds halves to even, so 40.6 shows as 41 and 40.5 as 40.
            _WindowText = "WL: " + Math.Round(dp.WindowCenter).ToString(CultureInfo.InvariantCulture) + " WW: " + Math.Round(dp.WindowWidth).ToString(CultureInfo.InvariantCulture);
            // The cast truncates: a relation of 0.5 and a zoom of 1.25 give 62.5, shown as 62%.
            _ZoomText = "Zoom: " + (int)(_ImageManipulator.CurrentRelation * dp.Zoom * 100) + "%";
        }

        /// <summary>
        ///     Places the texts in the corners of a view of the given size. The window is shown for grey images only.</summary>
        public void CalculateRectangles(bool BlackWhite, Graphics g, int Width, int Height)
        {
            _BlackWhite = BlackWhite;
            // For colour images the window line is left out and only the zoom remains.
            _Texts[AnnotationPosition.LeftDown] = NotEmpty(_BlackWhite ? _WindowText : "", _ZoomText);
            _Rectangles.Clear();
            foreach (KeyValuePair<AnnotationPosition, List<string>> item in _Texts)
            {
                // Each corner's lines are joined with newlines and measured as one block, so a
                // corner takes one rectangle however many lines it has.
                _Rectangles[item.Key] = Place(g, _font, item.Key, string.Join("\n", item.Value), new Rectangle(0, 0, Width, Height));
            }
        }

        /// <summary>
        /// Draws only the corners placed by the last CalculateRectangles, which must follow
        /// LoadAnnotations and UpdateManipulatorValues for the texts to be current.
        /// </summary>
        public void DrawAnnotations(Graphics g)
        {
            foreach (KeyValuePair<AnnotationPosition, RectangleF> item in _Rectangles)
            {
                DrawText(g, _font, _TextBrush, _ShadowBrush, string.Join("\n", _Texts[item.Key]), item.Value, item.Key);
            }
        }

        internal static List<string> NotEmpty(params string[] lines)
        {
            List<string> res = new List<string>();
            foreach (string line in lines)
            {
                // Null and empty values are dropped; the order of the rest is kept.
                if (!string.IsNullOrEmpty(line)) res.Add(line);
            }
            return res;
        }

        private static string FormatDate(string da)
        {
            DateTime d;
            // A value in yyyyMMdd form is shown as the current culture's short date; anything else
            // is returned as it was.
            if (DateTime.TryParseExact(da.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return d.ToShortDateString();
            }
            return da;
        }

        private static string FormatTime(string tm)
        {
            tm = tm.Trim();
            // Times with a colon or under 4 characters stay as they are; otherwise 0930 becomes
            // 09:30 and 093015.5 becomes 09:30:15, with the fraction dropped.
            if (tm.Length >= 4 && tm.IndexOf(':') < 0)
            {
                return tm.Substring(0, 2) + ":" + tm.Substring(2, 2) + (tm.Length >= 6 ? ":" + tm.Substring(4, 2) : "");
            }
            return tm;
        }

        /// <summary>
        ///     Rectangle of the text at the position inside the area.</summary>
        internal static RectangleF Place(Graphics g, Font font, AnnotationPosition pos, string text, Rectangle area)
        {
            // Empty text measures as zero, giving a 1 by 1 rectangle at the corner.
            SizeF size = text == "" ? SizeF.Empty : g.MeasureString(text, font);
            float x, y;
            switch (pos)
            {
                case AnnotationPosition.LeftUp:
                case AnnotationPosition.LeftCenter:
                case AnnotationPosition.LeftDown:
                    x = area.Left + Margin;
                    break;
                case AnnotationPosition.RightUp:
                case AnnotationPosition.RightCenter:
                case AnnotationPosition.RightDown:
                    // Right-edge aligned: in an area 500 wide starting at 0, a text 100 wide
                    // starts at x = 500 - 5 - 100 = 395.
                    x = area.Right - Margin - size.Width;
                    break;
                default:
                    x = area.Left + (area.Width - size.Width) / 2;
                    break;
            }
            switch (pos)
            {
                case AnnotationPosition.LeftUp:
                case AnnotationPosition.CenterUp:
                case AnnotationPosition.RightUp:
                    y = area.Top + Margin;
                    break;
                case AnnotationPosition.LeftDown:
                case AnnotationPosition.CenterDown:
                case AnnotationPosition.RightDown:
                    y = area.Bottom - Margin - size.Height;
                    break;
                default:
                    y = area.Top + (area.Height - size.Height) / 2;
                    break;
            }
            // One extra pixel each way covers the shadow, which is drawn one pixel down and to the
            // right.
            return new RectangleF(x, y, size.Width + 1, size.Height + 1);
        }

        /// <summary>
        ///     Text with a dark shadow, aligned to the side of its position.</summary>
        internal static void DrawText(Graphics g, Font font, Brush brush, Brush shadow, string text, RectangleF rect, AnnotationPosition pos)
        {
            if (text == "")
            {
                return;
            }
            using (StringFormat format = new StringFormat())
            {
                // Lines align to the side the text was placed on, so a multi-line block keeps its
                // edge at the margin.
                format.Alignment = pos == AnnotationPosition.RightUp || pos == AnnotationPosition.RightCenter || pos == AnnotationPosition.RightDown ? StringAlignment.Far
                    : pos == AnnotationPosition.CenterUp || pos == AnnotationPosition.CenterCenter || pos == AnnotationPosition.CenterDown ? StringAlignment.Center : StringAlignment.Near;
                RectangleF shadowRect = rect;
                shadowRect.Offset(1, 1);
                // The shadow goes first so the white text is painted over it.
                g.DrawString(text, font, shadow, shadowRect, format);
                g.DrawString(text, font, brush, rect, format);
            }
        }
    }
}
