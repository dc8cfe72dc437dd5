// Stand-in for the machine's shutdown and restart: records the request instead of stopping the machine.
using System;
using System.IO;

namespace WindowsHost
{
    public static class Machine
    {
        /// <summary>File the requests are appended to.</summary>
        public static string RequestLog { get; set; } = Path.Combine(Path.GetTempPath(), "WindowsHost_requests.log");

        public static void Shutdown() => Record("shutdown");

        public static void Reboot() => Record("reboot");

        private static void Record(string request)
        {
            File.AppendAllText(RequestLog, $"{DateTime.Now:s} {request}{Environment.NewLine}");
        }
    }
}
