using System;
using System.IO;
using System.Linq;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Main.Session;
using Xunit;

namespace MasterSetup.Tests
{
    [Collection("Session")]
    public class StartTests
    {
        private static MasterSetupSession Start(params string[] args)
        {
            MasterSetupSession session = MasterSetupSession.Instance;
            // MainWindow sets it once it listens.
            MasterSetupSession.AutoResetEvent.Set();
            Assert.Equal(0, session.StartUp(args));
            Assert.True(session.MasterSetupMain());
            return session;
        }

        [Fact]
        public void LoadsTheSampleReleaseAsAppDoes()
        {
            bool parsed = false, loaded = false;
            MasterSetupSession session = MasterSetupSession.Instance;
            EventHandler onParsed = (s, e) => parsed = true, onLoaded = (s, e) => loaded = true;
            session.CommandLineParsed += onParsed;
            session.InstallSessionLoaded += onLoaded;
            Start();
            session.TriggerRaiseInstallSessionLoaded();
            session.CommandLineParsed -= onParsed;
            session.InstallSessionLoaded -= onLoaded;

            Assert.True(parsed && loaded && session.IsInitialized && session.InstallSession.Ready);
            Assert.Equal(InstallStateEnum.Virgin, session.RunMode);
            DsReleaseDvdConfig config = session.InstallSession.DsReleaseDvd.DsReleaseDvDConfig;
            Assert.Equal(new[] { "Core", "Designer", "Simulation" }, config.ProductSets.Select(s => s.UniqueProductSetName));
            DsProductSet designer = config.ProductSets[1];
            Assert.Equal(new[] { "_Designer_", "_Designer_2", "_Designer_3" }, designer.DsProductSetInstances.Select(i => i.UiIdent));
            Assert.True(designer.MultiInstance == true);
            Assert.Equal(new[] { "Core" }, designer.ProductSetDependencies);
            Assert.All(config.ProductSets.SelectMany(s => s.DsProductSetInstances), i => Assert.Equal(InstallationActionStateEnum.DoNotInstall, i.UiActionDefaultState));
            Assert.Equal("Runtime 24.1.0" + Environment.NewLine + "Licensing 24.1.0", config.ProductSets[0].GetProductList());
            // The details pane shows the image of a set that has one and hides it for the others.
            Assert.True(designer.UiImagePath.IsFile && File.Exists(designer.UiImagePath.LocalPath));
            Assert.True(config.ProductSets[0].UiImagePath.IsFile && !File.Exists(config.ProductSets[0].UiImagePath.LocalPath));
            Assert.Equal(new[] { "torneTec_EULA", "ThirdParty_EULA" }, config.DsEulaConfigurations.Select(e => e.UniqueEulaName));
            string resources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, config.ResourcesFolder);
            Assert.All(config.DsEulaConfigurations.Select(e => e.LoadFileName).Concat(new[] { config.PreReleaseDisclaimer, "Readme.rtf" }),
                f => Assert.True(File.Exists(Path.Combine(resources, f)), f));
        }

        [Theory]
        [InlineData(null, InstallStateEnum.Install, InstallStateEnum.Maintenance, InstallationActionStateEnum.Installed)]
        [InlineData(null, InstallStateEnum.Modify, InstallStateEnum.Maintenance, InstallationActionStateEnum.Leave)]
        [InlineData(null, InstallStateEnum.Uninstall, InstallStateEnum.Maintenance, InstallationActionStateEnum.Uninstall)]
        [InlineData("Modify", InstallStateEnum.Repair, InstallStateEnum.ModifyIncomplete, InstallationActionStateEnum.Installed)]
        [InlineData("Uninstall", InstallStateEnum.Uninstall, InstallStateEnum.UninstallIncomplete, InstallationActionStateEnum.Uninstall)]
        public void InstallStateComesFromAddRemovePrograms(string runState, InstallStateEnum runMode, InstallStateEnum detected, InstallationActionStateEnum defaultState)
        {
            MasterSetupSession session = Start();
            DsReleaseDvdConfig config = session.InstallSession.DsReleaseDvd.DsReleaseDvDConfig;
            DsProductSetInstance designer2 = session.InstallSession.ProductSets[1].DsProductSetInstances[1];
            try
            {
                DsArpRegistry.WriteInstance(designer2, "24.1.0", "C:\\torneTec");
                DsArpRegistry.WriteRelease(config, "setup.exe", runState);
                Assert.True(session.MasterSetupMain());
                session.InstallSession.SetDefaultActionStates(runMode);

                Assert.Equal(detected, session.RunMode);
                Assert.True(designer2.IsInstalled);
                Assert.Equal(defaultState, designer2.UiActionDefaultState);
                Assert.Equal(InstallationActionStateEnum.DoNotInstall, session.InstallSession.ProductSets[0].DsProductSetInstances[0].UiActionDefaultState);
            }
            finally
            {
                DsArpRegistry.RemoveInstance(designer2);
                session.RemoveReleaseArp();
            }

            Assert.True(session.MasterSetupMain());
            Assert.Equal(InstallStateEnum.Virgin, session.RunMode);
        }

        [Fact]
        public void OmittedCommentsReadAsEmptyText()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, DsReleaseDvd.ConfigurationFileName), "<Release />");
            DsReleaseDvdConfig config = Start("/Dvdroot=" + folder).InstallSession.DsReleaseDvd.DsReleaseDvDConfig;
            Directory.Delete(folder, true);

            // The Summary page adds both as text.
            Assert.Equal(string.Empty, config.InstallationPathComment);
            Assert.Equal(string.Empty, config.ReleaseReferencePathComment);
        }

        [Theory]
        [InlineData(null, "was not found")]
        [InlineData("<Release><ProductSet Name=\"A\">", "cannot be read")]
        [InlineData("<Release><ProductSet Name=\"A\"><Dependency>B</Dependency></ProductSet></Release>", "'B' names no product set")]
        public void StartUpFailsOnMissingOrBrokenConfiguration(string content, string error)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            if (content != null)
            {
                File.WriteAllText(Path.Combine(folder, DsReleaseDvd.ConfigurationFileName), content);
            }

            bool cancelled = false;
            EventHandler onCancelled = (s, e) => cancelled = true;
            MasterSetupSession.Instance.InstallSessionLoadCancelled += onCancelled;
            MasterSetupSession.AutoResetEvent.Set();
            int result = MasterSetupSession.Instance.StartUp(new[] { "/Dvdroot=" + folder });
            MasterSetupSession.Instance.InstallSessionLoadCancelled -= onCancelled;
            Directory.Delete(folder, true);

            Assert.True(result < 0 && cancelled);
            Assert.Contains(error, DsErrorState.Message);
        }
    }
}
