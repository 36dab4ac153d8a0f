/*
 * Finds X.509 certificates in the My store of a given location, either through the Windows
 * certificate picker or by an exact thumbprint or subject-name match. SelectCertificate returns
 * the identifying string that the load methods later look up. The server certificate is matched by
 * subject name and client certificates by thumbprint, so the IsThumb flag used when selecting must
 * fit the load method. A Certificator instance holds one server certificate and a list of client
 * certificates with distinct thumbprints.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace DICOMCommon
{
    public class Certificator
    {

        /// <summary>
        /// X509 attributes
        /// </summary>
        private X509Certificate2 _serverCertificate = null;
        /// <summary>
        /// Client certificates loaded so far; LoadClientCertificate keeps this list free of
        /// duplicate thumbprints.
        /// </summary>
        private List<X509Certificate2> _clientCertificates = new List<X509Certificate2>();
       
        /// <summary>
        /// Returns false when creating a My store with the cast value throws; the store is never
        /// opened here.
        /// </summary>
        public static bool IsValidStoreLocationInt(int StorInt)
        {
            try
            {
                X509Store store = new X509Store(StoreName.My, (StoreLocation)StorInt);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Selects from store
        /// </summary>
        /// <param name="CheckForPrivateKey"></param>
        /// <param name="storeLoc"></param>
        /// <returns></returns>
        public static string SelectCertificate(bool CheckForPrivateKey,
                                                StoreLocation storeLoc,
                                                bool IsThumb)
        {
         
            X509Store store = new X509Store(StoreName.My, storeLoc);

            store.Open(OpenFlags.ReadOnly);

            // Shows a modal single-selection dialog over every certificate in the store. The third
            // argument is only hint text; the private-key check happens below.
            X509Certificate2Collection fcollection = X509Certificate2UI.SelectFromCollection(store.Certificates,
                                                                                             "Select certificate",
                                                                                             CheckForPrivateKey ? "Please check that certificate has private key" : "",
                                                                                             X509SelectionFlag.SingleSelection);

            // not null or empty fcollection
            if ((fcollection != null) && (fcollection.Count > 0))
            {

                // Returns the thumbprint when IsThumb is set, otherwise the subject distinguished
                // name. If a private key was required but the chosen certificate lacks one, the
                // "No PK" marker is returned instead. An empty string means nothing was chosen.
                if ((!CheckForPrivateKey) || ((CheckForPrivateKey) && (fcollection[0].HasPrivateKey)))
                    return (IsThumb) ? fcollection[0].Thumbprint : fcollection[0].SubjectName.Name;  // user selected certificate and (if options selected) with private key

                // CheckForPrivateKey and not has private key
                if ( (CheckForPrivateKey) && (!fcollection[0].HasPrivateKey))
                    return "No PK";
            }

            //user didn't select any certificate
            return "";

        }

        /// <summary>
        /// Clears the current server certificate first, so an empty or failed lookup leaves none
        /// loaded rather than the previous one. Returns whether a certificate is loaded.
        /// </summary>
        public bool LoadServerCertificate(string pServerCertificate, StoreLocation storeLoc)
        {

            _serverCertificate = null;

            if (pServerCertificate != "")
            {

                // Looks the certificate up by subject name, not by thumbprint.
                X509Certificate2 x509 = GetCertificateFromStore(storeLoc, pServerCertificate, false);
                if (x509 != null)
                    _serverCertificate = x509;

            }

            return (_serverCertificate != null);

        }

        /// <summary>
        /// Returns true when a certificate with this thumbprint is already in the list or was just
        /// added. Returns false for an empty string or when the store has no match.
        /// </summary>
        public bool LoadClientCertificate(string pClientCertificate, StoreLocation storeLoc)
        {

            if (pClientCertificate != "")
            {

                // The local list is checked first, so the same thumbprint is never added twice.
                if (!FindClientCertificate(pClientCertificate))
                {

                    X509Certificate2 x509 = GetCertificateFromStore(storeLoc, pClientCertificate, true);

                    if (x509 != null)
                    {
                        _clientCertificates.Add(x509);
                        return true;
                    }
                    else
                        return false;

                }
                else
                {
                    return true;
                }

            } else
                return false;

        }

        /// <summary>
        /// Returns the first certificate, in store enumeration order, whose thumbprint or subject
        /// name equals pCertificate exactly, or null if none does. The comparison is
        /// case-sensitive, so a thumbprint in a different letter case does not match.
        /// </summary>
        private X509Certificate2 GetCertificateFromStore(StoreLocation loc, string pCertificate, bool IsThumb)
        {

            X509Store st = new X509Store(StoreName.My, loc);

            st.Open(OpenFlags.ReadOnly);

            X509Certificate2Enumerator storeEnum = st.Certificates.GetEnumerator();

            while (storeEnum.MoveNext())
            {
                X509Certificate2 current = storeEnum.Current;
                if (IsThumb)
                {
                    if ((current.Thumbprint != null) && (current.Thumbprint == pCertificate))
                    {
                        return current;
                    }
                }
                else
                {
                    if ((current.SubjectName.Name != null) && (current.SubjectName.Name == pCertificate))
                    {
                        return current;
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Compares against thumbprints only, in line with how LoadClientCertificate looks
        /// certificates up.
        /// </summary>
        private bool FindClientCertificate(string Cert)
        {

            foreach (X509Certificate2 cert in _clientCertificates)
            {
                if (Cert == cert.Thumbprint)
                    return true;
            }

            return false;

        }

    }
}
