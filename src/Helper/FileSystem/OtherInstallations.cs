using System.IO;

namespace torneTec.SetupGen.MasterSetup.Helper.FileSystem
{
    public static class OtherInstallations
    {
        /// <summary>
        /// Name of the marker file the engine writes into each installation folder.
        /// </summary>
        public const string InstallationMarkerFile = "torneTec.installation";

        /// <summary>
        /// True when the path or one of its parents holds another torneTec installation.
        /// </summary>
        public static bool FindDSInstallationInPath(string path)
        {
            for (var dir = new DirectoryInfo(path); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, InstallationMarkerFile)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
