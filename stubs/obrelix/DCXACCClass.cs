// Stand-in for the OBRELIX toolkit class DCXACCClass (see README.md).
namespace minoVel
{
    using System;
    using System.Net.Sockets;

    /// <summary>
    /// DICOM listener (SCP): one association at a time, served command by command on the calling thread, which also
    /// raises the events. Accepts Verification, any storage SOP class (explicit or implicit VR little endian, or the
    /// encapsulated syntax proposed alone), Storage Commitment Push and, when OnFind has a handler, Patient/Study Root and
    /// Modality Worklist FIND. TLS when SecurityContext is set. The listening socket (all interfaces) is open only while
    /// WaitForConnection waits, so a stopped listener refuses connections and frees its port.
    /// </summary>
    public class DCXACCClass : IDCXACC, DCXACC, IDCXACCEvents_Event
    {
        DicomAssociation assoc;
        DCXOBJClass stored;

        public virtual event IDCXACCEvents_OnCommitResultEventHandler OnCommitResult;
        public virtual event IDCXACCEvents_OnConnectionEventHandler OnConnection;
        public virtual event IDCXACCEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual event IDCXACCEvents_OnStoreDoneEventHandler OnStoreDone;
        public virtual event IDCXACCEvents_OnTimeoutEventHandler OnTimeout;
        public virtual event IDCXACCEvents_OnStorageCommitRequestEventHandler OnStorageCommitRequest;
        public virtual event IDCXACCEvents_OnAssocEndEventHandler OnAssocEnd;
        public virtual event IDCXACCEvents_OnEchoEventHandler OnEcho;
        public virtual event IDCXACCEvents_OnFindEventHandler OnFind;

        public virtual DCXSEC SecurityContext { get; set; }

        /// <summary>
        /// Waits up to timeout seconds for an association on port (an association still open is aborted first). Raises
        /// OnConnection(calling, called, host, ref accept) with accept = (called AE title == ae_title); rejects when it
        /// is false. True when an association was accepted; false on timeout, rejection or a failed negotiation (logged).
        /// A COMException when the port cannot be used or the TLS certificate is not found.
        /// </summary>
        public virtual bool WaitForConnection(string ae_title, ushort port, int timeout)
        {
            if (assoc != null) { assoc.Abort(); assoc = null; }
            TcpListener listener = Dimse.Listen(port);
            var sec = SecurityContext as DCXSECClass;
            TcpClient client;
            try
            {
                if (sec != null) sec.Certificate();
                client = Dimse.Accept(listener, timeout);
            }
            finally { listener.Stop(); }
            if (client == null) return false;
            DicomAssociation a;
            try { a = DicomAssociation.Receive(client, sec, DCXAPPClass.Timeout, null); }
            catch (System.Runtime.InteropServices.COMException) { return false; }
            bool accept = a.CalledAE == ae_title;
            try
            {
                OnConnection?.Invoke(a.CallingAE, a.CalledAE, a.RemoteHost, ref accept);
                Func<string, bool> find = uid => OnFind != null && (uid == Dimse.PatientRootFind || uid == Dimse.StudyRootFind || uid == Dimse.WorklistFind);
                a.AcceptContexts(uid => uid == Dimse.Verification || uid == Dimse.StorageCommitment || Dimse.IsStorage(uid) || find(uid), Dimse.IsStorage);
            }
            catch { a.Abort(); throw; }
            try { a.Answer(accept ? (byte)0 : a.CalledAE == ae_title ? (byte)1 : (byte)7); }
            catch (System.Runtime.InteropServices.COMException) { return false; }
            if (!accept) return false;
            assoc = a;
            return true;
        }

        /// <summary>
        /// Serves one command of the association within timeout seconds and returns true. False, after OnAssocEnd, when
        /// the peer releases or aborts or the connection ends (or there is no association); false after OnTimeout when
        /// nothing comes (the association stays open). An exception of an event handler aborts the association and
        /// propagates.
        /// </summary>
        public virtual bool WaitForCommand(int timeout)
        {
            if (assoc == null) return false;
            NetMessage m = assoc.Receive(timeout);
            if (m == null)
            {
                OnTimeout?.Invoke();
                return false;
            }
            if (m.Kind != NetEventKind.Message)
            {
                if (m.Kind == NetEventKind.ReleaseRequest) assoc.ReplyRelease(); else assoc.Close();
                assoc = null;
                OnAssocEnd?.Invoke();
                return false;
            }
            try { Serve(m); }
            catch
            {
                assoc.Abort();
                assoc = null;
                throw;
            }
            return true;
        }

