// Stand-in for the OBRELIX toolkit class DCXELMIteratorClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXELMIteratorClass : IDCXELMIterator, DCXELMIterator
    {
        public virtual bool AtEnd() { throw new NotSupportedException(); }
        public virtual DCXELM Get() { throw new NotSupportedException(); }
        public virtual void Next() { throw new NotSupportedException(); }
    }
}
