namespace torneTec.SetupGen.MasterSetup.Core
{
    public static class DsBasicInformation
    {
        /// <summary>
        /// Folder that receives the log files of this run (DsLogFile.AddLogfiles).
        /// </summary>
        public static string CurrentLogPath { get; set; }
    }
}
