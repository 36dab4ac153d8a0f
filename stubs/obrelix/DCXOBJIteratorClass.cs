// Stand-in for the OBRELIX toolkit class DCXOBJIteratorClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXOBJIteratorClass : IDCXOBJIterator, DCXOBJIterator
    {
        public virtual bool AtEnd() { throw new NotSupportedException(); }
        public virtual DCXOBJ Get() { throw new NotSupportedException(); }
        public virtual void Next() { throw new NotSupportedException(); }
        public virtual void Insert(DCXOBJ obj) { throw new NotSupportedException(); }
    }
}
