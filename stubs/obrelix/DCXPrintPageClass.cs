// Stand-in for the OBRELIX toolkit class DCXPrintPageClass (see README.md); the program does not use it, so its members throw NotSupportedException.
namespace minoVel
{
    using System;

    public class DCXPrintPageClass : IDCXPrintPage, _IDCXPrintPageEvents_Event, DCXPrintPage
    {
        public virtual void Print() { throw new NotSupportedException(); }
        public virtual void SetImageBox(int boxId, DCXPrintImageBox box) { throw new NotSupportedException(); }
        public virtual void SetImageBoxEx(int boxId, DCXPrintImageBox box, DCXOBJ image_attributes) { throw new NotSupportedException(); }
        public virtual DCXPrintImageBox GetImageBox(int boxId) { throw new NotSupportedException(); }
    }
}
