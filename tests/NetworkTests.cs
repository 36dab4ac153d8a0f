using DICOMCommon;
using minoVel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DICOMViewControlLibrary;
using Xunit;

namespace DICOMViewer.Tests {
    /// <summary>
    /// The DICOM network jobs from their public calls against peers on 127.0.0.1: dcmtk's programs and the RIS stand-in
    /// (stubs/ris), each started by the test on a free port and killed at its end. The MPPS job logs under
    /// GlobalObjects.PathToLogs, which the home-folder tests also set.
    /// </summary>
    [Collection("Home folder")]
    public class NetworkTests : IDisposable {
        /// <summary>
        /// Me is the calling AE title of every job, the move destination in the archive's host
        /// table and the title of the listener.
        /// </summary>
        const string Host = "127.0.0.1", Me = "VIEWER", SecondaryCapture = "1.2.840.10008.5.1.4.1.1.7";
        /// <summary>
        /// Timeout is passed to the library calls; DcmtkTimeouts gives the dcmtk tools the same
        /// value for their -to, -ta and -td options.
        /// </summary>
        const int Timeout = 10;
        const string DcmtkTimeouts = " -to 10 -ta 10 -td 10 ";
        /// <summary>
        /// Upper bound for every wait on a peer, a file or a callback.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        readonly TestFiles files = new TestFiles();
        readonly List<Process> peers = new List<Process>();
        readonly StringBuilder peerOutput = new StringBuilder();
        readonly List<Action> cleanup = new List<Action>();
        /// <summary>
        /// Captured at construction, since several tests overwrite the static log path, and
        /// restored in Dispose.
        /// </summary>
        readonly string logsBefore = GlobalObjects.PathToLogs;

