using System;
using System.IO;
using System.Linq;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.Exceptions;
using torneTec.SetupGen.MasterSetup.Helper.LogFiles;
using torneTec.SetupGen.MasterSetup.Helper.ProgressHelper;
using torneTec.SetupGen.MasterSetup.Properties;
using Xunit;

namespace MasterSetup.Tests
{
    /// <summary>Tests that point the Logger at a file share this collection, so they do not run in parallel.</summary>
    [Collection("Logger")]
    public class LogFilesTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "MsLogTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Logger.Instance.LogFile = null;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RunLogIsWrittenAndCollectedIntoTheLogFolderAtExit()
        {
            // App.OnStartup: temp log folder, then the log file inside it.
            DsBasicInformation.CurrentLogPath = Path.Combine(dir, "torneTecMainSetup");
            DsLogFile.InitLogfile(Path.Combine(DsBasicInformation.CurrentLogPath, "torneTec_MainSetup.log"));
            Logger.Instance.LogTraceMessage("No parent process information found.");
            Logger.Instance.LogErrorMessage(Resources.Error_in_Startup, "boom");
            Logger.Instance.LogErrorException(new InvalidOperationException("outer", new IOException("inner cause")));

            // The engine moves the log folder; OnExit collects the run's logs there.
            DsBasicInformation.CurrentLogPath = Path.Combine(dir, "InstallLogs");
            DsLogFile.AddLogfiles();

            string[] lines = File.ReadAllLines(Path.Combine(dir, "InstallLogs", "torneTec_MainSetup.log"));
            Assert.Contains(lines, l => l.Contains(" TRACE ") && l.EndsWith("No parent process information found."));
            Assert.Contains(lines, l => l.Contains(" ERROR ") && l.EndsWith("Error in start-up: boom"));
            Assert.Contains(lines, l => l.Contains("System.IO.IOException: inner cause"));
        }

        [Fact]
        public void UnknownExceptionGoesToTheFallbackLogWithoutLogFileAndIsCounted()
        {
            Logger.Instance.LogFile = null;
            int errors = DsErrorState.ErrorCount;
            string marker = "unknown-" + Guid.NewGuid().ToString("N");

            MsExceptions.HandleUnknownException(this, new UnhandledExceptionEventArgs(new Exception(marker), false));

            Assert.Contains(marker, File.ReadAllText(DsLogFile.DefaultTempLogFile));
            Assert.True(DsErrorState.ErrorCount > errors);
        }

        [Fact]
        public void ProgressFileGetsOneLinePerReportEndingWithTheFinalLine()
        {
            string file = Path.Combine(dir, "progress", "progress.txt");
            ProgressLog.WriteProgressLogFile(file, new ProgressState { StatusPercentText = "42", StatusProgressValue = 420, StatusSetupNameText = "Product A", StatusActionText = "Installing" });
            // The final state App.OnExit reports.
            ProgressLog.WriteProgressLogFile(file, new ProgressState { StatusPercentText = "100", StatusProgressValue = 1000, StatusSetupNameText = Resources.torneTec_Master_Setup, StatusActionText = "Finished" });

            Assert.Equal(new[] { "42%;Product A;Installing", "100%;torneTec Master Setup;Finished" }, File.ReadAllLines(file));
        }
    }
}
