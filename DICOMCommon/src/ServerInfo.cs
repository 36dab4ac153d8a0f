/*
 * Plain data holders for remote node settings: ServerInfo for a storage or query/retrieve
 * destination and MWLServerInfo for a worklist server. Each constructor copies every parameter
 * into the property of the same name, and every property remains settable afterwards.
 */
namespace DICOMCommon
{
    public class ServerInfo
    {
        public string TargetAE { set; get; }        
        public string TargetHostName { set; get; }
        /// <summary>
        /// A ushort, so ports run from 0 to 65535; it matches the ushort Port taken by
        /// PACSInteraction.
        /// </summary>
        public ushort TargetPort { set; get; }
        public string Description { set; get; }
        public bool UseTLS { set; get; }
        public string ClientCertificate { set; get; }
        public bool VerifyCertificate { set; get; }
        public string RemoteCertificate { set; get; }
        public int CertificatesStore { set; get; }
        /// <summary>
        /// Kept as a plain int, not as the RetriveMethod enum; any mapping between the two is left
        /// to the caller.
        /// </summary>
        public int RetrieveMethod { set; get; }
        public int VerificationMethod { set; get; }

        /// <summary>
        /// The pRetriveMethod parameter is stored in RetrieveMethod; the other parameters map one
        /// to one by name.
        /// </summary>
        public ServerInfo(string pTargetAE, string pTargetHostName, ushort pTargetPort, string pDescription,bool pUseTLS, string pClientCertificate, bool pVerifyCertificate, string pRemoteCertificate, int pCertificatesStore, int pRetriveMethod, int pVerificationMethod)
        {
            TargetAE = pTargetAE;
            TargetHostName = pTargetHostName;
            TargetPort = pTargetPort;
            Description = pDescription;
            UseTLS = pUseTLS;
            ClientCertificate = pClientCertificate;
            VerifyCertificate = pVerifyCertificate;
            RemoteCertificate = pRemoteCertificate;
            CertificatesStore = pCertificatesStore;
            RetrieveMethod = pRetriveMethod;
            VerificationMethod = pVerificationMethod;
        }
    }


        /// <summary>
        /// Unlike ServerInfo, this adds StorageServerTitle and AutomaticMPPS and has no
        /// RetrieveMethod.
        /// </summary>
        public class MWLServerInfo
        {
            public string TargetAE { set; get; }
            public string TargetHostName { set; get; }
            public ushort TargetPort { set; get; }
            public string Description { set; get; }
            public string StorageServerTitle { set; get; }
            public bool AutomaticMPPS { set; get; }
            public bool UseTLS { set; get; }
            public string ClientCertificate { set; get; }
            public bool VerifyCertificate { set; get; }
            public string RemoteCertificate { set; get; }
            public int CertificatesStore { set; get; }
            public int VerificationMethod { set; get; }

            /// <summary>
            /// Takes twelve values in the order of the property declarations and copies each
            /// without checks.
            /// </summary>
            public MWLServerInfo(string pTargetAE, string pTargetHostName, ushort pTargetPort, string pDescription,string pStorageServerTitle, bool pAutomaticMPPS,bool pUseTLS, string pClientCertificate, bool pVerifyCertificate, string pRemoteCertificate, int pCertificatesStore, int pVerificationMethod)
            {
                TargetAE = pTargetAE;
                TargetHostName = pTargetHostName;
                TargetPort = pTargetPort;
                Description = pDescription;
                StorageServerTitle = pStorageServerTitle;
                AutomaticMPPS = pAutomaticMPPS;
                UseTLS = pUseTLS;
                ClientCertificate = pClientCertificate;
                VerifyCertificate = pVerifyCertificate;
                RemoteCertificate = pRemoteCertificate;
                CertificatesStore = pCertificatesStore;
                VerificationMethod = pVerificationMethod;
            }
     }
}
