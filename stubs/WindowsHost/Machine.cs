// Stand-in for the machine's shutdown and restart: records the request instead of stopping the machine.
using System;
using System.IO;
using Microsoft.Win32;

namespace WindowsHost
{
    public static class Machine
    {
        /// <summary>File the requests are appended to.</summary>
        private static readonly string RequestLog = Path.Combine(Path.GetTempPath(), "WindowsHost_requests.log");

        public static void Shutdown() => Record("shutdown");

        /// <summary>Where a restart is marked pending (the file operations it completes), under HKLM.</summary>
        public const string PendingRenamesKey = @"SYSTEM\CurrentControlSet\Control\Session Manager", PendingRenamesValue = "PendingFileRenameOperations";

        /// <summary>The restart completes what was pending.</summary>
        public static void Reboot()
        {
            Record("reboot");
            using (RegistryKey pending = Registry.LocalMachine.OpenSubKey(PendingRenamesKey, true))
                pending?.DeleteValue(PendingRenamesValue, false);
        }

        private static void Record(string request)
        {
            File.AppendAllText(RequestLog, $"{DateTime.Now:s} {request}{Environment.NewLine}");
        }
    }
}
