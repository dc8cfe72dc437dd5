using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace torneTec.SetupGen.Logging
{
    /// <summary>
    /// Writes timestamped lines with their level to the current log file. Thread-safe; lines
    /// are dropped while no log file is set.
    /// </summary>
    public sealed class Logger
    {
        private static readonly Logger instance = new Logger();
        private readonly object lockHandle = new object();

        private Logger()
        {
        }

        public static Logger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Path of the current log file; null until DsLogFile.InitLogfile sets it.
        /// </summary>
        public string LogFile { get; set; }

        public void LogTraceMessage(string message)
        {
            Write("TRACE", message);
        }

        public void LogTraceMessage(string format, params object[] args)
        {
            Write("TRACE", string.Format(format, args));
        }

        public void LogInfoMessage(string message)
        {
            Write("INFO", message);
        }

        public void LogWarningMessage(string message)
        {
            Write("WARN", message);
        }

        public void LogErrorMessage(string message)
        {
            Write("ERROR", message);
        }

        public void LogErrorMessage(string format, params object[] args)
        {
            Write("ERROR", string.Format(format, args));
        }

        public void LogErrorException(Exception ex)
        {
            Write("ERROR", GetFullStackTrace(ex));
        }

        /// <summary>
        /// Message, type and stack trace of the exception and of each inner exception.
        /// </summary>
        public string GetFullStackTrace(Exception ex)
        {
            var sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e != ex)
                {
                    sb.AppendLine("Inner exception:");
                }
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                sb.AppendLine(e.StackTrace);
            }
            return sb.ToString().TrimEnd();
        }

        private void Write(string level, string message)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} [{2}] {3}",
                DateTime.Now, level, Environment.CurrentManagedThreadId, message);
            lock (lockHandle)
            {
                string file = LogFile;
                if (file == null)
                {
                    return;
                }
                // Shared write access: a nested setup run appends to the same file.
                using (var stream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
