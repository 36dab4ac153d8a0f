// Stand-in for the OBRELIX toolkit class DCXPrintSessionClass (see README.md); the program does not use it, so its members throw NotSupportedException.
namespace minoVel
{
    using System;

    public class DCXPrintSessionClass : IDCXPrintSession, DCXPrintSession
    {
        public virtual void CreatePage(DCXPrintPage page) { throw new NotSupportedException(); }
        public virtual void CreatePageEx(DCXPrintPage page, DCXOBJ page_attributes) { throw new NotSupportedException(); }
        public virtual void DeletePage(DCXPrintPage page) { throw new NotSupportedException(); }
        public virtual DCXOBJ GetPrinterInfo() { throw new NotSupportedException(); }
        public virtual DCXOBJ WaitForPrinterInfo(int secondsToWait) { throw new NotSupportedException(); }
    }
}
