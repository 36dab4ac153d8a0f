/*
 * Sends the worklist query as a Modality Worklist C-FIND. Each scheduled step arrives through the
 * request's response event in OnQueryResponseRecieved. A failure is reported through the result
 * hook with no entry and the error text; a cancel ends the query without a further report.
 */
using System;
using minoVel;

namespace DICOMCommon
{
    public partial class MWQuery
    {
        public const string ModalityWorklistInformationModelFIND = "1.2.840.10008.5.1.4.31";

        private void PerformQuery(DCXOBJ query, int TimeOut, string LocalAE, string TargetAE,
            string Host, ushort Port, string LogName, bool useTLS, DicomSecurity ds)
        {
            DCXAPP dcxApp = new DCXAPPClass();
            dcxApp.LogLevel = GlobalObjects.LogLevel;
            dcxApp.StartLogging(LogName);
            dcxApp.ConnectionTimeout = TimeOut;

            DCXREQ dcxReq = new DCXREQClass();
            if (useTLS)
                dcxReq.SecurityContext = ds.GetClientSecurityContext(SecurityType.MWLClient, TargetAE, Host, Port.ToString());
            dcxReq.OnQueryResponseRecieved += new IDCXREQEvents_OnQueryResponseRecievedEventHandler(OnQueryResponseRecieved);
            try
            {
                dcxReq.Query(LocalAE, TargetAE, Host, Port, ModalityWorklistInformationModelFIND, query);
            }
            catch (Exception ex)
            {
                if (!_Canceled && MWQueryResultUpdatingHookHandler != null)
                    MWQueryResultUpdatingHookHandler(null, false, ex.Message);
            }
            finally
            {
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }
        }
    }
}
