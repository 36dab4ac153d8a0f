/*
 * Splits one line into tag, VR and name; a blank line, a line starting with '#' or one with fewer
 * than three fields keeps Name "NotEntry" and leaves Tag and VR null.
 */
using System;

namespace DICOMCommon
{
    public class DicEntry
    {
        public DicEntry(string FromLine)
        {
            Name = "NotEntry";
            if (String.IsNullOrEmpty(FromLine) || FromLine.Trim().Length == 0 || FromLine.Trim()[0] == '#')
                return;
            string[] fields = FromLine.Split(new string[] {"\t"}, StringSplitOptions.RemoveEmptyEntries);
            // Spaces are tried only when no tab split the line, so "00100010 PN Patient Name"
            // gives Name "Patient" alone; two tab fields still end at the return below.
            if (fields.Length == 1)
            {
                fields = FromLine.Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries);
            }
            if (fields.Length < 3)
            {
                return;
            }
            Tag = fields[0].Trim();
            VR = fields[1].Trim();
            Name = fields[2].Trim();
        }
        public string Tag; // 00080000
        public string VR; // 2 char code
        public string Name;
    }
}
