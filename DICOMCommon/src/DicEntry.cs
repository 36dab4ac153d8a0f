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
            string[] bingo = FromLine.Split(new string[] {"\t"}, StringSplitOptions.RemoveEmptyEntries);
            if (bingo.Length == 1)
            {
                bingo = FromLine.Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries);
            }
            if (bingo.Length < 3)
            {
                return;
            }
            Tag = bingo[0].Trim();
            VR = bingo[1].Trim();
            Name = bingo[2].Trim();
        }
        public string Tag; // 00080000
        public string VR; // 2 char code
        public string Name;
    }
}
