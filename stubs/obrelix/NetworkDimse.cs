// Part of the toolkit stand-in (stubs/obrelix): DIMSE messages (PS3.7), SOP classes and the services shared by DCXREQ, DCXACC and stubs/ris.
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>A DIMSE command set (PS3.7 E.1): group 0000 elements in implicit VR little endian, the group length first.</summary>
    internal sealed class DimseCommand
    {
        public const int AffectedSOPClassUID = 0x0002, RequestedSOPClassUID = 0x0003, CommandField = 0x0100, MessageID = 0x0110,
            MessageIDBeingRespondedTo = 0x0120, MoveDestination = 0x0600, Priority = 0x0700, CommandDataSetType = 0x0800,
            Status = 0x0900, ErrorComment = 0x0902, AffectedSOPInstanceUID = 0x1000, RequestedSOPInstanceUID = 0x1001,
            EventTypeID = 0x1002, ActionTypeID = 0x1008, Remaining = 0x1020, Completed = 0x1021, Failed = 0x1022, Warning = 0x1023;

        readonly SortedDictionary<int, byte[]> elements = new SortedDictionary<int, byte[]>();

        public DimseCommand Set(int tag, ushort value) { elements[tag] = BitConverter.GetBytes(value); return this; }

        /// <summary>Text value: UIDs padded with a null byte, AE titles and comments with a space.</summary>
        public DimseCommand Set(int tag, string value)
        {
            byte[] b = Encoding.ASCII.GetBytes(value + (value.Length % 2 == 1 ? (tag == MoveDestination || tag == ErrorComment ? " " : "\0") : ""));
            elements[tag] = b;
            return this;
        }

        public bool Has(int tag) { return elements.ContainsKey(tag); }

        public ushort U16(int tag)
        {
            byte[] b;
            return elements.TryGetValue(tag, out b) && b.Length >= 2 ? BitConverter.ToUInt16(b, 0) : (ushort)0;
        }

        /// <summary>Text value without padding; null when absent or empty.</summary>
        public string Str(int tag)
        {
            byte[] b;
            string s = elements.TryGetValue(tag, out b) ? Encoding.ASCII.GetString(b).Trim(' ', '\0') : null;
            return string.IsNullOrEmpty(s) ? null : s;
        }

        public ushort Field { get { return U16(CommandField); } }
        public ushort StatusCode { get { return U16(Status); } }
        public bool HasDataSet { get { return Has(CommandDataSetType) && U16(CommandDataSetType) != 0x0101; } }

        public byte[] Encode()
        {
            var body = new MemoryStream();
            foreach (var e in elements.Where(e => e.Key != 0))
            {
                body.Write(BitConverter.GetBytes(e.Key << 16), 0, 4);
                body.Write(BitConverter.GetBytes(e.Value.Length), 0, 4);
                body.Write(e.Value, 0, e.Value.Length);
            }
            var all = new MemoryStream();
            all.Write(new byte[] { 0, 0, 0, 0, 4, 0, 0, 0 }, 0, 8);
            all.Write(BitConverter.GetBytes((uint)body.Length), 0, 4);
            body.WriteTo(all);
            return all.ToArray();
        }

        public static DimseCommand Parse(byte[] b)
        {
            var c = new DimseCommand();
            for (int o = 0; o + 8 <= b.Length;)
            {
                int tag = BitConverter.ToInt32(b, o), len = BitConverter.ToInt32(b, o + 4);
                if (len < 0 || o + 8 + len > b.Length || (tag & 0xFFFF) != 0) throw new IOException("bad command set element at offset " + o);
                var v = new byte[len];
                Buffer.BlockCopy(b, o + 8, v, 0, len);
                c.elements[(int)((uint)tag >> 16)] = v;
                o += 8 + len;
            }
            return c;
        }

        public override string ToString()
        {
            string name;
            if (!Dimse.Fields.TryGetValue(Field, out name)) name = "command 0x" + Field.ToString("X4");
            if (Has(Status)) name += " status 0x" + StatusCode.ToString("X4");
            return name + " (id " + U16(Has(MessageID) ? MessageID : MessageIDBeingRespondedTo) + ")";
        }
    }

    /// <summary>Raised for a failure status in a response: the association itself is still usable.</summary>
    internal sealed class DimseStatusException : COMException
    {
        public DimseStatusException(string message) : base(message, unchecked((int)0x80004005)) { }
    }

    internal static class Dimse
    {
        public const string Verification = "1.2.840.10008.1.1", StorageCommitment = "1.2.840.10008.1.20.1",
            StorageCommitmentInstance = "1.2.840.10008.1.20.1.1", Mpps = "1.2.840.10008.3.1.2.3.3",
            PatientRootFind = "1.2.840.10008.5.1.4.1.2.1.1", StudyRootFind = "1.2.840.10008.5.1.4.1.2.2.1",
            StudyRootMove = "1.2.840.10008.5.1.4.1.2.2.2", StudyRootGet = "1.2.840.10008.5.1.4.1.2.2.3", WorklistFind = "1.2.840.10008.5.1.4.31";
        public static readonly string[] Uncompressed = { DicomVR.ExplicitLE, DicomVR.ImplicitLE };

        internal static readonly Dictionary<ushort, string> Fields = new Dictionary<ushort, string>
        {
            { 0x0001, "C-STORE-RQ" }, { 0x8001, "C-STORE-RSP" }, { 0x0010, "C-GET-RQ" }, { 0x8010, "C-GET-RSP" },
            { 0x0020, "C-FIND-RQ" }, { 0x8020, "C-FIND-RSP" }, { 0x0021, "C-MOVE-RQ" }, { 0x8021, "C-MOVE-RSP" },
            { 0x0030, "C-ECHO-RQ" }, { 0x8030, "C-ECHO-RSP" }, { 0x0FFF, "C-CANCEL-RQ" }, { 0x0100, "N-EVENT-REPORT-RQ" },
            { 0x8100, "N-EVENT-REPORT-RSP" }, { 0x0120, "N-SET-RQ" }, { 0x8120, "N-SET-RSP" }, { 0x0130, "N-ACTION-RQ" },
            { 0x8130, "N-ACTION-RSP" }, { 0x0140, "N-CREATE-RQ" }, { 0x8140, "N-CREATE-RSP" }
        };

        static readonly Dictionary<ushort, string> Statuses = new Dictionary<ushort, string>
        {
            { 0x0000, "success" }, { 0x0105, "no such attribute" }, { 0x0106, "invalid attribute value" }, { 0x0110, "processing failure" },
            { 0x0111, "duplicate SOP instance" }, { 0x0112, "no such SOP instance" }, { 0x0115, "invalid object instance" },
            { 0x0117, "invalid SOP instance" }, { 0x0118, "no such SOP class" }, { 0x0119, "class-instance conflict" },
            { 0x0120, "missing attribute" }, { 0x0121, "missing attribute value" }, { 0x0122, "SOP class not supported" },
            { 0x0123, "no such action" }, { 0x0210, "duplicate invocation" }, { 0x0211, "unrecognized operation" },
            { 0x0212, "mistyped argument" }, { 0x0213, "resource limitation" }, { 0xA700, "refused: out of resources" },
            { 0xA701, "refused: out of resources, unable to calculate the number of matches" },
            { 0xA702, "refused: out of resources, unable to perform sub-operations" }, { 0xA801, "refused: move destination unknown" },
            { 0xA900, "identifier does not match SOP class" }, { 0xC000, "unable to process" }, { 0xFE00, "canceled" },
            { 0xB000, "sub-operations complete, one or more failures or warnings" }
        };

        // Common storage SOP classes (PS3.4 B.5), proposed for C-GET; those marked 'i' also with JPEG, 'v' with MPEG.
        static readonly string[] StorageClasses =
        {
            "1.1 i", "1.1.1 i", "1.1.1.1 i", "1.1.2 i", "1.1.2.1 i", "1.1.3 i", "1.1.3.1 i", "1.2 i", "1.2.1 i", "1.3.1 i", "1.4 i", "1.4.1 i",
            "1.6.1 i", "1.7 i", "1.7.1 i", "1.7.2 i", "1.7.3 i", "1.7.4 i", "1.9.1.1", "1.9.1.2", "1.9.1.3", "1.11.1", "1.12.1 i",
            "1.12.2 i", "1.20 i", "1.128 i", "1.481.1 i", "1.77.1.1 i", "1.77.1.1.1 v", "1.77.1.2 i", "1.77.1.2.1 v", "1.77.1.4 i",
            "1.77.1.4.1 v", "1.88.11", "1.88.22", "1.88.33", "1.88.59", "1.104.1", "1.481.2", "1.481.3", "1.481.5"
        };

        /// <summary>Storage SOP classes: the composite ones of PS3.4 B.5 and any private class.</summary>
        public static bool IsStorage(string uid)
        {
            return uid != null && (uid.StartsWith("1.2.840.10008.5.1.4.1.1.", StringComparison.Ordinal) || !uid.StartsWith("1.2.840.10008.", StringComparison.Ordinal));
        }

        public static PresentationContext Context(string abstractSyntax, params string[] transferSyntaxes)
        {
            return new PresentationContext { AbstractSyntax = abstractSyntax, TransferSyntaxes = transferSyntaxes.Length > 0 ? transferSyntaxes : Uncompressed };
        }

        /// <summary>The storage contexts proposed by a C-GET SCU, with the SCP role: uncompressed for all, JPEG baseline and
        /// lossless for images, MPEG-2 and MPEG-4 AVC for video.</summary>
        public static IEnumerable<PresentationContext> StorageContexts()
        {
            foreach (string s in StorageClasses)
            {
                string uid = "1.2.840.10008.5.1.4.1." + s.Split(' ')[0], kind = s.Length > 2 && s[s.Length - 2] == ' ' ? s.Substring(s.Length - 1) : "";
                var list = new List<string[]> { Uncompressed };
                if (kind == "i") list.AddRange(new[] { new[] { "1.2.840.10008.1.2.4.50" }, new[] { "1.2.840.10008.1.2.4.70" } });
                if (kind == "v") list.AddRange(new[] { new[] { "1.2.840.10008.1.2.4.100" }, new[] { "1.2.840.10008.1.2.4.102" } });
                foreach (string[] ts in list)
                {
                    PresentationContext pc = Context(uid, ts);
                    pc.ScuRole = 0;
                    pc.ScpRole = 1;
                    yield return pc;
                }
            }
        }

        public static DimseCommand Request(ushort field, int classTag, string sopClass, ushort messageId, bool dataSet)
        {
            return new DimseCommand().Set(classTag, sopClass).Set(DimseCommand.CommandField, field).Set(DimseCommand.MessageID, messageId)
                .Set(DimseCommand.CommandDataSetType, dataSet ? (ushort)0 : (ushort)0x0101);
        }

        /// <summary>The response to a request: SOP class and instance (affected or requested) and event/action type copied.</summary>
        public static DimseCommand Response(DimseCommand rq, ushort status, bool dataSet = false)
        {
            var r = new DimseCommand().Set(DimseCommand.CommandField, (ushort)(rq.Field | 0x8000))
                .Set(DimseCommand.MessageIDBeingRespondedTo, rq.U16(DimseCommand.MessageID))
                .Set(DimseCommand.CommandDataSetType, dataSet ? (ushort)0 : (ushort)0x0101).Set(DimseCommand.Status, status);
            string cls = rq.Str(DimseCommand.AffectedSOPClassUID) ?? rq.Str(DimseCommand.RequestedSOPClassUID);
            string inst = rq.Str(DimseCommand.AffectedSOPInstanceUID) ?? rq.Str(DimseCommand.RequestedSOPInstanceUID);
            if (cls != null) r.Set(DimseCommand.AffectedSOPClassUID, cls);
            if (inst != null) r.Set(DimseCommand.AffectedSOPInstanceUID, inst);
            if (rq.Has(DimseCommand.EventTypeID)) r.Set(DimseCommand.EventTypeID, rq.U16(DimseCommand.EventTypeID));
            if (rq.Has(DimseCommand.ActionTypeID)) r.Set(DimseCommand.ActionTypeID, rq.U16(DimseCommand.ActionTypeID));
            return r;
        }

        public static bool IsPending(ushort status) { return status == 0xFF00 || status == 0xFF01; }
        public static bool IsSuccess(ushort status) { return status == 0 || status == 0x0001 || status == 0x0107 || status == 0x0116 || (status & 0xF000) == 0xB000; }

        public static string StatusText(ushort status)
        {
            string s;
            if (!Statuses.TryGetValue(status, out s)) s = (status & 0xF000) == 0xA000 ? "refused" : (status & 0xF000) == 0xC000 ? "unable to process" : (status & 0xF000) == 0xB000 ? "warning" : "failure";
            return "0x" + status.ToString("X4") + " (" + s + ")";
        }

        /// <summary>Checks a response's command field and status: a DimseStatusException unless success or warning.</summary>
        public static void Check(NetMessage m, ushort field, string what)
        {
            DimseCommand c = m.Command;
            if (c.Field != field) throw Fail(what + ": unexpected " + c + " from " + m.Association.Peer);
            ushort st = c.StatusCode;
            if (IsSuccess(st))
            {
                if (st != 0) Log(LOG_LEVEL.LOG_LEVEL_WARNING, what + ": warning status " + StatusText(st));
                return;
            }
            string text = what + " failed at " + m.Association.Peer + ": status " + StatusText(st) + (c.Str(DimseCommand.ErrorComment) != null ? ", " + c.Str(DimseCommand.ErrorComment) : "");
            Log(LOG_LEVEL.LOG_LEVEL_ERROR, text);
            throw new DimseStatusException(text);
        }

        public static byte[] Encode(DCXOBJ obj, string ts)
        {
            return obj == null ? new byte[0] : DicomWriter.Encode((DCXOBJClass)obj, ts != DicomVR.ImplicitLE);
        }

        /// <summary>The data set of a message, read in the context's transfer syntax (a COMException when it is not valid).</summary>
        public static DCXOBJClass Decode(NetMessage m)
        {
            var obj = new DCXOBJClass();
            if (m.Data == null) return obj;
            string ts = m.Association.Context(m.ContextId)?.TransferSyntax ?? DicomVR.ImplicitLE;
            try { DicomParser.ReadDataset(m.Data, 0, m.Data.Length, ts, obj); }
            catch (Exception ex) { throw Fail("Invalid data set from " + m.Association.Peer + ": " + ex.Message); }
            obj.TransferSyntax = ts;
            return obj;
        }

        /// <summary>"uid;" for the Referenced SOP Instance UID of each item of the sequence.</summary>
        public static string Instances(DCXOBJClass obj, int sequence)
        {
            DCXELMClass seq = obj.Find(sequence);
            return seq == null || seq.Items == null ? "" : string.Concat(seq.Items.Select(i => i.GetString(0x00081155) + ";"));
        }

        /// <summary>C-CANCEL-RQ for the request with the id; errors are ignored.</summary>
        public static void Cancel(DicomAssociation a, byte contextId, ushort messageId)
        {
            try { a.Send(contextId, new DimseCommand().Set(DimseCommand.CommandField, 0x0FFF).Set(DimseCommand.MessageIDBeingRespondedTo, messageId).Set(DimseCommand.CommandDataSetType, 0x0101), null); }
            catch (Exception) { }
        }

        /// <summary>
        /// Serves a C-STORE-RQ: setup gets a proposed temporary file name and returns the one to use; the data set is written
        /// there as a Part 10 file in the context's transfer syntax; done gets the name and whether it was written and
        /// returns whether the storage is accepted. Answers success, 0xC000 (data set not readable), 0xA700 (not written)
        /// or 0x0110 (refused). Returns the object stored, or null. Exceptions of setup and done propagate.
        /// </summary>
        public static DCXOBJClass ReceiveStore(NetMessage m, Func<string, string> setup, Func<string, bool, bool> done)
        {
            DimseCommand rq = m.Command;
            string file = setup(Path.Combine(Path.GetTempPath(), "dcx" + Guid.NewGuid().ToString("N") + ".dcm"));
            DCXOBJClass obj = null;
            ushort status = 0;
            try { obj = Decode(m); }
            catch (COMException) { status = 0xC000; }
            if (obj != null)
            {
                try
                {
                    string dir = Path.GetDirectoryName(Path.GetFullPath(file));
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    obj.Meta = DicomWriter.WriteFile(file, obj, obj.TransferSyntax);
                    obj.MetaExists = true;
                }
                catch (Exception ex)
                {
                    Log(LOG_LEVEL.LOG_LEVEL_ERROR, "Cannot write " + file + ": " + ex.Message);
                    status = 0xA700;
                }
            }
            if (!done(file, status == 0) && status == 0) status = 0x0110;
            Log(status == 0 ? LOG_LEVEL.LOG_LEVEL_INFO : LOG_LEVEL.LOG_LEVEL_ERROR, "C-STORE " + rq.Str(DimseCommand.AffectedSOPInstanceUID) + " from " + m.Association.Peer + " -> " + file + ": " + StatusText(status));
            m.Association.Send(m.ContextId, Response(rq, status), null);
            return status == 0 ? obj : null;
        }

        /// <summary>A listening socket on all interfaces (a COMException when the port cannot be used).</summary>
        public static TcpListener Listen(int port)
        {
            try
            {
                var l = new TcpListener(IPAddress.Any, port);
                l.Start();
                Log(LOG_LEVEL.LOG_LEVEL_INFO, "Listening on port " + port);
                return l;
            }
            catch (Exception ex) { throw Fail("Cannot listen on port " + port + ": " + Message(ex)); }
        }

        /// <summary>A connection accepted within the timeout, or null.</summary>
        public static TcpClient Accept(TcpListener l, int timeoutSec)
        {
            try { return l.Server.Poll(timeoutSec > 0 ? (int)Math.Min(int.MaxValue, timeoutSec * 1000000L) : 0, SelectMode.SelectRead) ? l.AcceptTcpClient() : null; }
            catch (SocketException ex) { Log(LOG_LEVEL.LOG_LEVEL_ERROR, "Accept failed: " + ex.Message); return null; }
        }

        /// <summary>The accepted contexts for the log, counted when there are many.</summary>
        public static string Accepted(IEnumerable<PresentationContext> contexts)
        {
            var list = contexts.Where(c => c.Accepted).Select(c => Name(c.AbstractSyntax) + "/" + Name(c.TransferSyntax)).Distinct().ToList();
            return list.Count > 6 ? list.Count + " presentation contexts" : string.Join(", ", list);
        }

        public static string Name(string uid)
        {
            switch (uid)
            {
                case Verification: return "Verification";
                case StorageCommitment: return "Storage Commitment Push";
                case Mpps: return "MPPS";
                case StudyRootFind: return "Study Root FIND";
                case StudyRootMove: return "Study Root MOVE";
                case StudyRootGet: return "Study Root GET";
                case WorklistFind: return "Worklist FIND";
                case DicomVR.ImplicitLE: return "implicit LE";
                case DicomVR.ExplicitLE: return "explicit LE";
                default: return uid;
            }
        }

        public static string Message(Exception ex)
        {
            while (ex.InnerException != null)
                ex = ex.InnerException;
            return ex.Message.Split('\n')[0].Trim();
        }

        public static void Log(LOG_LEVEL level, string message) { DCXAPPClass.Log(level, message); }

        public static COMException Fail(string message)
        {
            Log(LOG_LEVEL.LOG_LEVEL_ERROR, message);
            return new COMException(message, unchecked((int)0x80004005));
        }
    }
}
