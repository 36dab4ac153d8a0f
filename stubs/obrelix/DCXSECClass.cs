// Stand-in for the OBRELIX toolkit class DCXSECClass (see README.md).
namespace minoVel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Security;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// A TLS context for DCXREQ (client) and DCXACC (listener), used through SslStream. The own certificate comes from the
    /// X509 store "My" of CertStore, found by CertSubjectName: a thumbprint, a subject ("CN=x, O=y") or a common name
    /// (only one with a private key is taken; a client without CertSubjectName sends none). The peer's certificate is
    /// checked by VerificationMethod: NONE accepts any, TRUST_CHAIN needs a valid chain (the host name is not compared),
    /// THUMBPRINT needs its thumbprint in AcceptedThumbprints (';' or ',' separated, or a folder whose .cer/.crt/.pem files
    /// are the accepted certificates). MutualAuthentication makes a listener require a client certificate.
    /// </summary>
    public class DCXSECClass : IDCXSEC, DCXSEC, _IDCXSECEvents_Event
    {
        const SslProtocols Protocols = SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls;

        public virtual string CertSubjectName { get; set; }
        public virtual string AcceptedThumbprints { get; set; }
        public virtual DCXSEC_VERIFICATION_METHOD VerificationMethod { get; set; }
        public virtual bool MutualAuthentication { get; set; }
        public virtual DCXSEC_CERT_STORE CertStore { get; set; }
        public virtual event _IDCXSECEvents_OnSecureConnectionEventHandler OnSecureConnection;

        internal Stream AuthenticateClient(Stream inner, string host)
        {
            var certs = new X509CertificateCollection();
            if (!string.IsNullOrWhiteSpace(CertSubjectName)) certs.Add(Certificate());
            string refused = null;
            HashSet<string> accepted = Accepted();
            var ssl = new SslStream(inner, false, (s, cert, chain, errors) => Verify(cert, errors, false, accepted, ref refused), (s, t, local, remote, issuers) => local.Count > 0 ? local[0] : null);
            try { ssl.AuthenticateAsClient(host, certs, Protocols, false); }
            catch (Exception ex) { throw new IOException("TLS handshake failed: " + (refused ?? Dimse.Message(ex))); }
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "TLS with " + host + ": " + ssl.SslProtocol + ", server certificate " + (ssl.RemoteCertificate != null ? ssl.RemoteCertificate.Subject : "none"));
            return ssl;
        }

        internal Stream AuthenticateServer(Stream inner)
        {
            X509Certificate2 own = Certificate();
            string refused = null;
            HashSet<string> accepted = Accepted();
            var ssl = new SslStream(inner, false, (s, cert, chain, errors) => Verify(cert, errors, true, accepted, ref refused));
            try { ssl.AuthenticateAsServer(own, MutualAuthentication, Protocols, false); }
            catch (Exception ex) { throw new IOException("TLS handshake failed: " + (refused ?? Dimse.Message(ex))); }
            Dimse.Log(LOG_LEVEL.LOG_LEVEL_INFO, "TLS: " + ssl.SslProtocol + ", client certificate " + (ssl.RemoteCertificate != null ? ssl.RemoteCertificate.Subject : "none"));
            return ssl;
        }

        /// <summary>Certificates are not built inside the handshake (a failed PKCS#12 parse there would fail it): the
        /// accepted thumbprints are read before, the peer's is its hash.</summary>
        bool Verify(X509Certificate cert, SslPolicyErrors errors, bool server, HashSet<string> accepted, ref string refused)
        {
            bool ok;
            if (cert == null) ok = server && !MutualAuthentication;
            else if (VerificationMethod == DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_TRUST_CHAIN) ok = (errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None;
            else if (VerificationMethod == DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_THUMBPRINT) ok = accepted.Contains(cert.GetCertHashString());
            else ok = true;
            if (!ok) refused = (server ? "client" : "server") + " certificate " + (cert == null ? "missing" : cert.Subject + " refused (" + VerificationMethod.ToString().Replace("DCXSEC_VERIFICATION_METHOD_", "") + ", " + errors + ")");
            return ok;
        }

        HashSet<string> Accepted()
        {
            string list = AcceptedThumbprints ?? "";
            if (VerificationMethod != DCXSEC_VERIFICATION_METHOD.DCXSEC_VERIFICATION_METHOD_THUMBPRINT) return null;
            if (Directory.Exists(list))
                return new HashSet<string>(Directory.GetFiles(list).Where(f => new[] { ".cer", ".crt", ".pem" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .Select(f => { try { return new X509Certificate2(f).Thumbprint; } catch (Exception) { return null; } }).Where(t => t != null));
            return new HashSet<string>(list.Split(';', ',').Select(Thumbprint).Where(t => t.Length > 0));
        }

        static string Thumbprint(string s) { return new string((s ?? "").Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant(); }

        /// <summary>The own certificate: by thumbprint, else subject, else common name; valid ones with a private key first.</summary>
        internal X509Certificate2 Certificate()
        {
            string name = (CertSubjectName ?? "").Trim();
            var store = new X509Store(StoreName.My, CertStore == DCXSEC_CERT_STORE.DCXSEC_CERT_STORE_LOCAL_COMPUTER ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                var all = store.Certificates.Cast<X509Certificate2>().ToList();
                X509Certificate2 c = all.Where(x => x.Thumbprint == Thumbprint(name) || string.Equals(x.Subject, name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(x.GetNameInfo(X509NameType.SimpleName, false), name, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(x => x.HasPrivateKey).ThenByDescending(x => x.NotAfter > DateTime.Now && x.NotBefore < DateTime.Now).FirstOrDefault();
                if (c != null && c.HasPrivateKey) return c;
                throw Dimse.Fail("No certificate " + (c == null ? "" : "with a private key ") + "for \"" + name + "\" in the " + store.Location + " store My");
            }
            catch (System.Security.Cryptography.CryptographicException ex) { throw Dimse.Fail("Cannot open the " + store.Location + " certificate store My: " + ex.Message); }
            finally { store.Close(); }
        }
    }
}
