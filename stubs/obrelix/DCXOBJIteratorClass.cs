// Stand-in for the OBRELIX toolkit class DCXOBJIteratorClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;

    /// <summary>A list of objects (sequence items, query results) with a position; Insert appends.</summary>
    public class DCXOBJIteratorClass : IDCXOBJIterator, DCXOBJIterator
    {
        internal readonly List<DCXOBJ> All = new List<DCXOBJ>();
        int pos;

        public DCXOBJIteratorClass() { }

        internal DCXOBJIteratorClass(IEnumerable<DCXOBJ> objects) { All.AddRange(objects); }

        public virtual bool AtEnd() { return pos >= All.Count; }
        public virtual DCXOBJ Get() { return pos < All.Count ? All[pos] : null; }
        public virtual void Next() { if (pos < All.Count) pos++; }
        public virtual void Insert(DCXOBJ obj) { All.Add(obj); }
    }
}
