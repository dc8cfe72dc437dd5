using System.IO;
using System.Linq;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;

namespace torneTec.SetupGen.MasterSetup.Helper.FileSystem
{
    public static class OtherInstallations
    {
        /// <summary>
        /// Name of the marker file the engine writes into each installation folder.
        /// </summary>
        public const string InstallationMarkerFile = "torneTec.installation";

        /// <summary>
        /// True when the path or one of its parents holds another torneTec installation; the
        /// marker's second line is the release's DVD id, so this release's own folder does not count.
        /// </summary>
        public static bool FindDSInstallationInPath(string path)
        {
            string own = DialogConnector.Obj.DvdId;
            for (var dir = new DirectoryInfo(path); dir != null; dir = dir.Parent)
            {
                string marker = Path.Combine(dir.FullName, InstallationMarkerFile);
                if (File.Exists(marker) && (own == null || File.ReadLines(marker).Skip(1).FirstOrDefault() != own))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
