// Stand-in for the OBRELIX toolkit class DCXKINClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXKINClass : IDCXKIN, DCXKIN
    {
        public virtual void AddFromObject(DCXOBJ obj) { throw new NotSupportedException(); }
        public virtual void AddFromFile(string filename) { throw new NotSupportedException(); }
        public virtual DCXOBJ Object { get { throw new NotSupportedException(); } }
    }
}
