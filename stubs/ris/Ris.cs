// Stands in for a RIS/PACS node's MPPS SCP and Storage Commitment SCP (dcmtk has neither): answers N-CREATE/N-SET, and N-ACTION with its N-EVENT-REPORT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using minoVel;

namespace Ris
{
    /// <summary>
    /// Ris AE PORT OUTDIR [UID;UID...]: serves one association at a time on PORT (Verification, MPPS, Storage Commitment
    /// Push). N-CREATE and N-SET are checked against the MPPS instances kept in memory and each received data set is
    /// written to OUTDIR as ncreate-N.dcm / nset-N.dcm; N-ACTION is written as naction-N.dcm, answered, and followed on
    /// the same association by the N-EVENT-REPORT (event type 1, or 2 with a Failed SOP Sequence for the listed UIDs).
    /// One line per received request goes to the standard output.
    /// </summary>
    static class Program
    {
        static string ae, outDir;
        static HashSet<string> failUids;
        static readonly Dictionary<string, DCXOBJClass> mpps = new Dictionary<string, DCXOBJClass>();
        static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        static int Main(string[] args)
        {
            ushort port;
            if (args.Length < 3 || !ushort.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: Ris AE_TITLE PORT OUTPUT_FOLDER [FAILED_SOP_INSTANCE_UID[;UID...] ...]");
                return 2;
            }
            ae = args[0];
            outDir = Path.GetFullPath(args[2]);
            failUids = new HashSet<string>(args.Skip(3).SelectMany(a => a.Split(';')).Where(u => u.Length > 0));
            Directory.CreateDirectory(outDir);
            TcpListener listener = Dimse.Listen(port);
            Console.WriteLine("Ris " + ae + " listening on port " + port + ", writing to " + outDir);
            while (true)
            {
                DicomAssociation a = null;
                try
                {
                    a = DicomAssociation.Receive(listener.AcceptTcpClient(), null, 30, null);
                    Serve(a);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                    if (a != null) a.Abort();
                }
            }
        }

        static void Serve(DicomAssociation a)
        {
            a.AcceptContexts(uid => uid == Dimse.Verification || uid == Dimse.Mpps || uid == Dimse.StorageCommitment, uid => false);
            a.Answer(a.CalledAE == ae ? (byte)0 : (byte)7);
            if (a.IsClosed) { Console.WriteLine("rejected association from " + a.CallingAE + " to " + a.CalledAE); return; }
            while (!a.IsClosed)
            {
                NetMessage m = a.Receive(60);
                if (m == null) { a.Abort(); return; }
                if (m.Kind == NetEventKind.ReleaseRequest) { a.ReplyRelease(); return; }
                if (m.Kind != NetEventKind.Message) { a.Close(); return; }
                DimseCommand c = m.Command;
                if (c.Field == 0x0030)
                {
                    Console.WriteLine("C-ECHO from " + a.CallingAE);
                    a.Send(m.ContextId, Dimse.Response(c, 0), null);
                }
                else if (c.Field == 0x0140 || c.Field == 0x0120) Mpps(m);
                else if (c.Field == 0x0130) Commit(m);
                else a.Send(m.ContextId, Dimse.Response(c, 0x0211), null);
            }
        }

        /// <summary>N-CREATE: a new instance (0x0111 if it exists); N-SET: updates one (0x0112 if unknown, 0x0110 once
        /// COMPLETED or DISCONTINUED).</summary>
        static void Mpps(NetMessage m)
        {
            DimseCommand c = m.Command;
            bool create = c.Field == 0x0140;
            DCXOBJClass obj = Dimse.Decode(m);
            string uid = create ? c.Str(DimseCommand.AffectedSOPInstanceUID) ?? DCXUIDClass.NewUID() : c.Str(DimseCommand.RequestedSOPInstanceUID) ?? "";
            string file = Save(create ? "ncreate" : "nset", obj);
            DCXOBJClass state;
            bool known = mpps.TryGetValue(uid, out state);
            string before = known ? state.GetString(0x00400252) : null;
            ushort status = create ? (known ? (ushort)0x0111 : (ushort)0) : !known ? (ushort)0x0112 : before == "COMPLETED" || before == "DISCONTINUED" ? (ushort)0x0110 : (ushort)0;
            if (status == 0)
            {
                if (create) mpps[uid] = state = new DCXOBJClass();
                foreach (DCXELMClass e in obj.Elements) state.Put(e.Clone());
            }
            Console.WriteLine((create ? "N-CREATE " : "N-SET ") + uid + " from " + m.Association.CallingAE + ": status " + (obj.GetString(0x00400252) ?? "-")
                + " -> " + Path.GetFileName(file) + ", answer " + Dimse.StatusText(status));
            DimseCommand rsp = Dimse.Response(c, status);
            if (create) rsp.Set(DimseCommand.AffectedSOPInstanceUID, uid);
            if (status == 0x0110) rsp.Set(DimseCommand.ErrorComment, "Performed Procedure Step may no longer be updated");
            m.Association.Send(m.ContextId, rsp, null);
        }

