using System;
using System.IO;
using System.Text;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Helper.ProgressHelper;

namespace torneTec.SetupGen.MasterSetup.Helper.LogFiles
{
    /// <summary>
    /// The progress file of an unattended run: one line per report,
    /// <c>&lt;percent&gt;%;&lt;setup name&gt;;&lt;action&gt;</c>; the last line of a finished run
    /// is <c>100%;torneTec Master Setup;Finished</c>.
    /// </summary>
    public static class ProgressLog
    {
        private static readonly object lockHandle = new object();

        public static void WriteProgressLogFile(string file, ProgressState state)
        {
            string line = state.StatusPercentText + "%;" + state.StatusSetupNameText + ";" + state.StatusActionText;
            try
            {
                lock (lockHandle)
                {
                    string folder = Path.GetDirectoryName(Path.GetFullPath(file));
                    Directory.CreateDirectory(folder);
                    // Readers may hold the file open while the setup appends.
                    using (var stream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch (IOException ex)
            {
                Logger.Instance.LogWarningMessage("Progress file '" + file + "' not written: " + ex.Message);
            }
        }
    }
}
