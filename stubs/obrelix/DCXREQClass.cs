// Stand-in for the OBRELIX toolkit class DCXREQClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// DICOM SCU: each call opens one association to called_ae_title at host:port (TLS when SecurityContext is set),
    /// does its work and releases it. Waits are bounded by DCXAPP ConnectionTimeout (seconds). Failures throw
    /// COMException with a readable message. Events are raised on the calling thread; an exception thrown by a handler
    /// aborts the association (after a C-CANCEL for find, move and get) and propagates to the caller.
    /// </summary>
    public class DCXREQClass : IDCXREQ, DCXREQ, IDCXREQEvents_Event
    {
        public virtual DCXSEC SecurityContext { get; set; }

        public virtual event IDCXREQEvents_OnFileSentEventHandler OnFileSent;
        public virtual event IDCXREQEvents_OnQueryResponseRecievedEventHandler OnQueryResponseRecieved;
        public virtual event IDCXREQEvents_OnMoveResponseRecievedEventHandler OnMoveResponseRecieved;
        public virtual event IDCXREQEvents_OnMoveResponseRecievedExEventHandler OnMoveResponseRecievedEx;
        public virtual event IDCXREQEvents_OnGetResponseRecievedEventHandler OnGetResponseRecieved;
        public virtual event IDCXREQEvents_OnStoreSetupEventHandler OnStoreSetup;
        public virtual event IDCXREQEvents_OnStoreDoneEventHandler OnStoreDone;

        static int Timeout { get { return DCXAPPClass.Timeout; } }

        /// <summary>Opens the association, runs work, then releases it; aborts it when work throws (other than for a
        /// failure status) and rethrows.</summary>
        void Run(string what, string calling, string called, string host, ushort port, IEnumerable<PresentationContext> proposed, Action<DicomAssociation> work)
        {
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, what + ": " + calling + " -> " + called + " at " + host + ":" + port);
            DicomAssociation a = DicomAssociation.Connect(host, port, calling, called, proposed, SecurityContext as DCXSECClass, Timeout);
            bool release = false;
            try
            {
                work(a);
                release = true;
            }
            catch (DimseStatusException)
            {
                release = true;
                throw;
            }
            finally
            {
                if (release) a.Release(Timeout); else a.Abort();
            }
        }

        /// <summary>C-ECHO (Verification).</summary>
        public virtual void Echo(string calling_ae_title, string called_ae_title, string host, ushort port)
        {
            Run("C-ECHO", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.Verification) }, a =>
            {
                PresentationContext pc = a.Require(Dimse.Verification);
                a.Send(pc.Id, Dimse.Request(0x0030, DimseCommand.AffectedSOPClassUID, Dimse.Verification, a.NextMessageId(), false), null);
                Dimse.Check(a.Expect(Timeout, "C-ECHO"), 0x8030, "C-ECHO");
            });
        }

        /// <summary>N-CREATE of a Modality Performed Procedure Step with obj as attributes. The request carries a new SOP
        /// instance UID; returns the one of the response, or that one when the response has none.</summary>
        public virtual string MPPS_Create(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ obj)
        {
            string uid = DCXUIDClass.NewUID();
            Run("N-CREATE", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.Mpps) }, a =>
            {
                PresentationContext pc = a.Require(Dimse.Mpps);
                a.Send(pc.Id, Dimse.Request(0x0140, DimseCommand.AffectedSOPClassUID, Dimse.Mpps, a.NextMessageId(), true)
                    .Set(DimseCommand.AffectedSOPInstanceUID, uid), Dimse.Encode(obj, pc.TransferSyntax));
                NetMessage m = a.Expect(Timeout, "N-CREATE");
                Dimse.Check(m, 0x8140, "N-CREATE");
                uid = m.Command.Str(DimseCommand.AffectedSOPInstanceUID) ?? uid;
            });
            return uid;
        }

        /// <summary>N-SET of the Modality Performed Procedure Step instance_uid with the attributes of obj.</summary>
        public virtual void MPPS_Set(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ obj, string instance_uid)
        {
            Run("N-SET", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.Mpps) }, a =>
            {
                PresentationContext pc = a.Require(Dimse.Mpps);
                a.Send(pc.Id, Dimse.Request(0x0120, DimseCommand.RequestedSOPClassUID, Dimse.Mpps, a.NextMessageId(), true)
                    .Set(DimseCommand.RequestedSOPInstanceUID, instance_uid ?? ""), Dimse.Encode(obj, pc.TransferSyntax));
                Dimse.Check(a.Expect(Timeout, "N-SET"), 0x8120, "N-SET");
            });
        }

        /// <summary>
        /// Storage Commitment Push: reads SOP class and instance UID of each file of "f1;f2;", sends an N-ACTION with a new
        /// transaction UID and waits on the same association, up to timeout seconds (ConnectionTimeout when 0 or less),
        /// for the N-EVENT-REPORT. status = the N-ACTION was accepted; success = a report came for this transaction with
        /// every instance committed; succeeded/failed_instances = "uid;" per instance of the report (empty without one).
        /// Returns the transaction UID. A file that cannot be read, or a failed association, throws.
        /// </summary>
        public virtual string CommitFilesAndWaitForResult(string calling_ae_title, string called_ae_title, string host, ushort port, string filenames, int timeout, out bool status, out bool success, out string succeeded_instances, out string failed_instances)
        {
            var refs = new List<DCXOBJClass>();
            foreach (string file in Split(filenames))
            {
                DCXOBJClass f = ReadFile(file);
                string cls = f.GetString(0x00080016) ?? f.Meta.GetString(0x00020002), inst = f.GetString(0x00080018) ?? f.Meta.GetString(0x00020003);
                if (cls == null || inst == null) throw Dimse.Fail("No SOP class or instance UID in " + file);
                refs.Add(Item(cls, inst));
            }
            if (refs.Count == 0) throw Dimse.Fail("No file to commit");
            string transaction = DCXUIDClass.NewUID(), ok = "", bad = "";
            bool accepted = false, committed = false;
            var request = new DCXOBJClass();
            request.Put(DCXELMClass.Text(0x00081195, "UI", transaction));
            request.Put(new DCXELMClass(0x00081199, "SQ") { Items = refs });
            Run("Storage commitment", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.StorageCommitment) }, a =>
            {
                PresentationContext pc = a.Require(Dimse.StorageCommitment);
                a.Send(pc.Id, Dimse.Request(0x0130, DimseCommand.RequestedSOPClassUID, Dimse.StorageCommitment, a.NextMessageId(), true)
                    .Set(DimseCommand.RequestedSOPInstanceUID, Dimse.StorageCommitmentInstance).Set(DimseCommand.ActionTypeID, 1), Dimse.Encode(request, pc.TransferSyntax));
                NetMessage m = a.Expect(Timeout, "N-ACTION");
                if (m.Command.Field != 0x8130) throw Dimse.Fail("N-ACTION: unexpected " + m.Command + " from " + a.Peer);
                accepted = Dimse.IsSuccess(m.Command.StatusCode);
                Dimse.Log(accepted ? LOG_LEVEL.LOG_LEVEL_INFO : LOG_LEVEL.LOG_LEVEL_ERROR, "Storage commitment " + transaction + " of " + refs.Count + " instances: N-ACTION status " + Dimse.StatusText(m.Command.StatusCode));
                if (!accepted) return;
                DateTime end = DateTime.UtcNow.AddSeconds(timeout > 0 ? timeout : Timeout);
                while (true)
                {
                    int left = (int)Math.Ceiling((end - DateTime.UtcNow).TotalSeconds);
                    m = left > 0 ? a.Receive(left) : null;
                    if (m == null) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "No storage commitment report within " + (timeout > 0 ? timeout : Timeout) + " s"); return; }
                    if (m.Kind != NetEventKind.Message)
                    {
                        if (m.Kind == NetEventKind.ReleaseRequest) a.ReplyRelease();
                        Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "No storage commitment report: " + a.Ended(m));
                        return;
                    }
                    if (m.Command.Field != 0x0100) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "Ignored " + m.Command + " from " + a.Peer); continue; }
                    DCXOBJClass report = Dimse.Decode(m);
                    a.Send(m.ContextId, Dimse.Response(m.Command, 0), null);
                    if (report.GetString(0x00081195) != transaction) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "Report for another transaction " + report.GetString(0x00081195)); continue; }
                    ok = Dimse.Instances(report, 0x00081199);
                    bad = Dimse.Instances(report, 0x00081198);
                    committed = m.Command.U16(DimseCommand.EventTypeID) == 1 && bad.Length == 0 && refs.All(r => ok.Contains(r.GetString(0x00081155) + ";"));
                    Dimse.Log(committed ? LOG_LEVEL.LOG_LEVEL_INFO : LOG_LEVEL.LOG_LEVEL_ERROR, "Storage commitment report, event type " + m.Command.U16(DimseCommand.EventTypeID) + ": committed " + ok + " failed " + bad);
                    return;
                }
            });
            status = accepted;
            success = committed;
            succeeded_instances = ok;
            failed_instances = bad;
            return transaction;
        }

        /// <summary>C-FIND in sop_class_uid (e.g. Study Root or Modality Worklist FIND) with query as identifier: raises
        /// OnQueryResponseRecieved with each pending response's identifier (0xFF00 and 0xFF01). A failure status throws.</summary>
        public virtual void Query(string calling_ae_title, string called_ae_title, string host, ushort port, string sop_class_uid, DCXOBJ query)
        {
            Run("C-FIND", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(sop_class_uid) }, a =>
            {
                PresentationContext pc = a.Require(sop_class_uid);
                ushort id = a.NextMessageId();
                a.Send(pc.Id, Dimse.Request(0x0020, DimseCommand.AffectedSOPClassUID, sop_class_uid, id, true).Set(DimseCommand.Priority, 0), Dimse.Encode(query, pc.TransferSyntax));
                int count = 0;
                while (true)
                {
                    NetMessage m = a.Expect(Timeout, "C-FIND");
                    if (m.Command.Field != 0x8020 || !Dimse.IsPending(m.Command.StatusCode))
                    {
                        Dimse.Check(m, 0x8020, "C-FIND");
                        Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "C-FIND: " + count + " matches");
                        return;
                    }
                    count++;
                    DCXOBJClass identifier = Dimse.Decode(m);
                    try { OnQueryResponseRecieved?.Invoke(identifier); }
                    catch { Dimse.Cancel(a, pc.Id, id); throw; }
                }
            });
        }

        /// <summary>
        /// C-MOVE (Study Root) of query to destination_ae_title while listening on store_port (all interfaces) for the
        /// associations carrying the C-STORE sub-operations (any storage SOP class, TLS when SecurityContext is set). Each
        /// received instance: OnStoreSetup(ref name) gets a temporary file name to keep or change, the data set is written
        /// there as a Part 10 file, OnStoreDone(name, written, ref accept) (accept false answers a failure). Each C-MOVE-RSP
        /// raises OnMoveResponseRecievedEx(status, remaining, completed, failed, warning); at the end
        /// OnMoveResponseRecieved(final status is success). A final failure status (other than a warning) then throws.
        /// </summary>
        public virtual void MoveAndStore(string calling_ae_title, string called_ae_title, string host, ushort port, string destination_ae_title, DCXOBJ query, ushort store_port)
        {
            var inbox = new BlockingCollection<NetMessage>();
            var stores = new List<DicomAssociation>();
            bool finished = false;
            TcpListener listener = Dimse.Listen(store_port);
            var sec = SecurityContext as DCXSECClass;
            int timeout = Timeout;
            var acceptor = new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    try
                    {
                        DicomAssociation s = DicomAssociation.Receive(c, sec, timeout, inbox);
                        s.AcceptContexts(Dimse.IsStorage, Dimse.IsStorage);
                        lock (stores)
                        {
                            if (finished) { s.Answer(1); continue; }
                            s.Answer(0);
                            stores.Add(s);
                        }
                    }
                    catch (Exception ex) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_ERROR, "Store association: " + Dimse.Message(ex)); }
                }
            }) { IsBackground = true, Name = "C-MOVE store listener" };
            acceptor.Start();
            ushort final = 0;
            try
            {
                Run("C-MOVE", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.StudyRootMove) }, a =>
                {
                    PresentationContext pc = a.Require(Dimse.StudyRootMove);
                    ushort id = a.NextMessageId();
                    a.Send(pc.Id, Dimse.Request(0x0021, DimseCommand.AffectedSOPClassUID, Dimse.StudyRootMove, id, true).Set(DimseCommand.Priority, 0)
                        .Set(DimseCommand.MoveDestination, destination_ae_title), Dimse.Encode(query, pc.TransferSyntax));
                    bool done = false;
                    while (!done || OpenStores(stores) > 0)
                    {
                        NetMessage m = Take(inbox, a, timeout);
                        if (m == null && done) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "C-MOVE: store associations left open"); break; }
                        if (m == null) throw Dimse.Fail("C-MOVE: no answer from " + a.Peer + " within " + timeout + " s");
                        try
                        {
                            if (m.Association != a) { ServeStore(m); continue; }
                            if (m.Kind != NetEventKind.Message) { if (m.Kind == NetEventKind.ReleaseRequest) a.ReplyRelease(); throw Dimse.Fail("C-MOVE: " + a.Ended(m)); }
                            DimseCommand c = m.Command;
                            if (c.Field != 0x8021) throw Dimse.Fail("C-MOVE: unexpected " + c + " from " + a.Peer);
                            OnMoveResponseRecievedEx?.Invoke(c.StatusCode, c.U16(DimseCommand.Remaining), c.U16(DimseCommand.Completed), c.U16(DimseCommand.Failed), c.U16(DimseCommand.Warning));
                            if (Dimse.IsPending(c.StatusCode)) continue;
                            final = c.StatusCode;
                            done = true;
                            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "C-MOVE: final status " + Dimse.StatusText(final) + ", completed " + c.U16(DimseCommand.Completed) + ", failed " + c.U16(DimseCommand.Failed) + ", warning " + c.U16(DimseCommand.Warning));
                        }
                        catch { if (!done) Dimse.Cancel(a, pc.Id, id); throw; }
                    }
                });
            }
            finally
            {
                lock (stores) finished = true;
                listener.Stop();
                lock (stores) foreach (DicomAssociation s in stores) s.Abort();
            }
            OnMoveResponseRecieved?.Invoke(final == 0);
            if (!Dimse.IsSuccess(final)) throw Dimse.Fail("C-MOVE failed at " + called_ae_title + ": status " + Dimse.StatusText(final));
        }

        /// <summary>The next message: of the move association when one is waiting, else of any association in the inbox.</summary>
        static NetMessage Take(BlockingCollection<NetMessage> inbox, DicomAssociation move, int timeout)
        {
            NetMessage m;
            int a = BlockingCollection<NetMessage>.TryTakeFromAny(new[] { move.Inbox, inbox }, out m, DicomAssociation.Millis(timeout));
            return a < 0 ? null : m;
        }

        static int OpenStores(List<DicomAssociation> stores)
        {
            lock (stores) return stores.Count(s => !s.IsClosed);
        }

        void ServeStore(NetMessage m)
        {
            DicomAssociation s = m.Association;
            if (m.Kind == NetEventKind.ReleaseRequest) s.ReplyRelease();
            else if (m.Kind != NetEventKind.Message) s.Close();
            else if (m.Command.Field == 0x0001) Store(m);
            else s.Send(m.ContextId, Dimse.Response(m.Command, 0x0211), null);
        }

        void Store(NetMessage m)
        {
            Dimse.ReceiveStore(m, name => { OnStoreSetup?.Invoke(ref name); return name; }, (name, written) =>
            {
                bool accept = true;
                OnStoreDone?.Invoke(name, written, ref accept);
                return accept;
            });
        }

        /// <summary>
        /// C-GET (Study Root) of query: the C-STOREs come on the same association (common storage SOP classes proposed with
        /// the SCP role, uncompressed, JPEG and MPEG) and are stored as in MoveAndStore (OnStoreSetup, OnStoreDone). Each
        /// C-GET-RSP raises OnGetResponseRecieved(status, remaining, completed, failed, warning). A final failure status
        /// (other than a warning) throws.
        /// </summary>
        public virtual void Get(string calling_ae_title, string called_ae_title, string host, ushort port, DCXOBJ query)
        {
            Run("C-GET", calling_ae_title, called_ae_title, host, port, new[] { Dimse.Context(Dimse.StudyRootGet) }.Concat(Dimse.StorageContexts()), a =>
            {
                PresentationContext pc = a.Require(Dimse.StudyRootGet);
                ushort id = a.NextMessageId();
                a.Send(pc.Id, Dimse.Request(0x0010, DimseCommand.AffectedSOPClassUID, Dimse.StudyRootGet, id, true).Set(DimseCommand.Priority, 0), Dimse.Encode(query, pc.TransferSyntax));
                while (true)
                {
                    NetMessage m = a.Expect(Timeout, "C-GET");
                    DimseCommand c = m.Command;
                    try
                    {
                        if (c.Field == 0x0001) { Store(m); continue; }
                        if (c.Field == 0x8010) OnGetResponseRecieved?.Invoke(c.StatusCode, c.U16(DimseCommand.Remaining), c.U16(DimseCommand.Completed), c.U16(DimseCommand.Failed), c.U16(DimseCommand.Warning));
                    }
                    catch { Dimse.Cancel(a, pc.Id, id); throw; }
                    if (c.Field == 0x8010 && Dimse.IsPending(c.StatusCode)) continue;
                    Dimse.Check(m, 0x8010, "C-GET");
                    Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "C-GET: final status " + Dimse.StatusText(c.StatusCode) + ", completed " + c.U16(DimseCommand.Completed) + ", failed " + c.U16(DimseCommand.Failed) + ", warning " + c.U16(DimseCommand.Warning));
                    return;
                }
            });
        }

        /// <summary>
        /// C-STORE of each file of "f1;f2;" on one association: each file's SOP class is proposed with its own transfer
        /// syntax when encapsulated, else with explicit and implicit VR little endian. Raises OnFileSent(ok, path) per file
        /// in list order (ok = success or warning status; false for a file that cannot be read or has no accepted context).
        /// </summary>
        public virtual void Send(string calling_ae_title, string called_ae_title, string host, ushort port, string filenames)
        {
            var files = Split(filenames).Select(path =>
            {
                try { return Tuple.Create(path, ReadFile(path)); }
                catch (Exception) { return Tuple.Create(path, (DCXOBJClass)null); }
            }).ToList();
            Func<DCXOBJClass, string> sopClass = f => f.GetString(0x00080016) ?? f.Meta.GetString(0x00020002);
            Func<DCXOBJClass, string[]> syntaxes = f => DicomVR.IsNative(f.TransferSyntax) ? Dimse.Uncompressed : new[] { f.TransferSyntax };
            var proposed = files.Where(f => f.Item2 != null && sopClass(f.Item2) != null).Select(f => new { Class = sopClass(f.Item2), Ts = syntaxes(f.Item2) })
                .GroupBy(k => k.Class + "|" + k.Ts[0]).Select(g => Dimse.Context(g.First().Class, g.First().Ts)).ToList();
            if (proposed.Count == 0)
            {
                foreach (var f in files) OnFileSent?.Invoke(false, f.Item1);
                return;
            }
            Run("C-STORE", calling_ae_title, called_ae_title, host, port, proposed, a =>
            {
                foreach (var f in files)
                {
                    DCXOBJClass obj = f.Item2;
                    string cls = obj == null ? null : sopClass(obj);
                    PresentationContext pc = cls == null ? null : a.Contexts.FirstOrDefault(c => c.Accepted && c.AbstractSyntax == cls && syntaxes(obj).Contains(c.TransferSyntax));
                    bool ok = false;
                    if (pc == null) Dimse.Log(LOG_LEVEL.LOG_LEVEL_ERROR, "C-STORE: " + f.Item1 + (obj == null ? " is not readable" : cls == null ? " has no SOP class" : ": " + Dimse.Name(cls) + " not accepted by " + a.Peer));
                    else
                    {
                        obj.Elements.RemoveAll(e => (e.Tag & 0xFFFF) == 0 || (uint)e.Tag >> 16 == 2);
                        string inst = obj.GetString(0x00080018) ?? obj.Meta.GetString(0x00020003) ?? "";
                        a.Send(pc.Id, Dimse.Request(0x0001, DimseCommand.AffectedSOPClassUID, cls, a.NextMessageId(), true).Set(DimseCommand.Priority, 0)
                            .Set(DimseCommand.AffectedSOPInstanceUID, inst), Dimse.Encode(obj, pc.TransferSyntax));
                        NetMessage m = a.Expect(Timeout, "C-STORE");
                        ok = m.Command.Field == 0x8001 && Dimse.IsSuccess(m.Command.StatusCode);
                        Dimse.Log(ok ? LOG_LEVEL.LOG_LEVEL_INFO : LOG_LEVEL.LOG_LEVEL_ERROR, "C-STORE " + f.Item1 + ": " + m.Command);
                    }
                    OnFileSent?.Invoke(ok, f.Item1);
                }
            });
        }

        static IEnumerable<string> Split(string list)
        {
            return (list ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        static DCXOBJClass ReadFile(string path)
        {
            var obj = new DCXOBJClass();
            obj.openFile(path);
            return obj;
        }

        static DCXOBJClass Item(string sopClass, string sopInstance)
        {
            var item = new DCXOBJClass();
            item.Put(DCXELMClass.Text(0x00081150, "UI", sopClass));
            item.Put(DCXELMClass.Text(0x00081155, "UI", sopInstance));
            return item;
        }
    }
}
