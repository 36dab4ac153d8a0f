/*
 * Holds the AE titles, host, port, timeout and TLS flag that MPPS reads for each N-CREATE and
 * N-SET request.
 */
namespace DICOMCommon
{
    public class NetConnectionInfo
    {
        public string CallingAETitle { get; set; }
        public string CalledETitle { get; set; }
        public string Host { get; set; }
        public ushort Port { get; set; }
        public int Timeout { get; set; }
        public bool UseTLS { get; set; }
        public string ClientCertificate { get; set; }

        public NetConnectionInfo()
        { }
    }
}
