// Stand-in for the OBRELIX toolkit class DCXUIDClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>UIDs under the root 2.25 (PS3.5 B.2): "2.25." and the decimal value of a random UUID, at most 44 characters.</summary>
    public class DCXUIDClass : IDCXUID, DCXUID, _IDCXUIDEvents_Event
    {
        public virtual string CreateUID(UID_TYPE type) { return NewUID(); }

        public virtual void SetRoot(string prefix) { throw new NotSupportedException(); }

        internal static string NewUID()
        {
            string hex = Guid.NewGuid().ToString("N");
            uint[] n = Enumerable.Range(0, 4).Select(i => Convert.ToUInt32(hex.Substring(i * 8, 8), 16)).ToArray();
            var groups = new List<string>();
            while (n.Any(x => x != 0))
            {
                ulong rem = 0;
                for (int i = 0; i < 4; i++)
                {
                    ulong cur = (rem << 32) | n[i];
                    n[i] = (uint)(cur / 1000000000);
                    rem = cur % 1000000000;
                }
                groups.Insert(0, rem.ToString("D9"));
            }
            string dec = string.Concat(groups).TrimStart('0');
            return "2.25." + (dec.Length == 0 ? "0" : dec);
        }
    }
}
