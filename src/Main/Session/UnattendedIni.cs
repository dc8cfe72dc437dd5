using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.SetupGen.MasterSetup.Core.Enums;

namespace torneTec.SetupGen.MasterSetup.Main.Session
{
    /// <summary>
    /// The unattended ini: section [MasterSetup] with RunMode, TargetPath, StartInstallationManager,
    /// ShutdownAfterInstallation; section [ProductSets] with one "UiIdent=action state" line per selected instance.
    /// </summary>
    public class UnattendedIni
    {
        public InstallStateEnum RunMode { get; set; }
        public string TargetPath { get; set; }
        public bool StartInstallationManager { get; set; }
        public bool ShutdownAfterInstallation { get; set; }
        /// <summary>Action state per instance UiIdent.</summary>
        public Dictionary<string, InstallationActionStateEnum> Selection { get; } = new Dictionary<string, InstallationActionStateEnum>();

        public void Write(string fileName)
        {
            var lines = new List<string>
            {
                "[MasterSetup]",
                "RunMode=" + RunMode,
                "TargetPath=" + TargetPath,
                "StartInstallationManager=" + StartInstallationManager,
                "ShutdownAfterInstallation=" + ShutdownAfterInstallation,
                "[ProductSets]"
            };
            lines.AddRange(Selection.Select(s => s.Key + "=" + s.Value));
            File.WriteAllLines(fileName, lines);
        }

        /// <summary>Reads an ini written by Write; a line that does not fit throws.</summary>
        public static UnattendedIni Read(string fileName)
        {
            var ini = new UnattendedIni();
            string section = null;
            foreach (string line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith(";")))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }

                int eq = line.IndexOf('=');
                if (eq < 1)
                {
                    throw new FormatException($"'{line}' in '{fileName}' is no key=value line.");
                }

                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                if (section == "ProductSets")
                {
                    ini.Selection[key] = (InstallationActionStateEnum)Enum.Parse(typeof(InstallationActionStateEnum), value);
                    continue;
                }

                switch (key)
                {
                    case "RunMode": ini.RunMode = (InstallStateEnum)Enum.Parse(typeof(InstallStateEnum), value); break;
                    case "TargetPath": ini.TargetPath = value; break;
                    case "StartInstallationManager": ini.StartInstallationManager = bool.Parse(value); break;
                    case "ShutdownAfterInstallation": ini.ShutdownAfterInstallation = bool.Parse(value); break;
                }
            }

            return ini;
        }
    }
}
