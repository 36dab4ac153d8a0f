/*
 * Static helpers that talk to a remote storage node through the minoVel request object. Commit
 * asks for storage commitment of a file list and waits for the answer. SendToPACS stores the files
 * over one association and reports each result. CheckFailedFiles tells whether any path in a
 * semicolon-separated list still exists on disk. Each method that creates a request object
 * releases it in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;


namespace DICOMCommon
{
    public class PACSInteraction
    {
        public static bool Commit(string[] files, string LocalAE, string TargetAE, string Host, ushort Port,int TimeOut, bool UseTLS,DicomSecurity ds, ref string Mess)
        {
            // Every path is followed by ';', so {"a.dcm","b.dcm"} becomes "a.dcm;b.dcm;", with a
            // trailing separator, unlike the string.Join used in SendToPACS.
            string list = "";
            foreach (string f in files)
            {
                list += f;
                list += ";";
            }

            minoVel.DCXREQ drq = null;
            try
            {
                bool success = false;
                bool status = false;
                drq = new minoVel.DCXREQClass();

                if (UseTLS == true)
                {
                    drq.SecurityContext = ds.GetClientSecurityContext(SecurityType.StorageClient, TargetAE, Host, Port.ToString());
                }

                string succeededins, failedins;
                string ret = drq.CommitFilesAndWaitForResult(LocalAE, TargetAE, Host, Port, list, TimeOut, out status, out success, out succeededins, out failedins);

                // Any one of three signals counts as failure: a false status, a false success
                // flag, or a non-empty list of failed instances.
                if ((status == false) || (success == false) || ((failedins != null) && (failedins.Length > 0)))
                {
                    if ((failedins != null) && (failedins.Length > 0))
                        Mess = "Commit failed. Failed instances: \r\n" + failedins;
                    else
                        Mess = "Commit failed. \r\n";

                    return false;
                }

                return true;
            }
            catch (COMException ex)
            {
                Mess = ex.Message;
                return false;
            }
            finally
            {
                if (drq != null) if (Marshal.IsComObject(drq)) Marshal.ReleaseComObject(drq);
            }
        }

        /// <summary>
        /// Sends the files with C-STORE on one association, logging to LastSend.log in PathToLogs. onFileSent is
        /// called for each file with its result. True when every file was stored; a failed association throws.
        /// </summary>
        public static bool SendToPACS(string[] files, string LocalAE, string TargetAE, string Host, ushort Port, int TimeOut, bool UseTLS, DicomSecurity ds, string PathToLogs, OnFileSentEventHandler onFileSent)
        {
            bool allSent = true;
            minoVel.DCXAPP dcxApp = new minoVel.DCXAPPClass();
            dcxApp.LogLevel = GlobalObjects.LogLevel;
            dcxApp.StartLogging(Path.Combine(PathToLogs, "LastSend.log"));
            dcxApp.ConnectionTimeout = TimeOut;

            minoVel.DCXREQ drq = new minoVel.DCXREQClass();
            try
            {
                if (UseTLS)
                    drq.SecurityContext = ds.GetClientSecurityContext(SecurityType.StorageClient, TargetAE, Host, Port.ToString());
                drq.OnFileSent += (succeeded, filename) =>
                {
                    // One failure latches the result: results true, false, true leave allSent
                    // false.
                    allSent &= succeeded;
                    if (onFileSent != null)
                        onFileSent(succeeded, filename);
                };
                drq.Send(LocalAE, TargetAE, Host, Port, string.Join(";", files));
                return allSent;
            }
            finally
            {
                if (Marshal.IsComObject(drq)) Marshal.ReleaseComObject(drq);
                // Logging is flushed and stopped even when Send throws, so the log is closed on
                // every path.
                dcxApp.FlushLog();
                dcxApp.StopLogging();
            }
        }

        /// <summary>
        /// Empty entries are dropped, so "a;;b" checks only a and b. Returns true on the first
        /// listed file that still exists and false when none do; a null list throws.
        /// </summary>
        public static bool CheckFailedFiles(string failedList)
        {
            string[] split_failed_list = failedList.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string file_path in split_failed_list)
            {
                if (File.Exists(file_path))
                {
                    return true;
                }
            }

            return false;
        
        }

    }
    
}
