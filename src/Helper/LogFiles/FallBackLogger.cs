using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace torneTec.SetupGen.MasterSetup.Helper.LogFiles
{
    /// <summary>
    /// Appends plain lines to DsLogFile.DefaultTempLogFile when the Logger cannot be used.
    /// </summary>
    public static class FallBackLogger
    {
        private static readonly object lockHandle = new object();

        public static void LogPlainText(string text)
        {
            lock (lockHandle)
            {
                File.AppendAllText(DsLogFile.DefaultTempLogFile,
                    DateTime.Now.ToString(CultureInfo.InvariantCulture) + " " + text + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
