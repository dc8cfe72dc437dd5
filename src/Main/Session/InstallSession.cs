using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;

namespace torneTec.SetupGen.MasterSetup.Main.Session
{
    /// <summary>
    /// The loaded release with the install state found on the machine.
    /// </summary>
    public class InstallSession
    {
        public InstallSession(DsReleaseDvd releaseDvd)
        {
            DsReleaseDvd = releaseDvd;
        }

        public DsReleaseDvd DsReleaseDvd { get; }

        public List<DsProductSet> ProductSets => DsReleaseDvd.DsReleaseDvDConfig.ProductSets;

        /// <summary>Install states are read and the default action states set.</summary>
        public bool Ready { get; private set; }

        /// <summary>The install state found at start (Virgin, Maintenance, ModifyIncomplete, ...).</summary>
        public InstallStateEnum DetectedState { get; private set; }

        /// <summary>Reads the Add/Remove Programs entries and sets the start state.</summary>
        public void DetectInstallStates(bool configOnly)
        {
            DsArpRegistry.ReadInstallStates(ProductSets);
            string runState = DsArpRegistry.ReadReleaseRunState(DsReleaseDvd.DsReleaseDvDConfig);
            bool anyInstalled = ProductSets.Any(s => s.DsProductSetInstances.Any(i => i.IsInstalled));
            if (configOnly)
            {
                DetectedState = InstallStateEnum.RunConfigonly;
            }
            else if (runState != null && anyInstalled)
            {
                DetectedState = runState == nameof(InstallStateEnum.Uninstall) ? InstallStateEnum.UninstallIncomplete : InstallStateEnum.ModifyIncomplete;
            }
            else
            {
                DetectedState = anyInstalled ? InstallStateEnum.Maintenance : InstallStateEnum.Virgin;
            }

            SetDefaultActionStates(DetectedState);
            Ready = true;
        }

        /// <summary>Sets every instance's default and current action state for the run mode.</summary>
        public void SetDefaultActionStates(InstallStateEnum runMode)
        {
            foreach (DsProductSetInstance instance in ProductSets.SelectMany(s => s.DsProductSetInstances))
            {
                InstallationActionStateEnum state = InstallationActionStateEnum.DoNotInstall;
                if (instance.IsInstalled)
                {
                    switch (runMode)
                    {
                        case InstallStateEnum.Modify:
                            // A set another installed set needs is locked (LockedDependency), the others stay.
                            state = ProductSets.Any(s => s.ProductSetDependencies.Contains(instance.Parent.UniqueProductSetName)
                                                         && s.DsProductSetInstances.Any(i => i.IsInstalled))
                                ? InstallationActionStateEnum.LockedDependency
                                : InstallationActionStateEnum.Leave;
                            break;
                        case InstallStateEnum.Uninstall:
                            state = InstallationActionStateEnum.Uninstall;
                            break;
                        default:
                            state = InstallationActionStateEnum.Installed;
                            break;
                    }
                }

                instance.UiActionDefaultState = state;
                instance.UiActionState = state;
                instance.UiActionHiddenState = null;
            }
        }

        /// <summary>Compares two dotted versions; text that is no version compares ordinally.</summary>
        public static int CompareVersions(string a, string b)
        {
            return Version.TryParse(a, out Version va) && Version.TryParse(b, out Version vb)
                ? va.CompareTo(vb)
                : string.CompareOrdinal(a, b);
        }
    }
}
