// Part of the toolkit stand-in (stubs/obrelix): the DICOM upper layer (PS3.8): associations, PDUs and message transfer on TCP or TLS.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Ris")]
namespace minoVel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>A presentation context: proposed syntaxes, result (0 = accepted) and accepted transfer syntax, and the
    /// SCP/SCU role selection for its abstract syntax (-1 when not negotiated).</summary>
    internal sealed class PresentationContext
    {
        public byte Id, Result = 3;
        public string AbstractSyntax, TransferSyntax;
        public string[] TransferSyntaxes;
        public int ScuRole = -1, ScpRole = -1;
        public bool Accepted { get { return Result == 0; } }
    }

    internal enum NetEventKind { Message, ReleaseRequest, ReleaseReply, Abort, Closed }

    /// <summary>What the reader of an association delivers: a whole DIMSE message (command and its data set, if any) or
    /// the end of the association.</summary>
    internal sealed class NetMessage
    {
        public DicomAssociation Association;
        public NetEventKind Kind;
        public byte ContextId;
        public DimseCommand Command;
        public byte[] Data;
        public string Reason;
    }

    /// <summary>
    /// One association. Negotiation is done on the calling thread; then a background thread reads PDUs, joins the
    /// fragments of each message and posts it to Inbox (several associations may share one). Writing is done by the
    /// owner's thread. Failures are COMExceptions with a readable message.
    /// </summary>
    internal sealed class DicomAssociation
    {
        public const string ApplicationContext = "1.2.840.10008.3.1.1.1";
        /// <summary>
        /// MaxReceive is the maximum PDU length this stub announces. MaxPdu is what ReadPdu
        /// accepts, so a peer may send PDUs of up to 256 MiB although only 64 KiB is announced.
        /// </summary>
        const int MaxReceive = 65536, MaxPdu = 256 << 20;

        public string CallingAE, CalledAE, RemoteHost;
        public readonly bool Requestor;
        public readonly List<PresentationContext> Contexts = new List<PresentationContext>();
        public readonly BlockingCollection<NetMessage> Inbox;
        readonly TcpClient tcp;
        readonly Stream stream;
        readonly object writeLock = new object();
        readonly ManualResetEvent ended = new ManualResetEvent(false);
        int peerMax;
        ushort messageId;
        volatile bool closed;

        DicomAssociation(TcpClient tcp, Stream stream, bool requestor, BlockingCollection<NetMessage> inbox)
        {
            this.tcp = tcp; this.stream = stream; Requestor = requestor; Inbox = inbox ?? new BlockingCollection<NetMessage>();
        }

        /// <summary>The remote AE title.</summary>
        public string Peer { get { return Requestor ? CalledAE : CallingAE; } }

        public bool IsClosed { get { return closed; } }

        public ushort NextMessageId() { if (++messageId == 0) messageId = 1; return messageId; }

        internal static int Millis(int seconds) { return seconds > 0 ? seconds * 1000 : Timeout.Infinite; }

        /// <summary>Connects (TLS when sec is set), proposes the contexts (ids are assigned) and waits for the answer.</summary>
        public static DicomAssociation Connect(string host, ushort port, string calling, string called, IEnumerable<PresentationContext> proposed, DCXSECClass sec, int timeoutSec)
        {
            string where = called + " at " + host + ":" + port;
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Requesting association " + calling + " -> " + where + (sec != null ? " (TLS)" : ""));
            var tcp = new TcpClient { NoDelay = true };
            try
            {
                var connect = tcp.ConnectAsync(host, port);
                if (!connect.Wait(Millis(timeoutSec))) throw new TimeoutException("no connection within " + timeoutSec + " s");
                Stream s = tcp.GetStream();
                s.ReadTimeout = s.WriteTimeout = Millis(timeoutSec);
                if (sec != null) s = sec.AuthenticateClient(s, host);
                var a = new DicomAssociation(tcp, s, true, null) { CallingAE = calling, CalledAE = called, RemoteHost = host };
                byte id = 1;
                foreach (PresentationContext pc in proposed.Take(128)) { pc.Id = id; id += 2; a.Contexts.Add(pc); }
                a.WritePdu(1, a.EncodeAssociate(true));
                byte type;
                byte[] body = a.ReadPdu(out type);
                if (type == 3)
                    throw new IOException("association rejected (" + (body[1] == 1 ? "permanent" : "transient") + ", " + RejectText(body[2], body[3]) + ")");
                if (type == 7) throw new IOException("association aborted (" + AbortText(body[2], body[3]) + ")");
                if (type != 2) throw new IOException("unexpected PDU type " + type + " in answer to the association request");
                a.Parse(body, false);
                Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association accepted by " + where + ": " + Dimse.Accepted(a.Contexts));
                a.Start();
                return a;
            }
            catch (Exception ex)
            {
                tcp.Close();
                throw Dimse.Fail("Association with " + where + " failed: " + Dimse.Message(ex));
            }
        }

        /// <summary>Reads the A-ASSOCIATE-RQ on an accepted connection (after the TLS handshake when sec is set). The
        /// caller sets each context's Result and TransferSyntax (AcceptContexts) and answers with Answer.</summary>
        public static DicomAssociation Receive(TcpClient tcp, DCXSECClass sec, int timeoutSec, BlockingCollection<NetMessage> inbox)
        {
            string host = "?";
            try
            {
                host = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString();
                tcp.NoDelay = true;
                Stream s = tcp.GetStream();
                s.ReadTimeout = s.WriteTimeout = Millis(timeoutSec);
                if (sec != null) s = sec.AuthenticateServer(s);
                var a = new DicomAssociation(tcp, s, false, inbox) { RemoteHost = host };
                byte type;
                byte[] body = a.ReadPdu(out type);
                if (type != 1) throw new IOException("expected an association request, got PDU type " + type);
                a.Parse(body, true);
                Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association request " + a.CallingAE + " -> " + a.CalledAE + " from " + host + (sec != null ? " (TLS)" : ""));
                return a;
            }
            catch (Exception ex)
            {
                tcp.Close();
                throw Dimse.Fail("Association request from " + host + " failed: " + Dimse.Message(ex));
            }
        }

        /// <summary>Accepts the contexts whose abstract syntax is supported: explicit, else implicit VR little endian;
        /// when anySyntax holds for it, else the first proposed encapsulated syntax.</summary>
        public void AcceptContexts(Func<string, bool> supported, Func<string, bool> anySyntax)
        {
            foreach (PresentationContext pc in Contexts)
            {
                if (!supported(pc.AbstractSyntax)) { pc.Result = 3; continue; }
                pc.TransferSyntax = new[] { DicomVR.ExplicitLE, DicomVR.ImplicitLE }.FirstOrDefault(pc.TransferSyntaxes.Contains)
                    ?? (anySyntax(pc.AbstractSyntax) ? pc.TransferSyntaxes.FirstOrDefault(ts => !DicomVR.IsNative(ts)) : null);
                pc.Result = (byte)(pc.TransferSyntax == null ? 4 : 0);
            }
        }

        /// <summary>Sends A-ASSOCIATE-AC, or A-ASSOCIATE-RJ (permanent, by the service user) with the reason when
        /// rejectReason is not 0 (1 no reason, 3 calling AE, 7 called AE not recognized), and closes.</summary>
        public void Answer(byte rejectReason)
        {
            try
            {
                if (rejectReason != 0)
                {
                    WritePdu(3, new byte[] { 0, 1, 1, rejectReason });
                    Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association from " + CallingAE + " rejected (" + RejectText(1, rejectReason) + ")");
                    Close();
                    return;
                }
                WritePdu(2, EncodeAssociate(false));
            }
            catch (Exception ex)
            {
                Close();
                throw Dimse.Fail("Answer to " + CallingAE + " failed: " + Dimse.Message(ex));
            }
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association from " + CallingAE + " accepted: " + Dimse.Accepted(Contexts));
            Start();
        }

        /// <summary>The accepted context for the abstract syntax (and transfer syntax, when given); null when none.</summary>
        public PresentationContext Find(string abstractSyntax, string transferSyntax = null)
        {
            return Contexts.FirstOrDefault(c => c.Accepted && c.AbstractSyntax == abstractSyntax && (transferSyntax == null || c.TransferSyntax == transferSyntax));
        }

        public PresentationContext Context(byte id) { return Contexts.FirstOrDefault(c => c.Id == id); }

        /// <summary>The accepted context for the abstract syntax, or a COMException naming it.</summary>
        public PresentationContext Require(string abstractSyntax)
        {
            PresentationContext pc = Find(abstractSyntax);
            if (pc == null) throw Dimse.Fail(Peer + " did not accept " + Dimse.Name(abstractSyntax));
            return pc;
        }

        /// <summary>Sends a command and its data set (null = none), split into PDVs of the peer's maximum length.</summary>
        public void Send(byte contextId, DimseCommand command, byte[] data)
        {
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_DEBUG, "Sending " + command + (data != null ? " with " + data.Length + " bytes of data" : "") + " to " + Peer);
            try
            {
                lock (writeLock)
                {
                    WritePdvs(contextId, true, command.Encode());
                    if (data != null) WritePdvs(contextId, false, data);
                }
            }
            catch (Exception ex) { throw Dimse.Fail("Sending to " + Peer + " failed: " + Dimse.Message(ex)); }
        }

        void WritePdvs(byte contextId, bool command, byte[] bytes)
        {
            // Each PDU carries exactly one PDV here. The peer's maximum is capped at 1 MiB. A
            // maximum of 0, which PS3.8 defines as no limit, gives 64 KiB PDUs. A peer maximum of
            // 16384 gives 16378-byte fragments in 16384-byte PDU bodies. A stated maximum below
            // 262 still yields 256-byte fragments.
            int max = Math.Max(256, (peerMax <= 0 ? MaxReceive : Math.Min(peerMax, 1 << 20)) - 6), off = 0;
            do
            {
                int n = Math.Min(max, bytes.Length - off);
                var pdv = new byte[6 + n];
                PutU32(pdv, 0, (uint)n + 2);
                pdv[4] = contextId;
                pdv[5] = (byte)((command ? 1 : 0) | (off + n == bytes.Length ? 2 : 0));
                Buffer.BlockCopy(bytes, off, pdv, 6, n);
                WritePdu(4, pdv);
                off += n;
            }
            while (off < bytes.Length);
        }

        /// <summary>The next message or end event, null when none comes within the timeout.</summary>
        public NetMessage Receive(int timeoutSec)
        {
            NetMessage m;
            return Inbox.TryTake(out m, Millis(timeoutSec)) ? m : null;
        }

        /// <summary>The next message; a COMException on timeout, abort, close or the peer's release (answered).</summary>
        public NetMessage Expect(int timeoutSec, string what)
        {
            NetMessage m = Receive(timeoutSec);
            if (m == null) throw Dimse.Fail(what + ": no answer from " + Peer + " within " + timeoutSec + " s");
            if (m.Kind == NetEventKind.Message) return m;
            if (m.Kind == NetEventKind.ReleaseRequest) ReplyRelease();
            throw Dimse.Fail(what + ": " + Ended(m));
        }

        /// <summary>Text for an end event.</summary>
        public string Ended(NetMessage m)
        {
            switch (m.Kind)
            {
                case NetEventKind.ReleaseRequest: return Peer + " released the association";
                case NetEventKind.Abort: return "association aborted (" + m.Reason + ")";
                default: return "connection to " + Peer + " closed" + (m.Reason != null ? " (" + m.Reason + ")" : "");
            }
        }

        /// <summary>A-RELEASE-RQ, waits (bounded) for A-RELEASE-RP or the end of the connection, closes.</summary>
        public void Release(int timeoutSec)
        {
            if (closed) return;
            try
            {
                lock (writeLock) WritePdu(5, new byte[4]);
                if (!ended.WaitOne(Millis(timeoutSec))) Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "No release answer from " + Peer);
                else Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association with " + Peer + " released");
            }
            catch (Exception ex) { Dimse.Log(LOG_LEVEL.LOG_LEVEL_WARNING, "Release of the association with " + Peer + " failed: " + Dimse.Message(ex)); }
            finally { Close(); }
        }

        /// <summary>Answers the peer's A-RELEASE-RQ and closes.</summary>
        public void ReplyRelease()
        {
            if (closed) return;
            try { lock (writeLock) WritePdu(6, new byte[4]); } catch (Exception) { }
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association released by " + Peer);
            Close();
        }

        /// <summary>A-ABORT (service user) and close.</summary>
        public void Abort()
        {
            if (closed) return;
            try { lock (writeLock) WritePdu(7, new byte[4]); } catch (Exception) { }
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "Association with " + Peer + " aborted");
            Close();
        }

        public void Close()
        {
            closed = true;
            try { stream.Dispose(); } catch (Exception) { }
            try { tcp.Close(); } catch (Exception) { }
            ended.Set();
        }

        void Start()
        {
            stream.ReadTimeout = Timeout.Infinite;
            new Thread(ReadLoop) { IsBackground = true, Name = "DICOM association " + Peer }.Start();
        }

        void ReadLoop()
        {
            var command = new MemoryStream();
            var data = new MemoryStream();
            DimseCommand cmd = null;
            try
            {
                while (true)
                {
                    byte type;
                    byte[] body = ReadPdu(out type);
                    if (type == 4)
                    {
                        for (int o = 0; o + 6 <= body.Length;)
                        {
                            int len = (int)GetU32(body, o);
                            if (len < 2 || o + 4 + len > body.Length) throw new IOException("bad PDV length " + len);
                            byte id = body[o + 4], control = body[o + 5];
                            ((control & 1) != 0 ? command : data).Write(body, o + 6, len - 2);
                            o += 4 + len;
                            if ((control & 2) == 0) continue;
                            if ((control & 1) != 0)
                            {
                                cmd = DimseCommand.Parse(command.ToArray());
                                command.SetLength(0);
                                if (cmd.HasDataSet) continue;
                            }
                            else if (cmd == null) throw new IOException("data set without a command");
                            Post(new NetMessage { Kind = NetEventKind.Message, ContextId = id, Command = cmd, Data = (control & 1) != 0 ? null : data.ToArray() });
                            data.SetLength(0);
                            cmd = null;
                        }
                    }
                    else if (type == 5) Post(new NetMessage { Kind = NetEventKind.ReleaseRequest });
                    else if (type == 6) { Post(new NetMessage { Kind = NetEventKind.ReleaseReply }); ended.Set(); }
                    else if (type == 7) { Post(new NetMessage { Kind = NetEventKind.Abort, Reason = AbortText(body[2], body[3]) }); ended.Set(); return; }
                    else throw new IOException("unexpected PDU type " + type);
                }
            }
            catch (Exception ex)
            {
                if (!closed) Post(new NetMessage { Kind = NetEventKind.Closed, Reason = Dimse.Message(ex) });
                ended.Set();
            }
        }

        void Post(NetMessage m)
        {
            m.Association = this;
            if (m.Kind == NetEventKind.Message) Dimse.Log(LOG_LEVEL.LOG_LEVEL_DEBUG, "Received " + m.Command + (m.Data != null ? " with " + m.Data.Length + " bytes of data" : "") + " from " + Peer);
            else if (m.Kind != NetEventKind.ReleaseReply) Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, Ended(m));
            Inbox.Add(m);
        }

        // PDU encoding (PS3.8 9.3): header = type, reserved, 32-bit big endian length.
        void WritePdu(byte type, byte[] body)
        {
            var pdu = new byte[6 + body.Length];
            pdu[0] = type;
            PutU32(pdu, 2, (uint)body.Length);
            Buffer.BlockCopy(body, 0, pdu, 6, body.Length);
            stream.Write(pdu, 0, pdu.Length);
            stream.Flush();
        }

        byte[] ReadPdu(out byte type)
        {
            byte[] h = ReadExact(6);
            type = h[0];
            uint len = GetU32(h, 2);
            // Apart from the 256 MiB cap, only the minimum body length of association, release and
            // abort PDUs is checked. P-DATA bodies are checked PDV by PDV in ReadLoop.
            if (len > MaxPdu || (type >= 1 && type <= 7 && type != 4 && len < 4)) throw new IOException("bad PDU (type " + type + ", length " + len + ")");
            return ReadExact((int)len);
        }

        byte[] ReadExact(int n)
        {
            var b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = stream.Read(b, got, n - got)) <= 0) throw new EndOfStreamException("connection closed by the peer");
            return b;
        }

        byte[] EncodeAssociate(bool request)
        {
            var w = new MemoryStream();
            w.Write(new byte[] { 0, 1, 0, 0 }, 0, 4);
            w.Write(AE(CalledAE), 0, 16);
            w.Write(AE(CallingAE), 0, 16);
            w.Write(new byte[32], 0, 32);
            Item(w, 0x10, Ascii(ApplicationContext));
            foreach (PresentationContext pc in Contexts)
            {
                var sub = new MemoryStream();
                sub.Write(new byte[] { pc.Id, 0, request ? (byte)0 : pc.Result, 0 }, 0, 4);
                if (request) Item(sub, 0x30, Ascii(pc.AbstractSyntax));
                foreach (string ts in request ? pc.TransferSyntaxes : new[] { pc.TransferSyntax ?? DicomVR.ImplicitLE }) Item(sub, 0x40, Ascii(ts));
                Item(w, request ? (byte)0x20 : (byte)0x21, sub.ToArray());
            }
            var user = new MemoryStream();
            var max = new byte[4];
            PutU32(max, 0, MaxReceive);
            Item(user, 0x51, max);
            Item(user, 0x52, Ascii(DicomWriter.ImplementationClassUID));
            // On the acceptor side, the roles the requestor proposed are sent back unchanged, once
            // for each accepted abstract syntax. In this stub every proposed role is therefore
            // granted.
            foreach (PresentationContext pc in Contexts.Where(c => c.ScuRole >= 0 && (request || c.Accepted)).GroupBy(c => c.AbstractSyntax).Select(g => g.First()))
            {
                byte[] uid = Ascii(pc.AbstractSyntax);
                var role = new byte[4 + uid.Length];
                role[0] = (byte)(uid.Length >> 8); role[1] = (byte)uid.Length;
                Buffer.BlockCopy(uid, 0, role, 2, uid.Length);
                role[2 + uid.Length] = (byte)pc.ScuRole; role[3 + uid.Length] = (byte)pc.ScpRole;
                Item(user, 0x54, role);
            }
            Item(user, 0x55, Ascii(DicomWriter.ImplementationVersionName));
            Item(w, 0x50, user.ToArray());
            return w.ToArray();
        }

        /// <summary>Reads an A-ASSOCIATE-RQ (contexts proposed) or -AC (results of the proposed contexts).</summary>
        void Parse(byte[] b, bool request)
        {
            if (b.Length < 68) throw new IOException("association PDU too short");
            if (request) { CalledAE = Text(b, 4, 16); CallingAE = Text(b, 20, 16); }
            var roles = new Dictionary<string, int[]>();
            for (int o = 68; o + 4 <= b.Length;)
            {
                byte type = b[o];
                int len = b[o + 2] << 8 | b[o + 3], v = o + 4;
                if (v + len > b.Length) throw new IOException("bad item length in the association PDU");
                o = v + len;
                if (type == 0x20 && request)
                {
                    var pc = new PresentationContext { Id = b[v] };
                    var ts = new List<string>();
                    for (int s = v + 4; s + 4 <= o; s += 4 + (b[s + 2] << 8 | b[s + 3]))
                    {
                        string uid = Text(b, s + 4, b[s + 2] << 8 | b[s + 3]);
                        if (b[s] == 0x30) pc.AbstractSyntax = uid; else if (b[s] == 0x40) ts.Add(uid);
                    }
                    pc.TransferSyntaxes = ts.ToArray();
                    Contexts.Add(pc);
                }
                else if (type == 0x21 && !request)
                {
                    PresentationContext pc = Context(b[v]);
                    if (pc == null) continue;
                    pc.Result = b[v + 2];
                    // Only a transfer syntax sub-item that comes first in the AC context item is
                    // taken.
                    if (len >= 8 && b[v + 4] == 0x40) pc.TransferSyntax = Text(b, v + 8, b[v + 6] << 8 | b[v + 7]);
                    if (pc.Result != 0) pc.TransferSyntax = null;
                }
                else if (type == 0x50)
                {
                    // Only the maximum length and SCP/SCU role selection sub-items are read. The
                    // asynchronous operations window, extended negotiation and user identity items
                    // that PS3.7 defines are skipped here, and this stub never sends them.
                    for (int s = v; s + 4 <= o; s += 4 + (b[s + 2] << 8 | b[s + 3]))
                    {
                        if (b[s] == 0x51) peerMax = (int)Math.Min(int.MaxValue, GetU32(b, s + 4));
                        else if (b[s] == 0x54)
                        {
                            int n = b[s + 4] << 8 | b[s + 5];
                            roles[Text(b, s + 6, n)] = new int[] { b[s + 6 + n], b[s + 7 + n] };
                        }
                    }
                }
            }
            foreach (PresentationContext pc in Contexts)
            {
                int[] r;
                if (roles.TryGetValue(pc.AbstractSyntax, out r)) { pc.ScuRole = r[0]; pc.ScpRole = r[1]; }
                else if (!request) pc.ScuRole = pc.ScpRole = -1;
            }
        }

        static void Item(MemoryStream w, byte type, byte[] value)
        {
            w.WriteByte(type); w.WriteByte(0); w.WriteByte((byte)(value.Length >> 8)); w.WriteByte((byte)value.Length);
            w.Write(value, 0, value.Length);
        }

        static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s ?? ""); }
        static byte[] AE(string s) { return Ascii((s ?? "").PadRight(16).Substring(0, 16)); }
        static string Text(byte[] b, int o, int n) { return Encoding.ASCII.GetString(b, o, Math.Max(0, Math.Min(n, b.Length - o))).Trim(' ', '\0'); }
        static uint GetU32(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }
        static void PutU32(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static string RejectText(byte source, byte reason)
        {
            string[] user = { null, "no reason given", "application context name not supported", "calling AE title not recognized", null, null, null, "called AE title not recognized" };
            if (source == 1) return "by the service user: " + (reason < user.Length && user[reason] != null ? user[reason] : "reason " + reason);
            if (source == 2) return "by the service provider (ACSE): " + (reason == 2 ? "protocol version not supported" : "no reason given");
            return "by the service provider (presentation): " + (reason == 1 ? "temporary congestion" : reason == 2 ? "local limit exceeded" : "reason " + reason);
        }

        static string AbortText(byte source, byte reason)
        {
            if (source != 2) return "by the service user";
            string[] r = { "no reason given", "unrecognized PDU", "unexpected PDU", null, "unrecognized PDU parameter", "unexpected PDU parameter", "invalid PDU parameter value" };
            return "by the service provider: " + (reason < r.Length && r[reason] != null ? r[reason] : "reason " + reason);
        }
    }
}
