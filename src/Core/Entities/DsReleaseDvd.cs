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

        private static DsReleaseDvdConfig ReadConfig(XElement r, string folder)
        {
            var c = new DsReleaseDvdConfig
            {
                ReleaseLabel = Text(r, "Label"),
                ReleaseUrl = Text(r, "Url"),
                ReleaseMappingName = Text(r, "MappingName"),
                DvdId = Text(r, "DvdId"),
                Version = Text(r, "Version"),
                DVDARPName = Text(r, "ArpName"),
                ItemNameSingular = Text(r, "ItemNameSingular"),
                ItemNamePlural = Text(r, "ItemNamePlural"),
                SelectionPageTitle = Text(r, "SelectionPageTitle"),
                UpdateSetup = Flag(r, "UpdateSetup"),
                PreRelease = Flag(r, "PreRelease"),
                SetupLock = Text(r, "SetupLock"),
                ResourcesFolder = Text(r, "ResourcesFolder") ?? "Resources",
                PreReleaseDisclaimer = Text(r, "PreReleaseDisclaimer"),
                DefaultTargetDir = Text(r, "DefaultTargetDir"),
                InstallationPathComment = Text(r, "InstallationPathComment") ?? string.Empty,
                ReleaseReferencePathComment = Text(r, "ReleaseReferencePathComment") ?? string.Empty,
                OnlyFixedTargetDirs = Flag(r, "OnlyFixedTargetDirs"),
                UnchangeableTargetDir = Flag(r, "UnchangeableTargetDir"),
                HelpPdfPath = FullPath(folder, Text(r, "HelpPdf")),
                HelpImagePath = FullPath(folder, Text(r, "HelpImage")),
                ConfigurationImagePath = FullPath(folder, Text(r, "ConfigurationImage")),
                SupportRequestUrl = Text(r, "SupportRequestUrl"),
                ProductSupportCenterUrl = Text(r, "ProductSupportCenterUrl"),
                KnowledgeBaseUrl = Text(r, "KnowledgeBaseUrl"),
                UpdatesPatchesUrl = Text(r, "UpdatesPatchesUrl"),
                VersionCompatibilityInformationUrl = Text(r, "VersionCompatibilityInformationUrl"),
                TrainingUrl = Text(r, "TrainingUrl"),
                InstallationManagerPath = Text(r, "InstallationManager"),
                ShowInstallationManagerCheckBox = Flag(r, "ShowInstallationManagerCheckBox"),
                RunSessionManagerDefault = Flag(r, "RunInstallationManagerDefault"),
                OverrideInstallationManagerCheckBoxDefault = Flag(r, "OverrideInstallationManagerCheckBoxDefault"),
                ShutdownAfterInstallation = Flag(r, "ShutdownAfterInstallation"),
                ShowEmptyReferenceHint = Flag(r, "ShowEmptyReferenceHint")
            };
            c.ReferencedReleases.AddRange(r.Elements("ReferencedRelease").Select(e => e.Value));
            c.SetupsToBeActivated.AddRange(r.Elements("SetupToBeActivated").Select(e => e.Value));
            c.DsEulaConfigurations.AddRange(r.Elements("Eula").Select(e => new DsEulaConfiguration
            {
                UniqueEulaName = Required(e, "Name"),
                // The page title names the EULA's step (Eula2.xaml#<title>); without one, the name does.
                DlgTitle = Text(e, "Title") ?? Text(e, "Name"),
                LoadFileName = Required(e, "File")
            }));
            foreach (XElement e in r.Elements("ProductSet"))
            {
                c.ProductSets.Add(ReadProductSet(e, folder));
            }

            return c;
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
