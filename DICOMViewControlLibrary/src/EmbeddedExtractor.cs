/*
 * Static helpers that turn a DICOM object's non-image content into something viewable.
 * GetEmbeddedExtension and SaveEmbeddedFile both work on the Encapsulated Document element: the
 * first derives a file suffix from the MIME type, the second copies the element's raw bytes out of
 * native memory into a file. IsSRReport builds one HTML page, walking the Content Sequence
 * recursively through AppendContent while GetItemValue picks the shown value by Value Type. Report
 * text is read trimmed through GetString, and everything taken from the object passes Encode
 * before it enters the HTML.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using DICOMCommon;
using minoVel;

namespace DICOMViewControlLibrary
{
    /// <summary>
    /// Reads what a DICOM object carries instead of an image: an encapsulated document (PDF, CDA, STL...),
    /// which is written out to a file, or a structured report, which is rendered as HTML.
    /// </summary>
    public static class EmbeddedExtractor
    {
        private const int EncapsulatedDocumentTag = (int)DICOM_TAGS_ENUM.EncapsulatedDocument;
        private const int MIMETypeTag = (int)DICOM_TAGS_ENUM.MIMETypeOfEncapsulatedDocument;
        private const int EncapsulatedDocumentLengthTag = (int)DICOM_TAGS_ENUM.EncapsulatedDocumentLength;
        private const int ContentSequenceTag = (int)DICOM_TAGS_ENUM.ContentSequence;
        private const int ConceptNameCodeSequenceTag = (int)DICOM_TAGS_ENUM.ConceptNameCodeSequence;

        /// <summary>
        /// The file extension of the encapsulated document, taken from its MIME type (".pdf", ".xml", ".stl"...);
        /// "" when the object carries no document.
        /// </summary>
        public static string GetEmbeddedExtension(DCXOBJ obj)
        {
            // Only the presence of the document element decides; with no MIME type the string is
            // empty, IndexOf gives -1, the subtype is "" and the result is ".dat".
            if (obj.GetElement(EncapsulatedDocumentTag) == null)
                return "";
            string mime = DCXFunctions.GetElementValueAsString(obj, MIMETypeTag, false).Trim().ToLowerInvariant();
            // Any XML type, such as "text/xml" or "application/hl7-cda+xml", becomes .xml before
            // the subtype rule below.
            if (mime.EndsWith("xml"))
                return ".xml";
            if (mime == "text/plain")
                return ".txt";
            // The part after the slash becomes the suffix: "application/pdf" gives ".pdf" and
            // "model/stl" gives ".stl"; without a slash the whole string is used.
            string subtype = mime.Substring(mime.IndexOf('/') + 1);
            // An "x-" prefix is dropped, so "application/x-stl" also gives ".stl".
            if (subtype.StartsWith("x-"))
                subtype = subtype.Substring(2);
            return subtype != "" ? "." + subtype : ".dat";
        }

        /// <summary>
        /// Writes the encapsulated document to FilePath, without the padding byte when the
        /// Encapsulated Document Length gives the document an odd length.
        /// </summary>
        public static void SaveEmbeddedFile(DCXOBJ obj, string FilePath)
        {
            // The object must carry the document element, which a non-empty GetEmbeddedExtension
            // confirms; unlike there, nothing here checks for it.
            DCXELM elm = obj.getElementByTag(EncapsulatedDocumentTag);
            long address;
            int length;
            // GetRawDataEx yields the native address and byte count of the value; Marshal.Copy
            // moves them into a managed buffer, and the copy is skipped for an empty value.
            elm.GetRawDataEx(out address, out length);
            byte[] data = new byte[length];
            if (length > 0)
                Marshal.Copy(new IntPtr(address), data, 0, length);

            uint documentLength;
            // DICOM pads values to even length, so a 4101-byte document is stored as 4102 bytes
            // with Encapsulated Document Length 4101, and only 4101 are written. A missing,
            // unparsable or not-smaller length keeps the full buffer.
            if (uint.TryParse(DCXFunctions.GetElementValueAsString(obj, EncapsulatedDocumentLengthTag, false), out documentLength) && documentLength < length)
                length = (int)documentLength;

            // FileMode.Create replaces any file already at FilePath.
            using (FileStream fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, length);
            }
        }

        /// <summary>
        /// True for a structured report (SOP classes 1.2.840.10008.5.1.4.1.1.88.*); Html is then the report:
        /// its title, the patient and study, and the content tree (containers as headings, the other items as name: value).
        /// </summary>
        public static bool IsSRReport(DCXOBJ obj, out string Html)
        {
            Html = "";
            // Any other SOP class returns false with Html left empty.
            if (!GetString(obj, (int)DICOM_TAGS_ENUM.SOPClassUID).StartsWith("1.2.840.10008.5.1.4.1.1.88."))
                return false;

            // The title is the Code Meaning of the first item of the object's own Concept Name
            // Code Sequence; it fills both the title tag and the h1.
            string title = GetCodeMeaning(obj, ConceptNameCodeSequenceTag);
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><head><meta charset=\"utf-8\"><title>").Append(Encode(title)).Append("</title></head><body style=\"font-family:Verdana,sans-serif\">");
            sb.Append("<h1>").Append(Encode(title)).Append("</h1><table>");
            // Person name components are joined by ^, so "A^B" shows as "A B".
            AppendRow(sb, "Patient", GetString(obj, (int)DICOM_TAGS_ENUM.PatientName).Replace('^', ' ').Trim());
            AppendRow(sb, "Patient ID", GetString(obj, (int)DICOM_TAGS_ENUM.PatientID));
            AppendRow(sb, "Birth date", GetString(obj, (int)DICOM_TAGS_ENUM.PatientBirthDate));
            AppendRow(sb, "Sex", GetString(obj, (int)DICOM_TAGS_ENUM.PatientSex));
            AppendRow(sb, "Study date", GetString(obj, (int)DICOM_TAGS_ENUM.StudyDate));
            AppendRow(sb, "Accession number", GetString(obj, (int)DICOM_TAGS_ENUM.AccessionNumber));
            AppendRow(sb, "Completion", GetString(obj, (int)DICOM_TAGS_ENUM.CompletionFlag));
            AppendRow(sb, "Verification", GetString(obj, (int)DICOM_TAGS_ENUM.VerificationFlag));
            sb.Append("</table>");
            // Content headings start at h2 because h1 holds the title.
            AppendContent(obj, sb, 2);
            sb.Append("</body></html>");
            Html = sb.ToString();
            return true;
        }

        private static void AppendContent(DCXOBJ parent, StringBuilder sb, int level)
        {
            DCXELM seq = parent.GetElement(ContentSequenceTag);
            DCXOBJIterator it = seq != null ? seq.Value as DCXOBJIterator : null;
            if (it == null)
                return;
            for (; !it.AtEnd(); it.Next())
            {
                DCXOBJ item = it.Get();
                string name = GetCodeMeaning(item, ConceptNameCodeSequenceTag);
                string type = GetString(item, (int)DICOM_TAGS_ENUM.ValueType);
                // Each nested container goes one heading level deeper, capped at h6 because HTML
                // stops there: level 2 gives h2, its child containers h3.
                if (type == "CONTAINER")
                {
                    int h = Math.Min(level, 6);
                    sb.Append("<h").Append(h).Append(">").Append(Encode(name)).Append("</h").Append(h).Append(">");
                    AppendContent(item, sb, level + 1);
                }
                else
                {
                    sb.Append("<p>");
                    if (name != "")
                        sb.Append("<b>").Append(Encode(name)).Append(":</b> ");
                    // Encoding comes before the <br> replacement, so the inserted tags survive
                    // while text from the object stays escaped; "\r\n" is replaced first so it
                    // yields one <br>, not two.
                    sb.Append(Encode(GetItemValue(item, type)).Replace("\r\n", "<br>").Replace("\n", "<br>")).Append("</p>");
                    // Children of a non-container item are shown as an indented block that keeps
                    // the same heading level.
                    if (item.GetElement(ContentSequenceTag) != null)
                    {
                        sb.Append("<div style=\"margin-left:2em\">");
                        AppendContent(item, sb, level);
                        sb.Append("</div>");
                    }
                }
            }
        }

        private static string GetItemValue(DCXOBJ item, string type)
        {
            switch (type)
            {
                case "TEXT":
                    return GetString(item, (int)DICOM_TAGS_ENUM.TextValue);
                case "CODE":
                    return GetCodeMeaning(item, (int)DICOM_TAGS_ENUM.ConceptCodeSequence);
                case "NUM":
                    // A NUM shows its Numeric Value and the Code Value of its first units item,
                    // for example "12.5 mm"; without units Trim removes the trailing space, and
                    // without a measured-value item nothing is shown.
                    DCXOBJ measured = GetFirstItem(item, (int)DICOM_TAGS_ENUM.MeasuredValueSequence);
                    if (measured == null)
                        return "";
                    DCXOBJ units = GetFirstItem(measured, (int)DICOM_TAGS_ENUM.MeasurementUnitsCodeSequence);
                    return (GetString(measured, (int)DICOM_TAGS_ENUM.NumericValue) + " " + (units != null ? GetString(units, (int)DICOM_TAGS_ENUM.CodeValue) : "")).Trim();
                case "DATE":
                    return GetString(item, (int)DICOM_TAGS_ENUM.Date);
                case "TIME":
                    return GetString(item, (int)DICOM_TAGS_ENUM.Time);
                case "DATETIME":
                    return GetString(item, (int)DICOM_TAGS_ENUM.DateTime);
                case "PNAME":
                    return GetString(item, (int)DICOM_TAGS_ENUM.PersonName).Replace('^', ' ').Trim();
                case "UIDREF":
                    return GetString(item, (int)DICOM_TAGS_ENUM.UID);
                case "IMAGE":
                case "COMPOSITE":
                case "WAVEFORM":
                    // Reference items show only the Referenced SOP Instance UID of their first
                    // Referenced SOP Sequence item.
                    DCXOBJ reference = GetFirstItem(item, (int)DICOM_TAGS_ENUM.ReferencedSOPSequence);
                    return reference != null ? GetString(reference, (int)DICOM_TAGS_ENUM.ReferencedSOPInstanceUID) : "";
                // Any other value type gives an empty value, so only its name is shown.
                default:
                    return "";
            }
        }

        private static DCXOBJ GetFirstItem(DCXOBJ obj, int SequenceTag)
        {
            DCXELM seq = obj.GetElement(SequenceTag);
            DCXOBJIterator it = seq != null ? seq.Value as DCXOBJIterator : null;
            // Null when the element is missing, does not hold an item iterator, or holds no items.
            return (it != null && !it.AtEnd()) ? it.Get() : null;
        }

        private static string GetCodeMeaning(DCXOBJ obj, int SequenceTag)
        {
            DCXOBJ code = GetFirstItem(obj, SequenceTag);
            return code != null ? GetString(code, (int)DICOM_TAGS_ENUM.CodeMeaning) : "";
        }

        private static string GetString(DCXOBJ obj, int Tag)
        {
            return DCXFunctions.GetElementValueAsString(obj, Tag, false).Trim();
        }

        private static void AppendRow(StringBuilder sb, string Name, string Value)
        {
            // An empty value leaves its row out, so absent patient or study fields add no blank
            // rows; Name is a fixed label and is not encoded.
            if (Value != "")
                sb.Append("<tr><td><b>").Append(Name).Append("</b></td><td>").Append(Encode(Value)).Append("</td></tr>");
        }

        private static string Encode(string Text)
        {
            // HtmlEncode escapes <, >, & and quotes, so text from the object is shown literally
            // instead of being read as markup.
            return WebUtility.HtmlEncode(Text);
        }
    }
}
