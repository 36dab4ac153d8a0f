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
