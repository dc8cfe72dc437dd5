using System;
using System.IO;

namespace torneTec.SetupGen.MasterSetup.Helper.FileSystem
{
    public static class PathTransform
    {
        /// <summary>
        /// A typed path trimmed of blanks and quotes; a rooted one is made absolute and
        /// normalised, without trailing separator. Anything else is returned as typed, for the
        /// validation to reject.
        /// </summary>
        public static string GetTransformedPath(string path)
        {
            if (path == null)
            {
                return null;
            }
            string trimmed = path.Trim().Trim('"').Trim();
            try
            {
                if (!Path.IsPathRooted(trimmed))
                {
                    return trimmed;
                }
                string full = Path.GetFullPath(trimmed);
                string root = Path.GetPathRoot(full);
                return full.Length > root.Length ? full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : full;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return trimmed;
            }
        }

        /// <summary>
        /// True when the folder the path resolves to (the path or its first existing parent) is
        /// a reparse point (symbolic link, junction, mount point).
        /// </summary>
        public static bool GetIsReparsePoint(string path)
        {
            string folder = GetFirstExistingFolder(path);
            return folder != null && (File.GetAttributes(folder) & FileAttributes.ReparsePoint) != 0;
        }

        /// <summary>
        /// The path itself when it is an existing folder, else its nearest existing parent; null
        /// when there is none or the path is not valid.
        /// </summary>
        internal static string GetFirstExistingFolder(string path)
        {
            try
            {
                for (var dir = new DirectoryInfo(path); dir != null; dir = dir.Parent)
                {
                    if (dir.Exists)
                    {
                        return dir.FullName;
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
            }
            return null;
        }
    }
}
