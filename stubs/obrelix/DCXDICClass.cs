// Stand-in for the OBRELIX toolkit class DCXDICClass (see README.md); the program does not use it, so its members throw NotSupportedException.
namespace minoVel
{
    using System;

    public class DCXDICClass : IDCXDIC, DCXDIC, _IDCXDICEvents_Event
    {
        public virtual int LookupTagByName(string tagname) { throw new NotSupportedException(); }
        public virtual void LookupTag(DICOM_TAGS_ENUM Tag) { throw new NotSupportedException(); }
    }
}
