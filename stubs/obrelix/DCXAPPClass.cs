// Stand-in for the OBRELIX toolkit class DCXAPPClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXAPPClass : IDCXAPP, DCXAPP, _IDCXAPPEvents_Event
    {
        public virtual LOG_LEVEL LogLevel { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual int ConnectionTimeout { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual event _IDCXAPPEvents_OnMaxLogCountEventHandler OnMaxLogCount;
        public virtual void StartLogging(string filename) { throw new NotSupportedException(); }
        public virtual void StopLogging() { throw new NotSupportedException(); }
        public virtual void WriteToLog(LOG_LEVEL LogLevel, string message) { throw new NotSupportedException(); }
        public virtual void FlushLog() { throw new NotSupportedException(); }
        public virtual DCXOBJ CreateDCXOBJ() { throw new NotSupportedException(); }
        public virtual DCXELM CreateDCXELM() { throw new NotSupportedException(); }
        public virtual DCXOBJIterator CreateDCXOBJIterator() { throw new NotSupportedException(); }
    }
}
