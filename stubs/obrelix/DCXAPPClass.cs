// Stand-in for the OBRELIX toolkit class DCXAPPClass (see README.md).
namespace minoVel
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>Process-wide settings and log file: every instance shares them. Other stand-in classes write with Log().</summary>
    public class DCXAPPClass : IDCXAPP, DCXAPP, _IDCXAPPEvents_Event
    {
        static readonly object sync = new object();
        static LOG_LEVEL level = LOG_LEVEL.LOG_LEVEL_ERROR;
        static int timeout = 30;
        static StreamWriter log;

        public virtual LOG_LEVEL LogLevel { get { return level; } set { level = value; } }

        /// <summary>Seconds allowed for network operations started afterwards.</summary>
        public virtual int ConnectionTimeout { get { return timeout; } set { timeout = value; } }

        internal static int Timeout { get { return timeout; } }

        public virtual event _IDCXAPPEvents_OnMaxLogCountEventHandler OnMaxLogCount;

        /// <summary>Opens (overwrites) the log file, creating its folder; a log already open is closed.</summary>
        public virtual void StartLogging(string filename)
        {
            lock (sync)
            {
                Close();
                try
                {
                    string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    log = new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false));
                }
                catch (Exception ex) { throw new COMException("Cannot open log file " + filename + ": " + ex.Message, unchecked((int)0x80004005)); }
            }
            Log(LOG_LEVEL.LOG_LEVEL_INFO, "Log started, level " + level);
        }

        public virtual void StopLogging() { lock (sync) Close(); }

        public virtual void WriteToLog(LOG_LEVEL LogLevel, string message) { Log(LogLevel, message); }

        public virtual void FlushLog() { lock (sync) if (log != null) log.Flush(); }

        /// <summary>Writes a line when a log is open and the level is enabled.</summary>
        internal static void Log(LOG_LEVEL messageLevel, string message)
        {
            if (messageLevel == LOG_LEVEL.LOG_LEVEL_NONE || messageLevel > level || log == null) return;
            lock (sync)
            {
                if (log == null) return;
                try { log.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + messageLevel.ToString().Replace("LOG_LEVEL_", "").PadRight(7) + " " + message); }
                catch (Exception) { }
            }
        }

        static void Close()
        {
            if (log == null) return;
            try { log.Dispose(); } catch (Exception) { }
            log = null;
        }

        public virtual DCXOBJ CreateDCXOBJ() { throw new NotSupportedException(); }
        public virtual DCXELM CreateDCXELM() { throw new NotSupportedException(); }
        public virtual DCXOBJIterator CreateDCXOBJIterator() { throw new NotSupportedException(); }
    }
}
