using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// The release on its media: the release folder and the configuration read from its Release.xml.
    /// </summary>
    public class DsReleaseDvd
    {
        public const string ConfigurationFileName = "Release.xml";

        public string ReleaseFolder { get; private set; }
        public DsReleaseDvdConfig DsReleaseDvDConfig { get; private set; }

        /// <summary>Reads the release configuration of the folder; null and an error text when it is missing or broken.</summary>
        public static DsReleaseDvd Load(string releaseFolder, out string error)
        {
            string file = Path.Combine(releaseFolder, ConfigurationFileName);
            error = null;
            if (!File.Exists(file))
            {
                error = $"The release configuration '{file}' was not found.";
                return null;
            }

            try
            {
                XElement root = XDocument.Load(file).Root;
                if (root.Name != "Release")
                {
                    throw new FormatException("The root element is not <Release>.");
                }

                var config = ReadConfig(root, releaseFolder);
                string unknown = config.ProductSets.SelectMany(s => s.ProductSetDependencies)
                    .FirstOrDefault(d => config.ProductSets.All(s => s.UniqueProductSetName != d));
                if (unknown != null)
                {
                    throw new FormatException($"The dependency '{unknown}' names no product set.");
                }

                return new DsReleaseDvd { ReleaseFolder = releaseFolder, DsReleaseDvDConfig = config };
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is IOException)
            {
                error = $"The release configuration '{file}' cannot be read: {ex.Message}";
                return null;
            }
        }

        private static DsReleaseDvdConfig ReadConfig(XElement root, string folder)
        {
            var config = new DsReleaseDvdConfig
            {
                ReleaseLabel = Text(root, "Label"),
                ReleaseUrl = Text(root, "Url"),
                ReleaseMappingName = Text(root, "MappingName"),
                DvdId = Text(root, "DvdId"),
                Version = Text(root, "Version"),
                DVDARPName = Text(root, "ArpName"),
                ItemNameSingular = Text(root, "ItemNameSingular"),
                ItemNamePlural = Text(root, "ItemNamePlural"),
                SelectionPageTitle = Text(root, "SelectionPageTitle"),
                UpdateSetup = Flag(root, "UpdateSetup"),
                PreRelease = Flag(root, "PreRelease"),
                SetupLock = Text(root, "SetupLock"),
                ResourcesFolder = Text(root, "ResourcesFolder") ?? "Resources",
                PreReleaseDisclaimer = Text(root, "PreReleaseDisclaimer"),
                DefaultTargetDir = Text(root, "DefaultTargetDir"),
                InstallationPathComment = Text(root, "InstallationPathComment") ?? string.Empty,
                ReleaseReferencePathComment = Text(root, "ReleaseReferencePathComment") ?? string.Empty,
                OnlyFixedTargetDirs = Flag(root, "OnlyFixedTargetDirs"),
                UnchangeableTargetDir = Flag(root, "UnchangeableTargetDir"),
                HelpPdfPath = FullPath(folder, Text(root, "HelpPdf")),
                HelpImagePath = FullPath(folder, Text(root, "HelpImage")),
                ConfigurationImagePath = FullPath(folder, Text(root, "ConfigurationImage")),
                SupportRequestUrl = Text(root, "SupportRequestUrl"),
                ProductSupportCenterUrl = Text(root, "ProductSupportCenterUrl"),
                KnowledgeBaseUrl = Text(root, "KnowledgeBaseUrl"),
                UpdatesPatchesUrl = Text(root, "UpdatesPatchesUrl"),
                VersionCompatibilityInformationUrl = Text(root, "VersionCompatibilityInformationUrl"),
                TrainingUrl = Text(root, "TrainingUrl"),
                InstallationManagerPath = Text(root, "InstallationManager"),
                ShowInstallationManagerCheckBox = Flag(root, "ShowInstallationManagerCheckBox"),
                RunSessionManagerDefault = Flag(root, "RunInstallationManagerDefault"),
                OverrideInstallationManagerCheckBoxDefault = Flag(root, "OverrideInstallationManagerCheckBoxDefault"),
                ShutdownAfterInstallation = Flag(root, "ShutdownAfterInstallation"),
                ShowEmptyReferenceHint = Flag(root, "ShowEmptyReferenceHint")
            };
            config.ReferencedReleases.AddRange(root.Elements("ReferencedRelease").Select(e => e.Value));
            config.SetupsToBeActivated.AddRange(root.Elements("SetupToBeActivated").Select(e => e.Value));
            config.DsEulaConfigurations.AddRange(root.Elements("Eula").Select(e => new DsEulaConfiguration
            {
                UniqueEulaName = Required(e, "Name"),
                // The page title names the EULA's step (Eula2.xaml#<title>); without one, the name does.
                DlgTitle = Text(e, "Title") ?? Text(e, "Name"),
                LoadFileName = Required(e, "File")
            }));
            foreach (XElement e in root.Elements("ProductSet"))
            {
                config.ProductSets.Add(ReadProductSet(e, folder));
            }

            return config;
        }

        private static DsProductSet ReadProductSet(XElement e, string folder)
        {
            var set = new DsProductSet
            {
                UniqueProductSetName = Required(e, "Name"),
                UiName = Text(e, "UiName") ?? Text(e, "Name"),
                UiProdSetDescription = Text(e, "Description") ?? string.Empty,
                // A set without an image gets the release folder's Uri, which names no file: the details pane hides the image.
                UiImagePath = new Uri(FullPath(folder, Text(e, "Image") ?? string.Empty)),
                MultiInstance = Flag(e, "MultiInstance"),
                NotOnMedia = Flag(e, "NotOnMedia"),
                UiProdSetLockMessage = Text(e, "LockMessage"),
                UiProdSetLockMessageDetails = Text(e, "LockMessageDetails"),
                UiProdSetWarnMessage = Text(e, "WarnMessage"),
                UiProdSetWarnMessageDetails = Text(e, "WarnMessageDetails"),
                ReferencedRelease = Text(e, "ReferencedRelease")
            };
            set.ProductSetDependencies.AddRange(e.Elements("Dependency").Select(d => d.Value.Trim()));
            set.Products.AddRange(e.Elements("Product").Select(p => new DsProduct
            {
                Name = Required(p, "Name"),
                Version = Text(p, "Version"),
                Package = Text(p, "Package"),
                Size = long.Parse(Text(p, "Size") ?? "0"),
                Folder = Text(p, "Folder")
            }));
            int instances = set.MultiInstance == true ? int.Parse(Text(e, "Instances") ?? "1") : 1;
            for (int i = 1; i <= instances; i++)
            {
                set.DsProductSetInstances.Add(new DsProductSetInstance
                {
                    Parent = set,
                    InstanceId = i.ToString(),
                    UiName = instances > 1 ? $"{set.UiName} ({i})" : set.UiName
                });
            }

            return set;
        }

        /// <summary>Attribute or child element text, null when absent.</summary>
        private static string Text(XElement e, string name) => e.Attribute(name)?.Value ?? e.Element(name)?.Value.Trim();

        private static bool Flag(XElement e, string name) => Text(e, name) is string s && XmlConvert.ToBoolean(s);

        private static string Required(XElement e, string name) =>
            Text(e, name) ?? throw new FormatException($"<{e.Name}> has no {name}.");

        private static string FullPath(string folder, string path) => path == null ? null : Path.GetFullPath(Path.Combine(folder, path));
    }
}
