// Stand-in for the OBRELIX toolkit class DCXREQClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXREQClass : IDCXREQ, DCXREQ, IDCXREQEvents_Event
    {
        public virtual DCXSEC SecurityContext { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual void Echo(string calling_ae_title, string called_ae_title, string host, ushort port) { throw new NotSupportedException(); }
        public virtual string MPPS_Create(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ obj) { throw new NotSupportedException(); }
        public virtual void MPPS_Set(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ obj, string instance_uid) { throw new NotSupportedException(); }
        public virtual string CommitFilesAndWaitForResult(string calling_ae_title, string called_ae_title, string host, ushort port, string filenames, int timeout, out bool status, out bool success, out string succeeded_instances, out string failed_instances) { throw new NotSupportedException(); }
        public virtual void Query(string calling_ae_title, string called_ae_title, string host, ushort port, string sop_class_uid, DCXOBJ query) { throw new NotSupportedException(); }
        public virtual void MoveAndStore(string calling_ae_title, string called_ae_title, string host, ushort port, string destination_ae_title, DCXOBJ query, ushort store_port) { throw new NotSupportedException(); }
        public virtual void Get(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ query) { throw new NotSupportedException(); }
        public virtual void Send(string calling_ae_title, string called_ae_title, string host, ushort port, string filenames) { throw new NotSupportedException(); }
        public virtual event IDCXREQEvents_OnFileSentEventHandler OnFileSent;
        public virtual event IDCXREQEvents_OnQueryResponseRecievedEventHandler OnQueryResponseRecieved;
        public virtual event IDCXREQEvents_OnMoveResponseRecievedEventHandler OnMoveResponseRecieved;
        public virtual event IDCXREQEvents_OnMoveResponseRecievedExEventHandler OnMoveResponseRecievedEx;
        public virtual event IDCXREQEvents_OnGetResponseRecievedEventHandler OnGetResponseRecieved;
        public virtual event IDCXREQEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual event IDCXREQEvents_OnStoreDoneEventHandler OnStoreDone;
    }
}
