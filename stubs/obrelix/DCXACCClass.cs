// Stand-in for the OBRELIX toolkit class DCXACCClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXACCClass : IDCXACC, DCXACC, IDCXACCEvents_Event
    {
        public virtual event IDCXACCEvents_OnCommitResultEventHandler OnCommitResult;
        public virtual event IDCXACCEvents_OnConnectionEventHandler OnConnection;
        public virtual event IDCXACCEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual event IDCXACCEvents_OnStoreDoneEventHandler OnStoreDone;
        public virtual event IDCXACCEvents_OnTimeoutEventHandler OnTimeout;
        public virtual event IDCXACCEvents_OnStorageCommitRequestEventHandler OnStorageCommitRequest;
        public virtual event IDCXACCEvents_OnAssocEndEventHandler OnAssocEnd;
        public virtual event IDCXACCEvents_OnEchoEventHandler OnEcho;
        public virtual event IDCXACCEvents_OnFindEventHandler OnFind;
        public virtual bool WaitForConnection(string ae_title, ushort port, int timeout) { throw new NotSupportedException(); }
        public virtual bool WaitForCommand(int timeout) { throw new NotSupportedException(); }
        public virtual DCXOBJ TakeStoredObject() { throw new NotSupportedException(); }
        public virtual DCXSEC SecurityContext { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }
}
