// Stand-in for the OBRELIX toolkit class DCXUIDClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXUIDClass : IDCXUID, DCXUID, _IDCXUIDEvents_Event
    {
        public virtual void SetRoot(string prefix) { throw new NotSupportedException(); }
        public virtual string CreateUID(UID_TYPE type) { throw new NotSupportedException(); }
    }
}
