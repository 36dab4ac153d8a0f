/*
 * Names two certificate store choices, with current user as the default zero value.
 */
namespace minoVel
{
    public enum DCXSEC_CERT_STORE
    {
        DCXSEC_CERT_STORE_CURRENT_USER,
        DCXSEC_CERT_STORE_LOCAL_COMPUTER
    }
}
