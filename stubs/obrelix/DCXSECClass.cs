// Stand-in for the OBRELIX toolkit class DCXSECClass ; a compile-only placeholder for now.
namespace minoVel
{
    using System;

    public class DCXSECClass : IDCXSEC, DCXSEC, _IDCXSECEvents_Event
    {
        public virtual string CertSubjectName { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual string AcceptedThumbprints { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual DCXSEC_VERIFICATION_METHOD VerificationMethod { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual bool MutualAuthentication { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual DCXSEC_CERT_STORE CertStore { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual event _IDCXSECEvents_OnSecureConnectionEventHandler OnSecureConnection;
    }
}
