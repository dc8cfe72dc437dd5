using System;
using System.IO;
using System.Linq;

namespace torneTec.SetupGen.MasterSetup.Helper.FileSystem
{
    public static class FoldersCaseSensitive
    {
        /// <summary>
        /// The path with the casing of the folders that exist on disk (drive letter upper case);
        /// the part that does not exist yet stays as typed.
        /// </summary>
        public static string GetPathCaseSensitive(string path)
        {
            string root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
            {
                return path;
            }
            string result = root.Length > 1 && root[1] == Path.VolumeSeparatorChar ? root.ToUpperInvariant() : root;
            bool onDisk = Directory.Exists(result);
            foreach (string part in path.Substring(root.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part;
                if (onDisk)
                {
                    string[] names;
                    try
                    {
                        names = new DirectoryInfo(result).GetDirectories().Select(d => d.Name).ToArray();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        names = new string[0];
                    }
                    // An exact match first: a case-sensitive file system may hold both spellings.
                    string match = names.FirstOrDefault(n => n == part)
                        ?? names.FirstOrDefault(n => string.Equals(n, part, StringComparison.OrdinalIgnoreCase));
                    onDisk = match != null;
                    name = match ?? part;
                }
                result = Path.Combine(result, name);
            }
            return result;
        }
    }
}
