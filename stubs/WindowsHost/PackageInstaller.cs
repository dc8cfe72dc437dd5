// Stand-in for Windows Installer: installs, repairs or removes one product package and keeps the installed products in a state file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace WindowsHost
{
    /// <summary>What one package run gave, with Windows Installer's exit codes.</summary>
    public class PackageResult
    {
        public const int Success = 0, Fatal = 1603, UnknownProduct = 1605, CannotOpen = 1619, RebootRequired = 3010;

        public PackageResult(int exitCode, string message)
        {
            ExitCode = exitCode;
            Message = message;
        }

        public int ExitCode { get; }
        public string Message { get; }
        public bool Succeeded => ExitCode == Success || ExitCode == RebootRequired;
        public bool RestartRequired => ExitCode == RebootRequired;
    }

    /// <summary>
    /// A package is a text file: each non-empty line a relative file path it places below the
    /// product's folder; the line "!reboot" asks for a restart and leaves the machine's pending-restart
    /// mark (Machine.PendingRenamesKey), as Windows Installer does for files in use. Installed products are kept as
    /// "product/instance|folder|file;file" lines in the state file.
    /// </summary>
    public static class PackageInstaller
    {
        private const string RebootLine = "!reboot";
        private static readonly object lockHandle = new object();

        /// <summary>The state file; below the common application data folder unless set.</summary>
        public static string StateFile { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "torneTec", "WindowsHost", "products.txt");

        public static PackageResult Install(string package, string product, string instance, string folder)
        {
            lock (lockHandle)
            {
                return Place(package, product + "/" + instance, folder);
            }
        }

        /// <summary>Places the package's files again into the folder it was installed to.</summary>
        public static PackageResult Repair(string package, string product, string instance)
        {
            lock (lockHandle)
            {
                return Installed().TryGetValue(product + "/" + instance, out string[] entry)
                    ? Place(package, product + "/" + instance, entry[0])
                    : new PackageResult(PackageResult.UnknownProduct, $"{product} is not installed.");
            }
        }

        /// <summary>Deletes the product's files and forgets it.</summary>
        public static PackageResult Remove(string product, string instance)
        {
            lock (lockHandle)
            {
                var installed = Installed();
                if (!installed.TryGetValue(product + "/" + instance, out string[] entry))
                    return new PackageResult(PackageResult.UnknownProduct, $"{product} is not installed.");
                string folder = Path.GetFullPath(entry[0]);
                foreach (string file in entry[1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string path = Path.GetFullPath(Path.Combine(folder, file));
                    if (File.Exists(path))
                        File.Delete(path);
                    // Folders left empty go too, up to the product's folder.
                    for (var dir = new DirectoryInfo(Path.GetDirectoryName(path));
                         dir.Exists && dir.FullName.StartsWith(folder) && !dir.EnumerateFileSystemInfos().Any(); dir = dir.Parent)
                        dir.Delete();
                }

                installed.Remove(product + "/" + instance);
                Save(installed);
                return new PackageResult(PackageResult.Success, $"{product} removed.");
            }
        }

        private static PackageResult Place(string package, string key, string folder)
        {
            if (!File.Exists(package))
                return new PackageResult(PackageResult.CannotOpen, $"Package '{package}' not found.");
            var lines = File.ReadAllLines(package).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            var files = lines.Where(l => l != RebootLine).ToList();
            foreach (string file in files)
            {
                string target = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, key + Environment.NewLine);
            }

            var installed = Installed();
            installed[key] = new[] { folder, string.Join(";", files) };
            Save(installed);
            if (!lines.Contains(RebootLine))
                return new PackageResult(PackageResult.Success, $"{key} installed.");
            using (RegistryKey pending = Registry.LocalMachine.CreateSubKey(Machine.PendingRenamesKey))
            {
                var renames = (pending.GetValue(Machine.PendingRenamesValue) as string[] ?? new string[0]).ToList();
                renames.AddRange(files.Select(f => @"\??\" + Path.GetFullPath(Path.Combine(folder, f))));
                pending.SetValue(Machine.PendingRenamesValue, renames.ToArray(), RegistryValueKind.MultiString);
            }

            return new PackageResult(PackageResult.RebootRequired, $"{key} installed, restart required.");
        }

        private static Dictionary<string, string[]> Installed()
        {
            return !File.Exists(StateFile) ? new Dictionary<string, string[]>()
                : File.ReadAllLines(StateFile).Select(l => l.Split('|')).Where(p => p.Length == 3)
                    .ToDictionary(p => p[0], p => new[] { p[1], p[2] });
        }

        private static void Save(Dictionary<string, string[]> installed)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllLines(StateFile, installed.Select(p => p.Key + "|" + p.Value[0] + "|" + p.Value[1]));
        }
    }
}
