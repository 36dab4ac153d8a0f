// Stand-in for the OBRELIX toolkit class DCXSRClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXSRClass : IDCXSR, DCXSR
    {
        public virtual void OpenDictionary(string filename) { throw new NotSupportedException(); }
        public virtual void CreateNewReport(string sop_class_uid, string title_code) { throw new NotSupportedException(); }
        public virtual void AddDictContainer(string code, SR_CONTINUITY continuity) { throw new NotSupportedException(); }
        public virtual void AddDictTextValue(string code, string text) { throw new NotSupportedException(); }
        public virtual void UpOneLevel() { throw new NotSupportedException(); }
        public virtual DCXOBJ Object { get { throw new NotSupportedException(); } }
    }
}
