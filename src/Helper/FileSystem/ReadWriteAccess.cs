using System;
using System.IO;

namespace torneTec.SetupGen.MasterSetup.Helper.FileSystem
{
    public static class ReadWriteAccess
    {
        /// <summary>
        /// Tries to create and delete a file in the folder, or in its first existing parent when
        /// the folder does not exist yet.
        /// </summary>
        public static bool CheckWriteAccess(string path)
        {
            string folder = PathTransform.GetFirstExistingFolder(path);
            if (folder == null)
            {
                return false;
            }
            string probe = Path.Combine(folder, "torneTec_" + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
