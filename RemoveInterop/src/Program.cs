/*
 * A command-line tool that prepares the folder given in its arguments and then clears shell open
 * commands from the registry. Inside the folder it replaces the root copy of one interop DLL with
 * the copy from its Interop subfolder. It also copies a native DLL up from the x64 subfolder,
 * overwriting any copy already there. The registry step runs even when no argument is given.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace RemoveInterop {
    class Program {
        static void Main(string[] args) {
            if (args.Length > 0)
            {
                string path = args[0];

                // Get dir by combining all provided cmd line arguments and trimming whitespaces
                if (args.Length > 1)
                {
                    path = "";
                    foreach (string arg in args)
                    {
                        path += " " + arg;
                    }
                }
                path = path.Trim();

                if (Directory.Exists(path)) {
                    string interopFolder = Path.Combine(path, "Interop");
                    if (Directory.Exists(interopFolder)) {
                        string[] interopFiles = Directory.GetFiles(interopFolder, "Interop.minoVel.dll");
                        if (interopFiles.Length > 0) {
                            string[] files = Directory.GetFiles(path, "Interop.minoVel.dll");
                            // The root copy is replaced only when one already exists. It is
                            // deleted first because File.Move throws if the target exists.
                            if (files.Length > 0)
                            {
                                File.Delete(files[0]);
                                File.Move(interopFiles[0], Path.Combine(path, "Interop.minoVel.dll"));
                            }
                        }
                    }


                    string x64folder = Path.Combine(path, "x64");
                    if (Directory.Exists(x64folder))
                    {
                        string obrelixDllPath = Path.Combine(x64folder, "obrelix.dll");
                        if (File.Exists(obrelixDllPath))
                        {
                            File.Copy(obrelixDllPath, Path.Combine(path, "obrelix.dll"), true);
                        }
                    }
                }
            }

            // Both calls run whatever happened above, and each opens its key for writing under
            // HKEY_CLASSES_ROOT.
            RemoveCommandKeyFromRegistry("DCM file");
            RemoveCommandKeyFromRegistry("DICOM file");
        }

        private static void GrantAccess(string Folder) {
            if (System.IO.Directory.Exists(Folder)) {
                DirectoryInfo dInfo = new DirectoryInfo(Folder.Trim());
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                                 FileSystemRights.FullControl,
                                                                 InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                                 PropagationFlags.NoPropagateInherit,
                                                                 AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
            }
        }

        private static void RemoveCommandKeyFromRegistry(string subkey) {
            try {
                // A missing key makes OpenSubKey return null, and that case is skipped.
                RegistryKey rk = Registry.ClassesRoot.OpenSubKey(subkey + @"\shell\open\command", true);
                if (rk != null)
                {
                    // This deletes a value named "command" inside the command key, not the key
                    // itself. DeleteValue throws if that value is absent, and the catch below
                    // absorbs it.
                    rk.DeleteValue("command");
                }
            }
            catch(Exception e)
            {
                string s = e.Message;
            }
        }

    }
}
