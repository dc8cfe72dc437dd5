using System;
using System.Collections.Generic;
using torneTec.SetupGen.MasterSetup.Core.Enums;

namespace torneTec.SetupGen.MasterSetup.Core.CommandParameters
{
    /// <summary>
    /// The command line: flags "/Unattended", "/ShowProgress", "/Ignorependingreboot", "/Configonly",
    /// "/Multiinstance"; values "/Dvdroot=path", "/LoadFileName=file", "/ProgressFile=file"; the action
    /// "--install", "--modify", "--repair" or "--uninstall". Switch names ignore case.
    /// </summary>
    public static class MsCmdLineStates
    {
        private static readonly Dictionary<string, InstallStateEnum> Actions = new Dictionary<string, InstallStateEnum>(StringComparer.OrdinalIgnoreCase)
        {
            { "--install", InstallStateEnum.Install },
            { "--modify", InstallStateEnum.Modify },
            { "--repair", InstallStateEnum.Repair },
            { "--uninstall", InstallStateEnum.Uninstall }
        };

        public static bool Unattended { get; private set; }
        public static bool ShowProgress { get; private set; }
        public static bool Ignorependingreboot { get; set; }
        public static bool Configonly { get; private set; }
        public static bool Multiinstance { get; private set; }
        /// <summary>Release folder; null: the program's folder.</summary>
        public static string Dvdroot { get; private set; }
        /// <summary>Unattended ini to load.</summary>
        public static string LoadFileName { get; private set; }
        public static string ProgressFile { get; private set; }
        /// <summary>The action switch, null when none was given.</summary>
        public static InstallStateEnum? Action { get; private set; }

        /// <summary>Sets the states from the arguments; returns the error text of a malformed one, else null.</summary>
        public static string Parse(IEnumerable<string> args)
        {
            Unattended = ShowProgress = Ignorependingreboot = Configonly = Multiinstance = false;
            Dvdroot = LoadFileName = ProgressFile = null;
            Action = null;
            foreach (string arg in args)
            {
                if (Actions.TryGetValue(arg, out InstallStateEnum action) && Action == null)
                {
                    Action = action;
                    continue;
                }

                int eq = arg.IndexOf('=');
                string name = (eq < 0 ? arg : arg.Substring(0, eq)).ToLowerInvariant();
                string value = eq < 0 ? null : arg.Substring(eq + 1).Trim('"');
                if (!SetSwitch(name, value))
                {
                    return $"Invalid command line argument '{arg}'.";
                }
            }

            return null;
        }

        private static bool SetSwitch(string name, string value)
        {
            bool flag = value == null;
            bool text = !string.IsNullOrEmpty(value);
            switch (name)
            {
                case "/unattended": return flag && (Unattended = true);
                case "/showprogress": return flag && (ShowProgress = true);
                case "/ignorependingreboot": return flag && (Ignorependingreboot = true);
                case "/configonly": return flag && (Configonly = true);
                case "/multiinstance": return flag && (Multiinstance = true);
                case "/dvdroot": return text && (Dvdroot = value) != null;
                case "/loadfilename": return text && (LoadFileName = value) != null;
                case "/progressfile": return text && (ProgressFile = value) != null;
                default: return false;
            }
        }
    }
}
