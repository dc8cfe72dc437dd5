using System.Collections.Generic;
using Microsoft.Win32;
using torneTec.SetupGen.MasterSetup.Core.Entities;

namespace torneTec.SetupGen.MasterSetup.Core
{
    /// <summary>
    /// The release's and the product set instances' Add/Remove Programs entries
    /// (HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall).
    /// </summary>
    public static class DsArpRegistry
    {
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string Publisher = "torneTec";

        /// <summary>One Add/Remove Programs entry.</summary>
        public class ArpEntry
        {
            public string Key { get; set; }
            public string DisplayName { get; set; }
            public string DisplayVersion { get; set; }
            /// <summary>Mapping name of a release entry, null for other entries.</summary>
            public string MappingName { get; set; }
        }

        public static string InstanceKey(DsProductSetInstance instance) => $"torneTec_{instance.Parent.UniqueProductSetName}_{instance.InstanceId}";

        public static string ReleaseKey(DsReleaseDvdConfig config) => "torneTec_Release_" + config.DvdId;

        /// <summary>Sets IsInstalled, InstalledVersion and Inaktiv of every instance from its entry.</summary>
        public static void ReadInstallStates(IEnumerable<DsProductSet> productSets)
        {
            foreach (DsProductSet set in productSets)
            {
                foreach (DsProductSetInstance instance in set.DsProductSetInstances)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UninstallKey + "\\" + InstanceKey(instance)))
                    {
                        instance.IsInstalled = key != null;
                        instance.InstalledVersion = key?.GetValue("DisplayVersion") as string;
                        instance.Inaktiv = key != null && (int)key.GetValue("Inactive", 0) != 0;
                    }
                }
            }
        }

        /// <summary>Records an installed instance.</summary>
        public static void WriteInstance(DsProductSetInstance instance, string version, string installLocation)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey + "\\" + InstanceKey(instance)))
            {
                key.SetValue("DisplayName", instance.UiName);
                key.SetValue("DisplayVersion", version ?? string.Empty);
                key.SetValue("Publisher", Publisher);
                key.SetValue("InstallLocation", installLocation ?? string.Empty);
                key.SetValue("Inactive", instance.Inaktiv ? 1 : 0, RegistryValueKind.DWord);
            }

            instance.IsInstalled = true;
            instance.InstalledVersion = version;
        }

        public static void RemoveInstance(DsProductSetInstance instance)
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + "\\" + InstanceKey(instance), false);
            instance.IsInstalled = false;
            instance.InstalledVersion = null;
        }

        /// <summary>Records the release; runState names an unfinished run (null when the run ended).</summary>
        public static void WriteRelease(DsReleaseDvdConfig config, string uninstallString, string runState)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey + "\\" + ReleaseKey(config)))
            {
                key.SetValue("DisplayName", config.DVDARPName ?? config.ReleaseLabel);
                key.SetValue("DisplayVersion", config.Version ?? string.Empty);
                key.SetValue("Publisher", Publisher);
                key.SetValue("MappingName", config.ReleaseMappingName ?? string.Empty);
                key.SetValue("UninstallString", uninstallString ?? string.Empty);
                if (runState == null)
                {
                    key.DeleteValue("RunState", false);
                }
                else
                {
                    key.SetValue("RunState", runState);
                }
            }
        }

        /// <summary>The unfinished run recorded in the release's entry, null when none.</summary>
        public static string ReadReleaseRunState(DsReleaseDvdConfig config)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UninstallKey + "\\" + ReleaseKey(config)))
            {
                return key?.GetValue("RunState") as string;
            }
        }

        public static void RemoveRelease(DsReleaseDvdConfig config)
        {
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + "\\" + ReleaseKey(config), false);
        }

        /// <summary>All entries with a display name.</summary>
        public static List<ArpEntry> ReadEntries()
        {
            var entries = new List<ArpEntry>();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                foreach (string name in root?.GetSubKeyNames() ?? new string[0])
                {
                    using (RegistryKey key = root.OpenSubKey(name))
                    {
                        if (key?.GetValue("DisplayName") is string displayName)
                        {
                            entries.Add(new ArpEntry
                            {
                                Key = name,
                                DisplayName = displayName,
                                DisplayVersion = key.GetValue("DisplayVersion") as string,
                                MappingName = key.GetValue("MappingName") as string
                            });
                        }
                    }
                }
            }

            return entries;
        }
    }
}
