// Stand-in for the OBRELIX toolkit class DCXELMIteratorClass (see README.md).
namespace minoVel
{
    using System;

    /// <summary>Walks a fixed list of elements (a snapshot taken by DCXOBJ.iterator()).</summary>
    public class DCXELMIteratorClass : IDCXELMIterator, DCXELMIterator
    {
        readonly DCXELM[] list;
        int pos;

        public DCXELMIteratorClass() : this(new DCXELM[0]) { }

        internal DCXELMIteratorClass(DCXELM[] elements) { list = elements; }

        public virtual bool AtEnd() { return pos >= list.Length; }
        public virtual DCXELM Get() { return pos < list.Length ? list[pos] : null; }
        public virtual void Next() { if (pos < list.Length) pos++; }
    }
}