        public void Dispose() {
            foreach (Process p in peers) {
                // A process that has already ended makes these calls throw
                // InvalidOperationException, which is ignored so the remaining peers are still
                // killed.
                try { if (!p.HasExited) p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { }
                p.Dispose();
            }
            // Cleanup actions run after the peers are gone, such as removing certificates added to
            // the user's store.
            foreach (Action a in cleanup) a();
            GlobalObjects.PathToLogs = logsBefore;
            files.Dispose();
        }

        string Log => files.PathOf("logs", "network.log");

        static ushort FreePort() {
            // Binding port 0 lets the system pick a free port, which is read back and released for
            // a peer to bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            ushort port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Starts a peer whose arguments hold its port as {0} and waits until the port takes connections.</summary>
        ushort Peer(string program, string arguments) {
            ushort port = FreePort();
            var info = new ProcessStartInfo(program, string.Format(arguments, port)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            Process p = Process.Start(info);
            peers.Add(p);
            // Output events arrive on other threads, so each line is appended under a lock on the
            // builder.
            DataReceivedEventHandler keep = (s, e) => { lock (peerOutput) peerOutput.AppendLine(e.Data); };
            p.OutputDataReceived += keep;
            p.ErrorDataReceived += keep;
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // Polls with a 100 ms pause after each refused connection; the inner assertion fails
            // at once with the peer's output if the program has already exited, rather than
            // waiting the full 20 seconds.
            Assert.True(SpinWait.SpinUntil(() => {
                Assert.False(p.HasExited, program + " ended: " + peerOutput);
                try { using (var c = new TcpClient()) c.Connect(Host, port); return true; } catch (SocketException) { Thread.Sleep(100); return false; }
            }, Wait), program + " does not listen on " + port);
            return port;
        }

        /// <summary>The RIS stand-in as RIS, writing what it receives to outDir and reporting the listed UIDs as not committed.</summary>
        ushort Ris(string outDir, string failedUids = "") {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ris.exe");
            // Ris.exe sits beside the test assembly and runs under mono with role RIS, the port,
            // the output folder and the UIDs to report as failed.
            return Peer("mono", "\"" + exe + "\" RIS {0} \"" + outDir + "\" " + failedUids);
        }

        /// <summary>dcmqrscp as PACS holding the instances (stored with storescu), with VIEWER at storePort as move destination.</summary>
        ushort Pacs(ushort storePort, params string[] instances) {
            // The host table names VIEWER at storePort as a move destination; the AE table keeps
            // PACS's files in the pacs folder. Tests that do not retrieve pass 0.
            string cfg = files.Text("pacs.cfg", "MaxPDUSize = 16384\nMaxAssociations = 16\nHostTable BEGIN\nviewer = (" + Me + ", " + Host + ", " + storePort
                + ")\nHostTable END\nVendorTable BEGIN\nVendorTable END\nAETable BEGIN\nPACS " + files.Folder("pacs") + " RW (100, 64mb) ANY\nAETable END\n");
            ushort port = Peer("dcmqrscp", "-c \"" + cfg + "\" {0}");
            // The instances are stored into the archive before it is used; a nonzero exit fails
            // the test with storescu's output.
            string output = TestFiles.Run("storescu", DcmtkTimeouts + "-aec PACS " + Host + " " + port + " " + string.Join(" ", instances.Select(f => "\"" + f + "\"")), out int exit);
            Assert.True(exit == 0, output);
            return port;
        }

        /// <summary>A secondary capture instance without pixel data, made by dump2dcm.</summary>
        string Instance(string study, string series, string sop, string patient = "Doe^Jane", string description = "Chest") {
            // Each file is named by its SOP instance UID under made; the patient ID is the
            // upper-cased family name, so Doe^Jane gets DOE.
            return files.Dump2Dcm(Path.Combine("made", sop + ".dcm"), "(0008,0016) UI [" + SecondaryCapture + "]", "(0008,0018) UI [" + sop + "]",
                "(0008,0020) DA [20240102]", "(0008,0060) CS [OT]", "(0008,1030) LO [" + description + "]", "(0010,0010) PN [" + patient + "]",
                "(0010,0020) LO [" + patient.Split('^')[0].ToUpperInvariant() + "]", "(0020,000d) UI [" + study + "]", "(0020,000e) UI [" + series + "]");
        }

        static int Echoscu(ushort port) {
            TestFiles.Run("echoscu", " -to 3 -ta 3 -td 3 -aec " + Me + " " + Host + " " + port, out int exit);
            return exit;
        }

        static bool Connects(ushort port) {
            try { new TcpClient(Host, port).Close(); return true; } catch (SocketException) { return false; }
        }

        /// <summary>Runs the study query; the matches as "StudyUID PatientName StudyDescription", and the errors reported.</summary>
        (List<string> found, List<string> errors) Query(DICOMQuery q, ushort port, string calledAE = "PACS", int timeout = Timeout) {
            var found = new List<string>();
            var errors = new List<string>();
            // The hook gets either an entry or null with an error text; entries go to found,
            // errors to errors.
            q.QueryResultUpdatingHookHandler += (e, cancel, err) => {
                if (e != null) found.Add(e.StudyUID + " " + e.PatientName + " " + e.StudyDescription);
                else errors.Add(err);
            };
            // The lists are read as soon as Run returns.
            q.Run(timeout, Me, calledAE, Host, port, Log, false, null);
            return (found, errors);
        }

        [Fact]
        public void EchoAnswersFromPeerAndFailsOnClosedPort() {
            ushort port = Peer("storescp", "{0}");
            // An empty string means the echo succeeded; a port with no peer gives a message
            // starting with "Echo failed: ".
            Assert.Equal("", Echo.SendEcho(Log, Me, "PACS", Host, port, Timeout, false, null, SecurityType.StorageClient));
            Assert.StartsWith("Echo failed: ", Echo.SendEcho(Log, Me, "PACS", Host, FreePort(), Timeout, false, null, SecurityType.StorageClient));
        }

        /// <summary>TLS with a client certificate taken from the user's store "My" by thumbprint and the peer's checked by thumbprint;
        /// the peer requires the client certificate. A certificate of the store without its private key is not sent: the error says so.</summary>
        [Fact]
        public void EchoOverTlsWithCertificateFromStore() {
            string dir = files.Folder("tls");
            Action<string, string> run = (program, args) => {
                string output = TestFiles.Run(program, string.Format(args, dir), out int exit);
                Assert.True(exit == 0, output);
            };
            Func<string, X509Certificate2> make = name => {
                // Each certificate is self-signed, valid two days, with an unencrypted key,
                // written as name.key and name.crt in dir.
                run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=" + name + " -keyout {0}/" + name + ".key -out {0}/" + name + ".crt");
                return new X509Certificate2(Path.Combine(dir, name + ".crt"));
            };
            // True only when the user's My store holds a certificate with this thumbprint together
            // with its private key.
            Func<X509Certificate2, bool> storeHasKey = c => {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                try { return store.Certificates.Find(X509FindType.FindByThumbprint, c.Thumbprint, false).Cast<X509Certificate2>().Any(x => x.HasPrivateKey); }
                finally { store.Close(); }
            };
            X509Certificate2 server = make("pacs-test"), keyless = make("keyless-test"), client;
            // Every certificate put into the store is listed here so cleanup removes it.
            var added = new List<X509Certificate2> { keyless };
            // Mono keeps imported private keys as files under .mono/keypairs; the files present
            // beforehand are recorded so cleanup deletes only the new ones.
            string keypairs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "keypairs");
            string[] keysBefore = Directory.Exists(keypairs) ? Directory.GetFiles(keypairs) : new string[0];
            cleanup.Add(() => {
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 c in added) store.Remove(c);
                store.Close();
                if (Directory.Exists(keypairs))
                    foreach (string f in Directory.GetFiles(keypairs).Except(keysBefore)) File.Delete(f);
            });
            // For a few keys in a hundred Mono's store does not join the imported certificate to its key: a new one is made then.
            int attempts = 0;
            do {
                Assert.True(attempts++ < 10, "The store never held the key of the client certificate");
                // Each attempt makes a new key pair, exports it as PKCS#12 with password pw, and
                // imports the key and then the certificate.
                added.Add(client = make("viewer-test"));
                run("openssl", "pkcs12 -export -legacy -passout pass:pw -inkey {0}/viewer-test.key -in {0}/viewer-test.crt -out {0}/viewer-test.p12");
                run("certmgr", "-importKey -c -p pw My {0}/viewer-test.p12");
                run("certmgr", "-add -c My {0}/viewer-test.crt");
            } while (!storeHasKey(client));
            // The keyless certificate goes into the store without its key.
            run("certmgr", "-add -c My {0}/keyless-test.crt");
            // The peer serves TLS with the pacs-test pair and trusts viewer-test.crt, which the
            // last attempt wrote over, so it matches the client certificate that passed
            // storeHasKey.
            ushort port = Peer("storescp", "+tls " + dir + "/pacs-test.key " + dir + "/pacs-test.crt +cf " + dir + "/viewer-test.crt {0}");
            Func<X509Certificate2, string> echo = c => {
                var ds = new DicomSecurity();
                // The client certificate is chosen by thumbprint and the peer's certificate is
                // checked against the server's thumbprint.
                ds.SetClientSecurity(SecurityType.StorageClient, "PACS", Host, port.ToString(), c.Thumbprint,
                    (int)DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_THUMBPRINT, server.Thumbprint, StoreLocation.CurrentUser);
                return Echo.SendEcho(Log, Me, "PACS", Host, port, Timeout, true, ds, SecurityType.StorageClient);
            };

            Assert.Equal("", echo(client));
            Assert.Contains("No certificate with a private key for \"" + keyless.Thumbprint + "\"", echo(keyless));
        }

        /// <summary>The certificates of the user's store "My" are found as the settings name them: a client certificate by
        /// thumbprint, a server certificate by subject name.</summary>
        [Fact]
        public void CertificatesAreFoundByThumbprintAndBySubjectName() {
            string dir = files.Folder("certificates");
            string output = TestFiles.Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=certificator-test -keyout " + dir + "/c.key -out " + dir + "/c.crt", out int exit);
            Assert.True(exit == 0, output);
            var certificate = new X509Certificate2(Path.Combine(dir, "c.crt"));
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // The certificate is removed in the finally block even when an assertion fails.
            store.Add(certificate);
            try {
                var certificator = new Certificator();
                Assert.True(certificator.LoadClientCertificate(certificate.Thumbprint, StoreLocation.CurrentUser));
                // The subject name here is the distinguished name CN=certificator-test.
                Assert.True(certificator.LoadServerCertificate(certificate.SubjectName.Name, StoreLocation.CurrentUser));
            } finally {
                store.Remove(certificate);
                store.Close();
            }
        }

        [Fact]
        public void StudyQueryReportsEachMatchingStudy() {
            // Two studies of different patients; 0 as store port, since nothing is retrieved.
            ushort port = Pacs(0, Instance("1.2.3.1", "1.2.3.1.1", "1.2.3.1.1.1"), Instance("1.2.3.2", "1.2.3.2.1", "1.2.3.2.1.1", "Roe^Rick", "Knee"));

            var all = Query(new DICOMQuery("", "", "", "", false), port);
            // A wildcard name matching no patient returns no match and no error.
            var none = Query(new DICOMQuery("Nobody*", "", "", "", false), port);

            // Sorted, since the order in which the archive answers is not checked.
            Assert.Equal(new[] { "1.2.3.1 Doe^Jane Chest", "1.2.3.2 Roe^Rick Knee" }, all.found.OrderBy(s => s, StringComparer.Ordinal));
            Assert.Empty(all.errors);
            Assert.Empty(none.found);
            Assert.Empty(none.errors);
        }

        [Fact]
        public void CanceledStudyQueryEndsAfterTheCurrentMatch() {
            ushort port = Pacs(0, Instance("1.2.3.1", "1.2.3.1.1", "1.2.3.1.1.1"), Instance("1.2.3.2", "1.2.3.2.1", "1.2.3.2.1.1"), Instance("1.2.3.3", "1.2.3.3.1", "1.2.3.3.1.1"));
            var q = new DICOMQuery("", "", "", "", false);
            // Added before Query adds its own hook, so the first response cancels; only one of the
            // three matches is recorded.
            q.QueryResultUpdatingHookHandler += (e, cancel, err) => q.Cancel();

            var result = Query(q, port);

            Assert.True(q.WasCanceled());
            Assert.Single(result.found);
            Assert.Empty(result.errors);
        }

        [Fact]
        public void WorklistQueryFiltersByStationModalityAndDay() {
            string root = files.Folder("worklist");
            // wlmscpfs reads worklist files from the folder named after the called AE title and
            // needs a lockfile there.
            files.Text(Path.Combine("worklist", "RIS", "lockfile"), "");
            // Each item is one .wl file with a single scheduled step carrying modality, station AE
            // title and day; the accession number also forms the patient ID.
            Action<string, string, string, string, string> item = (acc, patient, modality, station, day) => files.Dump2Dcm(Path.Combine("worklist", "RIS", acc + ".wl"),
                "(0008,0005) CS [ISO_IR 100]", "(0008,0050) SH [" + acc + "]", "(0010,0010) PN [" + patient + "]", "(0010,0020) LO [" + acc + "P]",
                "(0010,0030) DA [19800101]", "(0010,0040) CS [F]", "(0020,000d) UI [1.2.3.4]", "(0032,1060) LO [Exam]",
                "(0040,0100) SQ", "(fffe,e000) -", "(0008,0060) CS [" + modality + "]", "(0040,0001) AE [" + station + "]", "(0040,0002) DA [" + day + "]",
                "(0040,0003) TM [101500]", "(0040,0007) LO [Step]", "(0040,0009) SH [SPS" + acc + "]", "(fffe,e00d) -", "(fffe,e0dd) -", "(0040,1001) SH [RP1]");
            // ACC1 is a US step at VIEWER today, ACC22 a CT step at CTROOM on a fixed day years
            // ahead.
            item("ACC1", "Doe^Jane", "US", Me, DateTime.Now.ToString("yyyyMMdd"));
            item("ACC22", "Roe^Rick", "CT", "CTROOM", "20300101");
            ushort port = Peer("wlmscpfs", "-dfp \"" + root + "\" {0}");
            Func<MWQuery, string> run = q => {
                var found = new List<string>();
                q.MWQueryResultUpdatingHookHandler += (e, cancel, err) => found.Add(e == null ? "error " + err : e.AccessionNumber + " " + e.PatientName + " " + e.Modality + " " + e.StationName + " " + e.OriginalProcedureStartDate);
                q.Run(Timeout, Me, "RIS", Host, port, Log, false, null);
                return string.Join(", ", found.OrderBy(s => s, StringComparer.Ordinal));
            };

            // With no filters both items come back, sorted by accession number.
            Assert.Equal("ACC1 Doe^Jane US VIEWER " + DateTime.Now.ToString("yyyyMMdd") + ", ACC22 Roe^Rick CT CTROOM 20300101",
                run(new MWQuery("", "", "", false, "", "", false, false, "", "", "", "", "", false)));
            // The second query names station CTROOM and modality CT, the third sets only the
            // seventh flag; each result is checked only for its first entry.
            Assert.StartsWith("ACC22 ", run(new MWQuery("CTROOM", "", "", true, "", "CT", false, false, "", "", "", "", "", false)));
            Assert.StartsWith("ACC1 ", run(new MWQuery("", "", "", false, "", "", true, false, "", "", "", "", "", false)));
        }

        /// <summary>Of a study of three instances the archive has lost one file: two are retrieved, one sub-operation fails.</summary>
        [Theory]
        [InlineData(RetriveMethod.CMove)]
        [InlineData(RetriveMethod.CGet)]
        public void RetrieveStoresTheStudyByInstanceUidAndCountsFailures(RetriveMethod method) {
            // The port where the retrieve receives the moved instances; the archive's host table
            // lists it for VIEWER.
            ushort storePort = FreePort();
            ushort port = Pacs(storePort, Instance("1.2.3.5", "1.2.3.5.1", "1.2.3.5.1.1"), Instance("1.2.3.5", "1.2.3.5.1", "1.2.3.5.1.2"),
                Instance("1.2.3.5", "1.2.3.5.2", "1.2.3.5.2.1"), Instance("1.2.3.6", "1.2.3.6.1", "1.2.3.6.1.1"));
            File.Delete(Directory.GetFiles(files.Folder("pacs"), "*.dcm").Single(f => TestFiles.Value(f, 0x00080018) == "1.2.3.5.2.1"));
            string dest = files.Folder("retrieved");
            var progress = new List<string>();
            var stored = new ConcurrentQueue<string>();
            var entry = new DicomQueryEntry { PatientName = "Doe^Jane", PatientID = "DOE", StudyUID = "1.2.3.5" };
            // Progress records done/failed counts; stored collects each written path, in a
            // concurrent queue since files may arrive on another thread.
            var move = new DicomMove((st, rem, done, failed, warn, err) => progress.Add(done + "/" + failed), stored.Enqueue, entry, dest);

            // The method field of ServerInfo picks C-MOVE or C-GET.
            move.Run(new ServerInfo("PACS", Host, port, "", false, "", false, "", 0, (int)method, 0), Me, storePort, Timeout, Log, null);

            Assert.True(SpinWait.SpinUntil(() => stored.Count >= 2, Wait), "stored: " + string.Join(", ", stored));
            // Files are named by SOP instance UID directly in the destination folder.
            string[] expected = { Path.Combine(dest, "1.2.3.5.1.1.dcm"), Path.Combine(dest, "1.2.3.5.1.2.dcm") };
            Assert.Equal(expected, stored.OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(expected, Directory.GetFiles(dest).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("1.2.3.5.1.2", TestFiles.Value(expected[1], 0x00080018));
            // The last progress response shows 2 done and 1 failed, and ErrMessage counts the
            // failure.
            Assert.Equal("2/1", progress.Last());
            Assert.Equal("Failed - 1", move.ErrMessage);
        }

        [Fact]
        public void MppsFollowsTheProcedureState() {
            string outDir = files.Folder("ris");
            // The RIS peer writes what it receives as ncreate-n.dcm and nset-n.dcm in outDir,
            // which the assertions read.
            ushort port = Ris(outDir);
            GlobalObjects.PathToLogs = files.Folder("logs");
            var mwl = new NetConnectionInfo { CallingAETitle = Me, CalledETitle = "RIS", Host = Host, Port = port, Timeout = Timeout };
            Func<string, ProcedureInfo> procedure = name => new ProcedureInfo { PatientInfo = new PatientInfo { Patient_Name = name, Patient_ID = "P7" }, AccNo = "ACC7" };

            // The umlauts check that non-ASCII names reach the peer unchanged.
            var completed = new ScheduledProcedure(procedure("Müller^Jürgen"), true, mwl, null, false);
            completed.AddMedia(new BaseMedia { Type = MediaTypes.Image, Converted = true, SeriesInstanceUID = "1.2.3.7.1", SOPInstanceUID = "1.2.3.7.1.1", SOPClassUID = SecondaryCapture });
            completed.AddMedia(new BaseMedia { Type = MediaTypes.PDF, Converted = true, SeriesInstanceUID = "1.2.3.7.2", SOPInstanceUID = "1.2.3.7.2.1", SOPClassUID = "1.2.840.10008.5.1.4.1.1.104.1" });
            completed.MyState = ProcedureState.Completed;
            var discontinued = new ScheduledProcedure(procedure("Roe^Rick"), true, mwl, null, false);
            discontinued.MyState = ProcedureState.Canceled;

            // Both procedures must report valid MPPS; the peer's output is shown otherwise.
            Assert.True(completed.IsMPPSValid && discontinued.IsMPPSValid, peerOutput.ToString());
            string created = TestFiles.Dump(Path.Combine(outDir, "ncreate-1.dcm"));
            Assert.Contains("(0040,0252) CS [IN PROGRESS]", created);
            Assert.Contains("(0010,0010) PN [Müller^Jürgen]", created);
            string set = TestFiles.Dump(Path.Combine(outDir, "nset-1.dcm"));
            Assert.Contains("(0040,0252) CS [COMPLETED]", set);
            // The set dataset must carry no group length elements.
            Assert.DoesNotContain("(0000,0000)", set);
            int at = 0;
            // Each part is searched from the previous match, so they must appear in this order:
            // the image instance before both series UIDs, the PDF instance after the second
            // sequence.
            foreach (string part in new[] { "(0008,1140) SQ", "(0008,1155) UI [1.2.3.7.1.1]", "(0020,000e) UI [1.2.3.7.1]", "(0020,000e) UI [1.2.3.7.2]", "(0040,0220) SQ", "(0008,1155) UI [1.2.3.7.2.1]" }) {
                at = set.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(at >= 0, part + " missing or out of place in\n" + set);
            }
            // The canceled procedure's set, the second one received, reports DISCONTINUED.
            Assert.Contains("(0040,0252) CS [DISCONTINUED]", TestFiles.Dump(Path.Combine(outDir, "nset-2.dcm")));
        }

        [Fact]
        public void CommitReportsCommittedAndFailedInstances() {
            string a = Instance("1.2.3.8", "1.2.3.8.1", "1.2.3.8.1.1"), b = Instance("1.2.3.8", "1.2.3.8.1", "1.2.3.8.1.2");
            // The peer reports 1.2.3.8.1.2 as not committed.
            ushort port = Ris(files.Folder("ris"), "1.2.3.8.1.2");
            string mess = "";

            Assert.True(PACSInteraction.Commit(new[] { a }, Me, "RIS", Host, port, Timeout, false, null, ref mess), mess);
            Assert.False(PACSInteraction.Commit(new[] { a, b }, Me, "RIS", Host, port, Timeout, false, null, ref mess));
            // Failed UIDs are listed after a CRLF, each followed by a semicolon.
            Assert.Equal("Commit failed. Failed instances: \r\n1.2.3.8.1.2;", mess);
        }

        [Fact]
        public void SendToPacsStoresEachFileAndReportsIt() {
            string received = files.Folder("received");
            ushort port = Peer("storescp", "-od \"" + received + "\" {0}");
            string a = Instance("1.2.3.9", "1.2.3.9.1", "1.2.3.9.1.1"), b = Instance("1.2.3.9", "1.2.3.9.1", "1.2.3.9.1.2"), missing = files.PathOf("missing.dcm");
            var sent = new List<string>();
            OnFileSentEventHandler onSent = (ok, file) => sent.Add(ok + " " + Path.GetFileName(file));

            // The missing file makes the call return false, yet the other file is still sent; each
            // file is reported to onSent in order.
            Assert.False(PACSInteraction.SendToPACS(new[] { a, missing }, Me, "PACS", Host, port, Timeout, false, null, files.Folder("logs"), onSent));
            Assert.True(PACSInteraction.SendToPACS(new[] { b }, Me, "PACS", Host, port, Timeout, false, null, files.Folder("logs"), onSent));

            Assert.Equal(new[] { "True 1.2.3.9.1.1.dcm", "False missing.dcm", "True 1.2.3.9.1.2.dcm" }, sent);
            // Only the two existing instances arrive.
            Assert.Equal(new[] { "1.2.3.9.1.1", "1.2.3.9.1.2" }, Directory.GetFiles(received).Select(f => TestFiles.Value(f, 0x00080018)).OrderBy(s => s, StringComparer.Ordinal));
        }

        /// <summary>In a domain of its own, whose config file holds the settings as the program's does: the main window opens the folder
        /// and sends its series from the thumbnail's "Send to" menu to the second server; what the menus offer and the result are left
        /// in the domain's data.</summary>
        static void SendFromTheMainWindow() {
            AppDomain domain = AppDomain.CurrentDomain;
            // Statics such as the log path are per domain, so values come through the domain's
            // data.
            GlobalObjects.PathToLogs = (string)domain.GetData("logs");
            using (MainForm form = new MainForm(new string[0])) {
                form.Show();
                form.Open(new[] { (string)domain.GetData("folder") });
                Application.DoEvents();
                // Both files form one series, hence a single thumbnail.
                DICOMThumbnail series = MainWindowTests.Field<FlowLayoutPanel>(form.SeriesView, "pnlThumbs").Controls.OfType<DICOMThumbnail>().Single();
                string result = null;
                series.OnCloseFileSent = (ok, error) => result = ok + error;
                // The Send to menus of the thumbnail, image view and patient view; all their item
                // texts are stored for the test to check.
                ToolStripMenuItem[] menus = new Control[] { series, form.ImageView, form.PatientView }.Select(c => MainWindowTests.Field<ToolStripMenuItem>(c, "sendToPACSToolStripMenuItem")).ToArray();
                domain.SetData("menus", string.Join(" ", menus.SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Select(i => i.Text)));
                // The second item is STORE, following the order of the Servers setting.
                menus[0].DropDownItems[1].PerformClick();
                // result joins the success flag and the error text, so "True" means success with
                // an empty error.
                SpinWait.SpinUntil(() => result != null, Wait);
                domain.SetData("sent", result);
            }
        }

        [Fact]
        public void MainWindowSendsASeriesToAServerOfTheSettings() {
            string received = files.Folder("received");
            // On each association storescp prints the calling and called AE titles into its
            // output.
            ushort port = Peer("storescp", "-od \"" + received + "\" -xcr \"echo from #a to #c\" {0}");
            foreach (string sop in new[] { "1.2.3.16.1.1", "1.2.3.16.1.2" })
                files.Grey("series/" + sop, 2, 2, new ushort[4], ViewerFiles.Ids("PS", "1.2.3.16", "1.2.3.16.1", sop));
            // Servers lists OTHER on an unused free port and STORE on storescp; this order fixes
            // the menu order.
            string config = files.Text("viewer.config", "<configuration><appSettings><add key=\"LocalAE\" value=\"" + Me + "\" /><add key=\"TimeOut\" value=\"" + Timeout
                + "\" /><add key=\"Servers\" value=\"OTHER," + Host + "," + FreePort() + "; STORE," + Host + "," + port + "\" /></appSettings></configuration>");
            // The new domain uses the written file as its configuration, so the program reads
            // these settings.
            AppDomain viewer = AppDomain.CreateDomain("viewer", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try {
                viewer.SetData("folder", files.Folder("series"));
                viewer.SetData("logs", files.Folder("logs"));
                // DoCallBack needs a static method; data goes in and out through SetData and
                // GetData.
                viewer.DoCallBack(SendFromTheMainWindow);
                Assert.Equal("OTHER STORE OTHER STORE OTHER STORE", viewer.GetData("menus"));
                Assert.Equal("True", viewer.GetData("sent"));
            } finally {
                AppDomain.Unload(viewer);
            }

            Assert.Equal(new[] { "1.2.3.16.1.1", "1.2.3.16.1.2" }, Directory.GetFiles(received).Select(f => TestFiles.Value(f, 0x00080018)).OrderBy(s => s, StringComparer.Ordinal));
            // The calling title VIEWER and called title STORE must show up in storescp's output.
            Assert.True(SpinWait.SpinUntil(() => { lock (peerOutput) return peerOutput.ToString().Contains("from " + Me + " to STORE"); }, Wait), peerOutput.ToString());
        }

        [Fact]
        public void SavedEditedFilesGoToTheLocalArchiveAndTheDefaultServer() {
            GlobalObjects.PathToLogs = files.Folder("logs");
            string received = files.Folder("received"), archive = files.Folder("archive"), original = Instance("1.2.3.14", "1.2.3.14.1", "1.2.3.14.1.1");
            ushort port = Peer("storescp", "-od \"" + received + "\" {0}");
            List<DICOMViewerDAL.HistoryItem> history = new List<DICOMViewerDAL.HistoryItem>();
            DICOMViewerDAL.Study study = new DICOMViewerDAL.DICOMFilesCollection().LoadFiles(true, new[] { original }, ref history)[0];
            // An edited image of the original in the edited folder, numbered by the study's
            // incremented SeriesCount.
            DICOMViewerDAL.ChangedDICOMImage copy = new DICOMViewerDAL.ChangedDICOMImage(original, files.Folder("edited"), ++study.SeriesCount);
            study.EditedFiles.Add(copy);
            List<string> imports = new List<string>();
            List<ServerInfo> servers = new List<ServerInfo> { new ServerInfo("OTHER", Host, FreePort(), "", false, "", false, "", 0, 0, 0),
                new ServerInfo("PACS", Host, port, "", false, "", false, "", 0, 0, 0) };

            // The server index 1 picks PACS; the import callback records its folder, delete and
            // rebuild arguments and returns 2.
            using (var save = new DICOMViewControlLibrary.StudiesSaveForm(new List<DICOMViewerDAL.Study> { study }, true, servers, 1, Me, Timeout,
                (from, delete, hook, rebuild) => { imports.Add(from + " " + delete + " " + rebuild); return 2; }, false, archive, null, false)) {
                save.Show();
                save.Controls.OfType<System.Windows.Forms.Panel>().SelectMany(p => p.Controls.OfType<System.Windows.Forms.Button>()).Single(b => b.Text == "Save").PerformClick();
            }

            // Import runs once for the archive, with delete false and rebuild true.
            Assert.Equal(new[] { archive + " False True" }, imports);
            string[] saved = files.FilesUnder(archive);
            // The edited copy lies under study, series and SOP UID; the other file is a key object
            // selection document.
            Assert.Equal(2, saved.Length);
            Assert.Contains("1.2.3.14/" + copy.SeriesUID + "/" + copy.SopInstanceUID + ".dcm", saved);
            Assert.Contains(saved, f => TestFiles.Dump(Path.Combine(archive, f)).Contains("=KeyObjectSelectionDocumentStorage"));
            // The server received the same SOP instances that were saved to the archive.
            Assert.Equal(saved.Select(f => TestFiles.Value(Path.Combine(archive, f), 0x00080018)).OrderBy(s => s, StringComparer.Ordinal),
                Directory.GetFiles(received).Select(f => TestFiles.Value(f, 0x00080018)).OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void ListenerFilesInstancesByStudyAndSeriesAnswersEchoAndRestarts() {
            string monitor = Path.Combine(files.Dir, "archive");
            ushort port = FreePort();
            var events = new ConcurrentQueue<string>();
            var errors = new ConcurrentQueue<string>();
            // The callback gets a row, which may be null, and the stored file's path.
            IListener listener = ListenerFactory.CreateListener(monitor, Me, port, (row, file) => events.Enqueue((row == null ? "-" : row.Study_Instance_UID) + " " + file),
                ex => errors.Enqueue(ex.ToString()), null, false);
            listener.Start(false);
            try {
                string output = TestFiles.Run("storescu", DcmtkTimeouts + "-aec " + Me + " " + Host + " " + port + " " + string.Join(" ", new[] {
                    Instance("1.2.3.10", "1.2.3.10.1", "1.2.3.10.1.1"), Instance("1.2.3.10", "1.2.3.10.2", "1.2.3.10.2.1"), Instance("1.2.3.11", "1.2.3.11.1", "1.2.3.11.1.1") }), out int exit);
                Assert.True(exit == 0, output);
                Assert.True(SpinWait.SpinUntil(() => events.Count >= 3, Wait), string.Join("\n", errors));
                Assert.Equal(new[] { "1.2.3.10 " + Path.Combine(monitor, "1.2.3.10", "1.2.3.10.1", "1.2.3.10.1.1.dcm"), "- " + Path.Combine(monitor, "1.2.3.10", "1.2.3.10.2", "1.2.3.10.2.1.dcm"),
                    "1.2.3.11 " + Path.Combine(monitor, "1.2.3.11", "1.2.3.11.1", "1.2.3.11.1.1.dcm") }, events);
                // Files are stored as study UID, series UID and SOP UID plus .dcm under the
                // monitored folder.
                Assert.Equal(new[] { "1.2.3.10/1.2.3.10.1/1.2.3.10.1.1.dcm", "1.2.3.10/1.2.3.10.2/1.2.3.10.2.1.dcm", "1.2.3.11/1.2.3.11.1/1.2.3.11.1.1.dcm" }, files.FilesUnder(monitor));
                Assert.Equal("Doe^Jane", TestFiles.Value(Path.Combine(monitor, "1.2.3.11", "1.2.3.11.1", "1.2.3.11.1.1.dcm"), 0x00100010));
                Assert.True(SpinWait.SpinUntil(() => Echoscu(port) == 0, Wait));

                listener.Stop();
                Assert.False(listener.IsRunning);
                // Stopped, the listener frees its port: connections are refused and another listener can take it.
                Assert.True(SpinWait.SpinUntil(() => !Connects(port), Wait));
                Assert.NotEqual(0, Echoscu(port));
                // Binding the port would throw if the stopped listener still held it.
                var other = new TcpListener(IPAddress.Any, port);
                other.Start();
                other.Stop();
                // Restarted on the same port, it answers echo again.
                listener.Start(false);
                Assert.True(SpinWait.SpinUntil(() => Echoscu(port) == 0, Wait));
                Assert.Empty(errors);
            } finally {
                listener.Stop();
            }
        }

        /// <summary>Opens an association for verification (an A-ASSOCIATE-RQ as PS3.8 lays it out) and returns the connection
        /// once the listener has accepted it; no command follows.</summary>
        static TcpClient OpenAssociation(ushort port) {
            // Each item is a type byte, a zero byte, a two-byte length with only its low byte set,
            // then the UID in ASCII, so UIDs must stay under 256 characters.
            Func<byte, string, byte[]> item = (type, uid) => new byte[] { type, 0, 0, (byte)uid.Length }.Concat(Encoding.ASCII.GetBytes(uid)).ToArray();
            byte[] context = item(0x30, "1.2.840.10008.1.1").Concat(item(0x40, "1.2.840.10008.1.2")).ToArray();
            // Version 1 and two reserved bytes, the called title Me and calling title CALLER
            // padded to 16, 32 zero bytes, then the items.
            byte[] body = new byte[] { 0, 1, 0, 0 }.Concat(Encoding.ASCII.GetBytes(Me.PadRight(16) + "CALLER".PadRight(16))).Concat(new byte[32])
                .Concat(item(0x10, "1.2.840.10008.3.1.1.1")).Concat(new byte[] { 0x20, 0, 0, (byte)(4 + context.Length), 1, 0, 0, 0 }).Concat(context).ToArray();
            // Header: type 1, a reserved byte, a four-byte length of which only the low two bytes
            // come from body.Length.
            byte[] request = new byte[] { 1, 0, 0, 0, (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
            var caller = new TcpClient(Host, port);
            caller.GetStream().Write(request, 0, request.Length);
            // Blocks until the listener replies; its first byte must be 2.
            Assert.Equal(2, caller.GetStream().ReadByte());
            return caller;
        }

        /// <summary>Stopped and started again while a calling node holds an association open, the listener goes on with the one
        /// worker that serves that association, and answers the next node once it ends.</summary>
        [Fact]
        public void ListenerRestartedDuringAnAssociationGoesOnWithOneWorker() {
            ushort port = FreePort();
            var errors = new ConcurrentQueue<string>();
            IListener listener = ListenerFactory.CreateListener(Path.Combine(files.Dir, "archive"), Me, port, null, ex => errors.Enqueue(ex.ToString()), null, false);
            listener.Start(false);
            try {
                // The association stays open across the stop and start and is closed when the
                // using block ends.
                using (OpenAssociation(port)) {
                    Thread.Sleep(500); // the listener now waits for the association's first command
                    listener.Stop();
                    listener.Start(false);
                }
                // After that association closes, a new echo must be answered.
                Assert.True(SpinWait.SpinUntil(() => Echoscu(port) == 0, Wait), string.Join("\n", errors));
            } finally {
                listener.Stop();
            }
            Assert.Empty(errors);
        }

        /// <summary>The called AE title is not the peer's: each job reports the rejection its own way.</summary>
        [Fact]
        public void RejectedAssociationIsReported() {
            // The peer's title is RIS; every call below asks for NOTRIS.
            ushort port = Ris(files.Folder("ris"));
            GlobalObjects.PathToLogs = files.Folder("logs");
            string a = Instance("1.2.3.12", "1.2.3.12.1", "1.2.3.12.1.1"), mess = "";
            var move = new DicomMove(null, null, new DicomQueryEntry { StudyUID = "1.2.3.12" }, files.Folder("retrieved"));
            var mpps = new MPPS(new NetConnectionInfo { CallingAETitle = Me, CalledETitle = "NOTRIS", Host = Host, Port = port, Timeout = Timeout },
                new ProcedureInfo(), null, false);

            var query = Query(new DICOMQuery("", "", "", "", false), port, "NOTRIS");
            move.Run(new ServerInfo("NOTRIS", Host, port, "", false, "", false, "", 0, (int)RetriveMethod.CGet, 0), Me, 0, Timeout, Log, null);
            mpps.Create();
            bool committed = PACSInteraction.Commit(new[] { a }, Me, "NOTRIS", Host, port, Timeout, false, null, ref mess);
            // Sending reports the rejection by throwing COMException, not by returning false.
            var sendError = Assert.Throws<COMException>(() => PACSInteraction.SendToPACS(new[] { a }, Me, "NOTRIS", Host, port, Timeout, false, null, files.Folder("logs"), null));

            // The query reports exactly one error.
            Assert.Contains("called AE title not recognized", Assert.Single(query.errors));
            Assert.Contains("called AE title not recognized", move.ErrMessage);
            Assert.False(mpps.IsValid);
            Assert.False(committed);
            Assert.Contains("called AE title not recognized", mess);
            Assert.Contains("called AE title not recognized", sendError.Message);
        }

        /// <summary>A peer that takes the connection and never answers: the query reports an error after its timeout.</summary>
        [Fact]
        public void SilentPeerEndsTheQueryAfterItsTimeout() {
            // The listener is never accepted, so connections sit in the backlog and no byte is
            // sent back.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try {
                var watch = Stopwatch.StartNew();
                // The query runs with a 2 second timeout.
                var result = Query(new DICOMQuery("", "", "", "", false), (ushort)((IPEndPoint)silent.LocalEndpoint).Port, "PACS", 2);
                // It must end no sooner than 1.5 seconds and within 10.
                Assert.InRange(watch.Elapsed.TotalSeconds, 1.5, 10);
                Assert.Empty(result.found);
                Assert.Single(result.errors);
            } finally {
                silent.Stop();
            }
        }

        [Fact]
        public void CanceledRetrieveEndsWithoutError() {
            ushort storePort = FreePort();
            ushort port = Pacs(storePort, Instance("1.2.3.13", "1.2.3.13.1", "1.2.3.13.1.1"), Instance("1.2.3.13", "1.2.3.13.1", "1.2.3.13.1.2"),
                Instance("1.2.3.13", "1.2.3.13.1", "1.2.3.13.1.3"));
            int responses = 0;
            DicomMove move = null;
            // Each progress response cancels the move; move is declared first so the lambda can
            // refer to it.
            move = new DicomMove((st, rem, done, failed, warn, err) => { responses++; move.Cancel(); }, null,
                new DicomQueryEntry { PatientName = "Doe^Jane", PatientID = "DOE", StudyUID = "1.2.3.13" }, files.Folder("retrieved"));

            move.Run(new ServerInfo("PACS", Host, port, "", false, "", false, "", 0, (int)RetriveMethod.CMove, 0), Me, storePort, Timeout, Log, null);

            Assert.True(move.WasCanceled());
            // Exactly one response arrives after the cancel, and no error message is set.
            Assert.Equal(1, responses);
            Assert.Null(move.ErrMessage);
        }
    }
}
