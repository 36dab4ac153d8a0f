/*
 * Sends the study query as a Study Root C-FIND. Each match arrives through the request's
 * response event in OnStudyQueryResponseRecieved. A failure is reported through the result hook
 * with no entry and the error text; a cancel ends the query without a further report.
 */
using System;
using minoVel;

namespace DICOMCommon
{
    public partial class DICOMQuery
    {
        private void PerformQuery(DCXOBJ query, int TimeOut, string LocalAE, string TargetAE,
            string Host, ushort Port, string LogName, bool useTLS, DicomSecurity ds)
        {
            DCXAPP dcxApp = new DCXAPPClass();
            dcxApp.LogLevel = GlobalObjects.LogLevel;
            dcxApp.StartLogging(LogName);
            dcxApp.ConnectionTimeout = TimeOut;

            DCXREQ dcxReq = new DCXREQClass();
            if (useTLS)
                dcxReq.SecurityContext = ds.GetClientSecurityContext(SecurityType.StorageClient, TargetAE, Host, Port.ToString());
            dcxReq.OnQueryResponseRecieved += new IDCXREQEvents_OnQueryResponseRecievedEventHandler(OnStudyQueryResponseRecieved);
            try
            {
                dcxReq.Query(LocalAE, TargetAE, Host, Port, StudyRootInformationModelFIND, query);
            }
            catch (Exception ex)
            {
                if (!_Canceled && QueryResultUpdatingHookHandler != null)
                    QueryResultUpdatingHookHandler(null, false, ex.Message);
            }
            finally
            {
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }
        }
    }
}
