/*
 * Sends a DICOM echo to a remote node through the OBRELIX library and reports the result as text. An
 * empty string means the echo succeeded; any other value starts with "Echo failed:". Logging
 * starts before the request and is flushed and stopped afterwards.
 */
using System;

namespace DICOMCommon
{
    public static class Echo
    {
        public static string SendEcho(string LogName, string LocalAE, string TargetAE, string Host, ushort Port
            ,Int32 TimeOut,bool UseTLS, DicomSecurity pDicomSecurity,SecurityType pClientType)
        {
            string error = string.Empty;

            //start DCXLib application
            minoVel.DCXAPP dcxApp = new minoVel.DCXAPPClass();
            dcxApp.LogLevel = GlobalObjects.LogLevel;
            dcxApp.StartLogging(LogName);
            dcxApp.ConnectionTimeout = TimeOut;

            //create a request
            minoVel.DCXREQ dcxReq = new minoVel.DCXREQClass();

            // Use the security context
            if (UseTLS)
            {
                // With TLS on, a listener-type caller reuses the listener context. Any other type
                // builds a client context for this target, host and port.
                if (pClientType == SecurityType.Listener)
                {
                    dcxReq.SecurityContext = pDicomSecurity.GetListenerSecurityContext();
                }
                else
                {
                    dcxReq.SecurityContext = pDicomSecurity.GetClientSecurityContext(pClientType, TargetAE, Host, Port.ToString());
                }
            }
            // send the echo
            try
            {
                dcxReq.Echo(LocalAE, TargetAE, Host, Port);
            }
            catch (Exception ex)
            {
                error = "Echo failed: " + ex.Message;
            }
            finally
            {
                //flash log file and close application
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }

            return error;
        }
    }
}
