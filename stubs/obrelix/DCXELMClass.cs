// Stand-in for the OBRELIX toolkit class DCXELMClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXELMClass : IDCXELM, DCXELM
    {
        public virtual object Value { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual int Tag { get { throw new NotSupportedException(); } }
        public virtual VR_CODE ValueRepresentation { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual uint Length { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual object ValueArray { get { throw new NotSupportedException(); } }
        public virtual void SetValueFromFile(string filename, int offset, int Length) { throw new NotSupportedException(); }
        public virtual void Init(int Tag) { throw new NotSupportedException(); }
        public virtual void SetRawData(int newVal, int newLen) { throw new NotSupportedException(); }
        public virtual void GetRawData(out int Val, out int Len) { throw new NotSupportedException(); }
        public virtual void SetValueFromFileEx(string filename, long offset, uint Length) { throw new NotSupportedException(); }
        public virtual void SetRawDataEx(long newVal, int newLen) { throw new NotSupportedException(); }
        public virtual void GetRawDataEx(out long Val, out int Len) { throw new NotSupportedException(); }
    }
}
