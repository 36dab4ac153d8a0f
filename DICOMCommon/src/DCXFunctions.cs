/*
 * Helpers around the DCX DICOM library: extension tests for convertible files, reading and writing
 * element values with the chosen text encoding, building DICOM date or time range strings for
 * queries, and reading a 2D point from an element. Text value representations (SH, LO, ST, LT, UT,
 * PN) are handled as raw bytes, encoded as UTF-8 or code page 28591 depending on a flag. Other
 * representations go through the element's Value property. The writer and reader use the same
 * representation list and encodings, so a value written with one flag decodes as written only when
 * read with the same flag.
 */
using System;
using System.Text;
using minoVel; // DICOM DCX
using System.Diagnostics; // Trace and Debug
using System.Runtime.InteropServices; // alloc memory 
using System.Drawing;
using System.Drawing.Imaging;

namespace DICOMCommon
{
    public static class DCXFunctions
    {
        /// <summary>
        /// These are case-sensitive substring tests, so callers must pass an upper-case extension:
        /// ".jpg" matches nothing while ".JPG" matches.
        /// </summary>
        public static bool IsFileConvertable(String fExt)
        {
            if ( (IsFileImage(fExt)) || (IsFileVideo(fExt)) || (fExt.Contains("PDF")))
                return true;

            return false;
        }
        public static bool IsFileVideo(String fExt)
        {

            if ((fExt.Contains("MPG")) || (fExt.Contains("MPEG")) || (fExt.Contains("M2V")) ||
                (fExt.Contains("MP4")) || (fExt.Contains("M4V")))
                return true;

            return false;

        }
        public static bool IsFileImage(String fExt)
        {

            // Any string containing one of these substrings qualifies, for example ".TIF" or
            // "TIFF".
            if ((fExt.Contains("JPG")) || (fExt.Contains("JPEG")) || (fExt.Contains("BMP")) ||
                (fExt.Contains("PNG")) || (fExt.Contains("TIF")) || (fExt.Contains("TIFF")))
                return true;

            return false;

        }
        /// <summary>
        /// Needs unsafe code enabled because of the fixed pointer below.
        /// </summary>
        public static unsafe void SetElementStringValue(DCXELM el, bool UseUnicode, string Value)
        {

            // The enum name minus its prefix gives the two-letter code; for example, VR_CODE_PN
            // becomes "PN".
            String valrep = el.ValueRepresentation.ToString().Replace("VR_CODE_", "");

            if ((valrep == "SH") || (valrep == "LO") || (valrep == "ST") || (valrep == "LT") || (valrep == "UT") || (valrep == "PN"))
            {
                Byte[] data;
                if (UseUnicode)
                    data = Encoding.UTF8.GetBytes(Value);
                else
                    data = Encoding.GetEncoding(28591).GetBytes(Value);

                // The array is pinned so its address stays valid while SetRawDataEx reads it. The
                // length passed is the byte count, which for UTF-8 can exceed the character count.
                fixed (byte* pSrc = data)
                {
                    el.SetRawDataEx((long)pSrc,data.Length);
                }

            }
            else
                el.Value = Value;

        }
        /// <summary>
        /// Creates an element for the tag and inserts it. With the default empty Value, the element
        /// is inserted without a value being set.
        /// </summary>
        public static void InsertElement(DCXOBJ obj, DICOM_TAGS_ENUM tag, bool UseUnicode, string Value = "")
        {

            DCXELM el = new DCXELM();
            el.Init((int)tag);

            if (Value != "")
            {
                SetElementStringValue(el, UseUnicode, Value);
            }

            obj.insertElement(el);

        }
        /// <summary>
        /// A null Value leaves the value unset; anything else is assigned directly, with no
        /// encoding step.
        /// </summary>
        public static void InsertElement(DCXOBJ obj, DICOM_TAGS_ENUM tag, object Value)
        {

            DCXELM el = new DCXELM();
            el.Init((int)tag);

            if (Value != null)
                el.Value = Value;

            obj.insertElement(el);

        }
        /// <summary>
        /// Builds a DICOM range in the chosen format. The exact flag wins over the others; both
        /// bounds give "start-end"; only a start gives "start-"; only an end gives "-end"; no flag
        /// gives an empty string. For times from 08:30 to 17:00 the result is "083000-170000".
        /// </summary>
        public static String BuildDateTimeRange(bool checkDateExact, DateTime dateExact,
            bool checkDateFrom, DateTime dateStartDate, 
            bool checkDateTo, DateTime dateEndDate, bool IsDate)
        {
            
            string StrDcmDate = string.Empty;

            String forDate = IsDate ? "yyyyMMdd" : "HHmmss";

            if (checkDateExact)
            {
                StrDcmDate = dateExact.ToString(forDate);
            }
            else
            {
                if (checkDateTo & checkDateFrom)
                {

                    StrDcmDate = dateStartDate.ToString(forDate) + "-" + dateEndDate.ToString(forDate);

                }
                else if (checkDateFrom && !checkDateTo)
                {

                    StrDcmDate = dateStartDate.ToString(forDate) + "-";

                }
                else if (!checkDateFrom & checkDateTo)
                {

                    StrDcmDate = "-" + dateEndDate.ToString(forDate);

                }

            }

            return StrDcmDate;

        }
        public static String GetElementValueAsString(DCXOBJ obj, int ElementTag, bool UseUnicode)
        {

            // A missing element and a null value both yield an empty string rather than null.
            DCXELM el = obj.GetElement(ElementTag);
            if (el == null)
            {
                return string.Empty;
            }
            else if (el.Value != null)
            {
                return (GetValueWithEncodingIfNeed(el, UseUnicode));
            }
            else
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// Casts the unsigned tag to int and delegates to the overload above.
        /// </summary>
        public static String GetElementValueAsString(DCXOBJ obj, uint ElementTag, bool UseUnicode = false)
        {
            return GetElementValueAsString(obj, (int)ElementTag, UseUnicode);
        }
        public static unsafe string GetValueWithEncodingIfNeed(DCXELM e, bool UseUnicode)
        {

            String valrep = e.ValueRepresentation.ToString().Replace("VR_CODE_", "");

            if ((valrep == "SH") || (valrep == "LO") || (valrep == "ST") || (valrep == "LT") || (valrep == "UT") || (valrep == "PN"))
            {

                int size;
                long p;

                // Reads the raw bytes, which are then copied into a managed array before decoding.
                e.GetRawDataEx(out p, out size);

                if (size > 0)
                {

                    Byte[] src = new Byte[size];

                    Marshal.Copy((IntPtr)p, src, 0, size);

                    // NUL characters become spaces before trimming, so NUL or space padding at the
                    // ends is removed; for example, bytes "DOE^JOHN\0" give "DOE^JOHN".
                    if (UseUnicode)
                        return Encoding.UTF8.GetString(src).Replace('\0', ' ').Trim();
                    else
                        return Encoding.GetEncoding(28591).GetString(src).Replace('\0', ' ').Trim();
                }
                else
                {
                    return "";
                }

            }
            else
            {
                return e.Value.ToString();
            }

        }
        /// <summary>
        /// Float (FL) elements are read as float[], and any other representation as int[]. A single
        /// value is used for both X and Y, so [0.5] gives (0.5, 0.5).
        /// </summary>
        public static PointF GetPointFromValueArray(DCXELM el)
        {

            if (el.ValueRepresentation == VR_CODE.VR_CODE_FL)
            {
                float[] values = el.ValueArray as float[];
                if (values.Length > 1)
                    return new PointF(values[0], values[1]);
                else
                    return new PointF(values[0], values[0]);
            }
            else
            {
                int[] values = el.ValueArray as int[];
                if (values.Length > 1)
                    return new PointF(values[0], values[1]);
                else
                    return new PointF(values[0], values[0]);
            }

        }
       
    }
}