        /// <summary>N-ACTION-RSP, then the N-EVENT-REPORT on the same association and its response awaited.</summary>
        static void Commit(NetMessage m)
        {
            DicomAssociation a = m.Association;
            DCXOBJClass rq = Dimse.Decode(m);
            string file = Save("naction", rq);
            string transaction = rq.GetString(0x00081195) ?? "";
            DCXELMClass refs = rq.Find(0x00081199);
            List<DCXOBJClass> items = refs == null || refs.Items == null ? new List<DCXOBJClass>() : refs.Items;
            // Commitment succeeds for every referenced instance whose UID was not given on the
            // command line, and no stored instance is looked up, whereas a real Storage Commitment
            // SCP reports success only for instances it actually holds.
            var ok = items.Where(i => !failUids.Contains(i.GetString(0x00081155) ?? "")).Select(i => i.Clone()).ToList();
            var bad = items.Where(i => failUids.Contains(i.GetString(0x00081155) ?? "")).Select(i => i.Clone()).ToList();
            a.Send(m.ContextId, Dimse.Response(m.Command, 0), null);
            var report = new DCXOBJClass();
            report.Put(DCXELMClass.Text(0x00080054, "AE", ae));
            report.Put(DCXELMClass.Text(0x00081195, "UI", transaction));
            if (ok.Count > 0) report.Put(new DCXELMClass(0x00081199, "SQ") { Items = ok });
            foreach (DCXOBJClass i in bad) i.Put(new DCXELMClass(0x00081197, "US") { Data = BitConverter.GetBytes((ushort)0x0112) });
            if (bad.Count > 0) report.Put(new DCXELMClass(0x00081198, "SQ") { Items = bad });
            ushort type = bad.Count > 0 ? (ushort)2 : (ushort)1;
            // The N-EVENT-REPORT is always sent on the N-ACTION's own association, right after its
            // response, while the DICOM standard also lets an SCP send it later on a new
            // association.
            a.Send(m.ContextId, Dimse.Request(0x0100, DimseCommand.AffectedSOPClassUID, Dimse.StorageCommitment, a.NextMessageId(), true)
                .Set(DimseCommand.AffectedSOPInstanceUID, Dimse.StorageCommitmentInstance).Set(DimseCommand.EventTypeID, type), Dimse.Encode(report, a.Context(m.ContextId).TransferSyntax));
            NetMessage r = a.Receive(30);
            Console.WriteLine("N-ACTION transaction " + transaction + " from " + a.CallingAE + ": " + items.Count + " instances, " + bad.Count + " failed -> "
                + Path.GetFileName(file) + "; N-EVENT-REPORT type " + type + " answered " + (r != null && r.Kind == NetEventKind.Message ? Dimse.StatusText(r.Command.StatusCode) : "not"));
            if (r != null && r.Kind == NetEventKind.ReleaseRequest) a.ReplyRelease();
            else if (r != null && r.Kind != NetEventKind.Message) a.Close();
        }

        static string Save(string kind, DCXOBJClass obj)
        {
            int n;
            counts[kind] = n = (counts.TryGetValue(kind, out n) ? n : 0) + 1;
            string path = Path.Combine(outDir, kind + "-" + n + ".dcm");
            DicomWriter.WriteFile(path, obj, DicomVR.ExplicitLE);
            return path;
        }
    }
}