        /// <summary>The object of the last C-STORE accepted, once (null afterwards).</summary>
        public virtual DCXOBJ TakeStoredObject()
        {
            DCXOBJClass o = stored;
            stored = null;
            return o;
        }

        void Serve(NetMessage m)
        {
            DimseCommand c = m.Command;
            switch (c.Field)
            {
                case 0x0030:
                    OnEcho?.Invoke();
                    assoc.Send(m.ContextId, Dimse.Response(c, 0), null);
                    break;
                case 0x0001:
                    DCXOBJClass obj = Dimse.ReceiveStore(m, name => { OnStoreSetup?.Invoke(ref name); return name; }, (name, written) =>
                    {
                        bool accept = true;
                        OnStoreDone?.Invoke(name, written, ref accept);
                        return accept;
                    });
                    if (obj != null) stored = obj;
                    break;
                case 0x0020:
                    Find(m);
                    break;
                case 0x0130:
                    Commit(m);
                    break;
                case 0x0100:
                    DCXOBJClass report = Dimse.Decode(m);
                    assoc.Send(m.ContextId, Dimse.Response(c, 0), null);
                    OnCommitResult?.Invoke(c.U16(DimseCommand.EventTypeID) == 1, report.GetString(0x00081195), Dimse.Instances(report, 0x00081199), Dimse.Instances(report, 0x00081198));
                    break;
                case 0x0FFF:
                    break;
                default:
                    assoc.Send(m.ContextId, Dimse.Response(c, 0x0211), null);
                    break;
            }
        }

        /// <summary>C-FIND: OnFind(identifier) gives the matches (null = none), each sent as pending, then success.</summary>
        void Find(NetMessage m)
        {
            DCXOBJIterator matches = OnFind?.Invoke(Dimse.Decode(m));
            string ts = assoc.Context(m.ContextId).TransferSyntax;
            int n = 0;
            for (; matches != null && !matches.AtEnd(); matches.Next(), n++)
                assoc.Send(m.ContextId, Dimse.Response(m.Command, 0xFF00, true), Dimse.Encode(matches.Get(), ts));
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "C-FIND from " + assoc.Peer + ": " + n + " matches");
            assoc.Send(m.ContextId, Dimse.Response(m.Command, 0), null);
        }

        /// <summary>
        /// Storage commitment request: OnStorageCommitRequest(transaction UID, "uid;" per instance, ref accept = true).
        /// Accepted: N-ACTION-RSP success, then on the same association an N-EVENT-REPORT (event type 1) listing every
        /// instance as committed, and its response is awaited. Refused: N-ACTION-RSP 0x0110.
        /// </summary>
        void Commit(NetMessage m)
        {
            DCXOBJClass rq = Dimse.Decode(m);
            string transaction = rq.GetString(0x00081195);
            DCXELMClass refs = rq.Find(0x00081199);
            bool accept = true;
            OnStorageCommitRequest?.Invoke(transaction, Dimse.Instances(rq, 0x00081199), ref accept);
            assoc.Send(m.ContextId, Dimse.Response(m.Command, accept ? (ushort)0 : (ushort)0x0110), null);
            if (!accept) return;
            var report = new DCXOBJClass();
            report.Put(DCXELMClass.Text(0x00081195, "UI", transaction ?? ""));
            if (refs != null && refs.Items != null) report.Put(refs.Clone());
            assoc.Send(m.ContextId, Dimse.Request(0x0100, DimseCommand.AffectedSOPClassUID, Dimse.StorageCommitment, assoc.NextMessageId(), true)
                .Set(DimseCommand.AffectedSOPInstanceUID, Dimse.StorageCommitmentInstance).Set(DimseCommand.EventTypeID, 1), Dimse.Encode(report, assoc.Context(m.ContextId).TransferSyntax));
            NetMessage r = assoc.Receive(DCXAPPClass.Timeout);
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Storage commitment " + transaction + " reported to " + assoc.Peer + ": " + (r == null ? "no answer" : r.Kind == NetEventKind.Message ? r.Command.ToString() : assoc.Ended(r)));
            if (r == null || r.Kind == NetEventKind.Message) return;
            if (r.Kind == NetEventKind.ReleaseRequest) assoc.ReplyRelease(); else assoc.Close();
            assoc = null;
            OnAssocEnd?.Invoke();
        }
    }
}
