using System;
using System.Collections.Generic;
using System.IO;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Core;

namespace torneTec.SetupGen.MasterSetup.Helper.LogFiles
{
    /// <summary>
    /// The log files of one run: where the Logger writes, the %TEMP% fallback file, and
    /// collecting them into the log folder at the end.
    /// </summary>
    public static class DsLogFile
    {
        private static readonly List<string> runLogFiles = new List<string>();
        private static readonly DateTime runStart = DateTime.Now;

        /// <summary>
        /// Fallback log in %TEMP%, used when the Logger cannot be.
        /// </summary>
        public static string DefaultTempLogFile
        {
            get { return Path.Combine(Path.GetTempPath(), "torneTec_MainSetup_Fallback.log"); }
        }

        /// <summary>
        /// Creates the folder of the file and points the Logger at it.
        /// </summary>
        public static void InitLogfile(string path)
        {
            string fullPath = Path.GetFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            lock (runLogFiles)
            {
                if (!runLogFiles.Contains(fullPath))
                {
                    runLogFiles.Add(fullPath);
                }
            }
            Logger.Instance.LogFile = fullPath;
        }

        /// <summary>
        /// Copies every file the Logger wrote to in this run, and the fallback log when it was
        /// written during this run, into DsBasicInformation.CurrentLogPath.
        /// </summary>
        public static void AddLogfiles()
        {
            string target = DsBasicInformation.CurrentLogPath;
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            target = Path.GetFullPath(target);
            var files = new List<string>();
            lock (runLogFiles)
            {
                files.AddRange(runLogFiles);
            }
            if (File.Exists(DefaultTempLogFile) && File.GetLastWriteTime(DefaultTempLogFile) >= runStart)
            {
                files.Add(DefaultTempLogFile);
            }
            Directory.CreateDirectory(target);
            foreach (string file in files)
            {
                string folder = Path.GetDirectoryName(file);
                if (!File.Exists(file) || string.Equals(folder.TrimEnd(Path.DirectorySeparatorChar), target.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string destination = Path.Combine(target, Path.GetFileName(file));
                // A log of the same name that the Logger writes in the target folder is kept.
                if (files.Contains(destination))
                {
                    destination = Path.Combine(target, "Temp_" + Path.GetFileName(file));
                }
                File.Copy(file, destination, true);
            }
        }
    }
}
