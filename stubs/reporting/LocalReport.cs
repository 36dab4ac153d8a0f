// Stand-in for Microsoft.Reporting.WinForms.LocalReport (ReportViewer, local processing): renders the report's parameters as plain text lines into a one-page PDF.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Reads the parameter declarations of the report definition at ReportPath and renders the
    /// values of those parameters, in declaration order, as text in Courier on one Letter page.
    /// Text that does not fit on the page is left out.
    /// </summary>
    public class LocalReport
    {
        private const int CharsPerLine = 78;   // 468 pt text width, Courier 10 pt is 6 pt per character
        private const int LinesPerPage = 55;   // from y = 720 down to y = 72, 12 pt leading

        private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

        public string ReportPath { get; set; }
        public bool EnableHyperlinks { get; set; }

        /// <summary>
        /// The parameter must be declared in the report definition.
        /// </summary>
        public void SetParameters(ReportParameter parameter)
        {
            if (!DeclaredParameters().Contains(parameter.Name))
                throw new ArgumentException("The report parameter '" + parameter.Name + "' is not defined in the report definition " + ReportPath + ".");
            _Values[parameter.Name] = parameter.Value;
        }

        /// <summary>
        /// Does nothing in this stub, where Render reads the definition again on each call;
        /// LocalReport.Refresh processes the report again.
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// The definition's layout, datasets and expressions are ignored and only the declared
        /// parameters' values are written, whereas LocalReport renders the report body.
        /// </summary>
        public byte[] Render(string format)
        {
            // Only PDF is accepted here; LocalReport also renders other formats such as Excel,
            // Word and Image.
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Rendering format '" + format + "' is not supported; only PDF is.");

            List<string> lines = new List<string>();
            foreach (string name in DeclaredParameters())
            {
                string value;
                if (!_Values.TryGetValue(name, out value))
                    throw new InvalidOperationException("The report parameter '" + name + "' has no value.");
                if (lines.Count > 0)
                    lines.Add("");
                foreach (string paragraph in (value ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
                    lines.AddRange(Wrap(paragraph.Replace('\t', ' ')));
            }
            // Lines beyond one page are dropped, whereas LocalReport paginates long output onto
            // further pages.
            if (lines.Count > LinesPerPage)
                lines.RemoveRange(LinesPerPage, lines.Count - LinesPerPage);
            return WritePdf(lines);
        }

        private List<string> DeclaredParameters()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ReportPath);
            List<string> names = new List<string>();
            foreach (XmlNode node in doc.GetElementsByTagName("ReportParameter", doc.DocumentElement.NamespaceURI))
                names.Add(((XmlElement)node).GetAttribute("Name"));
            return names;
        }

        private static List<string> Wrap(string paragraph)
        {
            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                string rest = word;
                if (line.Length > 0 && line.Length + 1 + rest.Length > CharsPerLine)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                }
                while (rest.Length > CharsPerLine)
                {
                    if (line.Length > 0)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    lines.Add(rest.Substring(0, CharsPerLine));
                    rest = rest.Substring(CharsPerLine);
                }
                if (line.Length > 0)
                    line.Append(' ');
                line.Append(rest);
            }
            lines.Add(line.ToString());
            return lines;
        }

        /// <summary>
        /// A PDF string literal: WinAnsi (Latin-1 range) bytes, with parentheses, backslashes and
        /// bytes outside printable ASCII written as escapes.
        /// </summary>
        private static string PdfString(string text)
        {
            StringBuilder sb = new StringBuilder("(");
            foreach (char c in text)
            {
                int b = c < 256 ? c : '?';
                if (b == '(' || b == ')' || b == '\\')
                    sb.Append('\\').Append((char)b);
                else if (b < 32 || b > 126)
                    sb.Append('\\').Append(Convert.ToString(b, 8).PadLeft(3, '0'));
                else
                    sb.Append((char)b);
            }
            return sb.Append(')').ToString();
        }

        private static byte[] WritePdf(List<string> lines)
        {
            StringBuilder content = new StringBuilder("BT\n/F1 10 Tf\n12 TL\n72 720 Td\n");
            foreach (string line in lines)
                content.Append(PdfString(line)).Append(" Tj\nT*\n");
            content.Append("ET");

            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
