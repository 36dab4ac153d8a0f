/*
 * The listener's worker thread. It waits for associations in short steps so that Stop is noticed
 * within a second, and serves each association command by command until the calling node
 * releases it, no command comes within the default timeout, AbortActiveAssociations is called or
 * the listener stops. An error inside an association is reported and the listener goes on; an
 * error outside one (for example the port cannot be opened) is reported and ends the worker.
 */
using System;
using minoVel;

namespace DICOMCommon
{
    internal partial class DICOMListener
    {
        private void WorkerMethod()
        {
            try
            {
                acc = new DCXACCClass();
                if (_UseTLS)
                    acc.SecurityContext = _DicomSecurity.GetListenerSecurityContext();
                acc.OnConnection += new IDCXACCEvents_OnConnectionEventHandler(OnConnectionEventHandler);
                acc.OnStoreSetup += new IDCXACCEvents_OnStoreSetupEventHandler(OnStoreSetupEventHandler);
                acc.OnStoreDone += new IDCXACCEvents_OnStoreDoneEventHandler(OnStoreDoneEventHandler);
                acc.OnTimeout += new IDCXACCEvents_OnTimeoutEventHandler(OnTimeoutEventHandler);
                acc.OnCommitResult += new IDCXACCEvents_OnCommitResultEventHandler(OnCommitResultEventHandler);

                while (_IsRunning)
                {
                    if (acc.WaitForConnection(AETitle, Port, (int)Timeouts.LOOP_TIMEOUT))
                        ServeAssociation();
                }
            }
            catch (Exception ex)
            {
                if (OnErrorHandler != null)
                    OnErrorHandler(ex);
            }
            finally
            {
                ReleaseComObject(acc);
                acc = null;
            }
        }

        private void ServeAssociation()
        {
            IsTimeout = false;
            if (OnConnectionStartedEvent != null)
                OnConnectionStartedEvent();
            try
            {
                while (_IsRunning && !AbortActive && !IsTimeout && acc.WaitForCommand((int)Timeouts.DEFAULT_TIMEOUT))
                {
                }
            }
            catch (Exception ex)
            {
                if (OnErrorHandler != null)
                    OnErrorHandler(ex);
            }
            AbortActive = false;
            if (OnConnectionEndedEvent != null)
                OnConnectionEndedEvent();
        }
    }
}
