/*
 * Wraps a list of worklist entries created empty at construction; the property exposes that same
 * list for callers to fill and read.
 */
using System.Collections.Generic;
using minoVel;

namespace DICOMCommon
{
    public class MWQueryResultsList
    {
        private List<MWQueryEntry> _QueryEntries;
        public List<MWQueryEntry> QueryEntries
        {
            get { return _QueryEntries; }
        }

        public MWQueryResultsList()
        {
            _QueryEntries = new List<MWQueryEntry>();
        }

    }
}
