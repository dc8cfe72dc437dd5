using System.Collections.Generic;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// The release configuration: what the release file says about the release and its product sets.
    /// </summary>
    public class DsReleaseDvdConfig
    {
        public string ReleaseLabel { get; set; }
        public string ReleaseUrl { get; set; }
        public string ReleaseMappingName { get; set; }
        public string DvdId { get; set; }
        public string Version { get; set; }
        /// <summary>Display name of the release's Add/Remove Programs entry.</summary>
        public string DVDARPName { get; set; }
        public string ItemNameSingular { get; set; }
        public string ItemNamePlural { get; set; }
        public string SelectionPageTitle { get; set; }
        public bool UpdateSetup { get; set; }
        public bool PreRelease { get; set; }
        /// <summary>Add/Remove Programs display name that blocks a fresh install while present.</summary>
        public string SetupLock { get; set; }
        public string ResourcesFolder { get; set; }
        /// <summary>RTF file name inside the resources folder.</summary>
        public string PreReleaseDisclaimer { get; set; }
        public string DefaultTargetDir { get; set; }
        public string InstallationPathComment { get; set; }
        public string ReleaseReferencePathComment { get; set; }
        public bool OnlyFixedTargetDirs { get; set; }
        public bool UnchangeableTargetDir { get; set; }
        public string HelpPdfPath { get; set; }
        public string HelpImagePath { get; set; }
        public string ConfigurationImagePath { get; set; }
        public string SupportRequestUrl { get; set; }
        public string ProductSupportCenterUrl { get; set; }
        public string KnowledgeBaseUrl { get; set; }
        public string UpdatesPatchesUrl { get; set; }
        public string VersionCompatibilityInformationUrl { get; set; }
        public string TrainingUrl { get; set; }
        /// <summary>Installation Manager program, relative to the installation path.</summary>
        public string InstallationManagerPath { get; set; }
        public bool ShowInstallationManagerCheckBox { get; set; }
        public bool RunSessionManagerDefault { get; set; }
        public bool OverrideInstallationManagerCheckBoxDefault { get; set; }
        public bool ShutdownAfterInstallation { get; set; }
        public bool ShowEmptyReferenceHint { get; set; }
        public List<string> ReferencedReleases { get; } = new List<string>();
        public List<string> SetupsToBeActivated { get; } = new List<string>();
        public List<DsEulaConfiguration> DsEulaConfigurations { get; } = new List<DsEulaConfiguration>();
        public List<DsProductSet> ProductSets { get; } = new List<DsProductSet>();

        /// <summary>Logs whether each licence was accepted.</summary>
        public void WriteEulaAcceptanceStatesToLog()
        {
            foreach (DsEulaConfiguration eula in DsEulaConfigurations)
            {
                Logger.Instance.LogInfoMessage($"EULA '{eula.UniqueEulaName}' accepted: {eula.EulaAccepted}");
            }
        }
    }
}
