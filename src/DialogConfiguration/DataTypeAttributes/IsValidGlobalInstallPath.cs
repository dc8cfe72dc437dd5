using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes
{
    /// <summary>
    /// A global installation path: a full path of a folder, not only a drive, with valid
    /// characters and at most MaxLength characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsValidGlobalInstallPath : ValidationAttribute
    {
        /// <summary>Room is left below MAX_PATH (260) for the files of the products.</summary>
        public const int MaxLength = 150;

        private static readonly char[] InvalidChars = "<>\"|?*".ToCharArray()
            .Concat(Path.GetInvalidPathChars()).Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();

        public IsValidGlobalInstallPath()
        {
            ErrorMessage = Resources.IsValidGlobalInstallPath_Invalid_path;
        }

        public override bool IsValid(object value)
        {
            string path = value as string;
            if (string.IsNullOrWhiteSpace(path) || path.Length > MaxLength || path.IndexOfAny(InvalidChars) >= 0)
            {
                return false;
            }
            // A colon only as the drive separator.
            if (path.IndexOf(':', path.Length > 1 && path[1] == ':' ? 2 : 0) >= 0)
            {
                return false;
            }
            try
            {
                string root = Path.GetPathRoot(path);
                // Fully qualified: "/", a drive with separator (C:\) or a share (\\server\share).
                bool full = root == "/" || root.StartsWith(@"\\") || (root.Length >= 3 && root[1] == ':');
                return Path.IsPathRooted(path) && full && path.TrimEnd('\\', '/').Length > root.TrimEnd('\\', '/').Length;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
