using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Main.Session;
using Xunit;

namespace MasterSetup.Tests
{
    [Collection("Session")]
    public class DialogConnectorTests : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "DialogConnectorTests_" + Guid.NewGuid().ToString("N"));
        private readonly DialogConnector _c = DialogConnector.Obj;

        /// <summary>Loads the release through the session as App's task does, then picks the mode as the Welcome buttons do.</summary>
        internal static DialogConnector Load(InstallStateEnum mode, params string[] args)
        {
            MasterSetupSession.AutoResetEvent.Set();
            Assert.True(MasterSetupSession.Instance.StartUp(args) >= 0);
            Assert.True(MasterSetupSession.Instance.MasterSetupMain());
            DialogConnector.Obj.RunMode = mode;
            return DialogConnector.Obj;
        }

        /// <summary>The instance behind a Products page button Uid: "__Core_" set button, "_Designer_2" instance button.</summary>
        internal static DsProductSetInstance Instance(string uid) => DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(uid);

        public DialogConnectorTests()
        {
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            _c.UseRecordedDataRunIm = false;
            MsCmdLineStates.Parse(new string[0]);
            Directory.Delete(_temp, true);
        }

        [Theory]
        [InlineData(InstallStateEnum.Install, "", "Welcome,Eula,Third-party licences,Path,Select the product sets,Information,Summary,Install,Finish")]
        [InlineData(InstallStateEnum.Install, "/Configonly", "Welcome,Eula,Third-party licences,Path,Select the product sets,Information,Summary,Finish")]
        [InlineData(InstallStateEnum.Modify, "", "Welcome,Eula,Third-party licences,Select the product sets,Information,Summary,Install,Finish")]
        [InlineData(InstallStateEnum.Repair, "", "Welcome,Select the product sets,Summary,Install,Finish")]
        [InlineData(InstallStateEnum.Uninstall, "", "Welcome,Summary,Install,Finish")]
        public void StepsFollowTheRunModeAndCommandLine(InstallStateEnum mode, string arg, string steps)
        {
            Load(mode, arg.Length > 0 ? new[] { arg } : new string[0]).UpdateNavigationConfiguration(true);

            Assert.Equal(steps.Split(','), _c.BuildSteps().Select(s => s.Key));
            Assert.Equal(steps.Contains("Third"), _c.BuildSteps().Any(s => s.Value == "/Content/Rls/Eula2.xaml#Third-party licences"));
        }

        [Fact]
        public void DependenciesOfASelectedSetStayRequired()
        {
            Load(InstallStateEnum.Install);

            Assert.Equal(new[] { "_Core_" }, _c.GetProductSetDependency("Designer").Select(i => i.UiIdent));
            Assert.Empty(_c.GetProductSetDependency("Core"));
            Assert.False(_c.HasProductSetDependencyInstall("Core"));
            Instance("_Designer_2").UiActionState = InstallationActionStateEnum.Install;
            Assert.True(_c.HasProductSetDependencyInstall("Core"));
            Assert.False(_c.HasProductSetDependencyInstall("Simulation"));
        }

        [Theory]
        [InlineData("solver", "Simulation:2")]
        [InlineData("CORE", "Core:1,Designer:1,Simulation:1")]
        [InlineData("nothing such", "")]
        public void SearchCountsTheHitsPerSet(string term, string hits)
        {
            Load(InstallStateEnum.Install);

            DsProductSetCollection result = _c.GetProductSetDetailsSearchResult(term);

            Assert.Equal(hits, string.Join(",", result.Select(s => s.UniqueProductSetName + ":" + s.UiSearchCount)));
        }

        [Fact]
        public void FoldersWithDataBlockTheSetsToBeInstalled()
        {
            Load(InstallStateEnum.Install);
            Assert.True(_c.PromoteNewTargetDirToCore(_temp));
            Directory.CreateDirectory(Path.Combine(_temp, "Designer"));
            File.WriteAllText(Path.Combine(_temp, "Designer", "old.dll"), "x");
            Directory.CreateDirectory(Path.Combine(_temp, "Simulation"));
            Instance("_Designer_").UiActionState = InstallationActionStateEnum.Install;
            Instance("__Simulation_").UiActionState = InstallationActionStateEnum.Install;

            var blocked = _c.FindBlockedPathsBySelection(_c.ProductSets);

            Assert.Equal(new[] { "Designer" }, blocked.Keys);
            Assert.Equal(new[] { Path.Combine(_temp, "Designer") }, blocked["Designer"]);
        }

        [Fact]
        public void DiskSpaceCountsTheSelectionOnItsVolume()
        {
            Load(InstallStateEnum.Install);
            Instance("__Core_").UiActionState = InstallationActionStateEnum.Required;
            Instance("_Designer_").UiActionState = InstallationActionStateEnum.Install;
            Instance("_Designer_2").UiActionState = InstallationActionStateEnum.Install;

            var items = _c.GetDiskSpace(_temp);

            DiskSpaceItem item = items.Single(i => i.Volume == Path.GetPathRoot(_temp));
            Assert.Equal(50L + 10 + 2 * 100, item.Required / 1048576);
            Assert.True(item.IsRequired && item.Total > 0 && item.Used > 0);
            Assert.Equal(item.Required > item.Total - item.Used, item.Error);
        }

        [Fact]
        public void VersionAndLockChecksReadAddRemovePrograms()
        {
            Load(InstallStateEnum.Install);
            string[] keys = { "DialogConnectorTests_Newer", "DialogConnectorTests_Equal", "DialogConnectorTests_Older", "DialogConnectorTests_Beta" };
            try
            {
                Arp(keys[0], "Sample Release 2025", "25.0.0", "SampleRelease");
                Arp(keys[1], "Sample Release 2024 DE", "24.1.0", "SampleRelease");
                Arp(keys[2], "Sample Release 2023", "23.2.0", "SampleRelease");
                Arp(keys[3], "torneTec Sample Beta 3", "0.9", null);

                Assert.Equal("Sample Release 2025 25.0.0", _c.FindNewerVersions());
                Assert.Equal("25.0.0", _c.FindNewerGrVersion());
                Assert.Equal("Sample Release 2024 DE 24.1.0", _c.FindEqualVersions());
                Assert.Equal("23.2.0", _c.FindOlderGrVersion());
                Assert.Equal(new[] { "torneTec Sample Beta 3 0.9" }, _c.FindSetupLocks());
            }
            finally
            {
                foreach (string key in keys)
                    Registry.LocalMachine.DeleteSubKeyTree(DsArpRegistry.UninstallKey + "\\" + key, false);
            }

            Assert.Equal(string.Empty, _c.FindNewerVersions());
            Assert.Empty(_c.FindSetupLocks());
        }

        private static void Arp(string key, string name, string version, string mapping)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(DsArpRegistry.UninstallKey + "\\" + key))
            {
                k.SetValue("DisplayName", name);
                k.SetValue("DisplayVersion", version);
                if (mapping != null) k.SetValue("MappingName", mapping);
            }
        }

        [Fact]
        public void SummaryListsWhatTheRunWillDo()
        {
            // Products page: Designer (2) selected, its dependency marked Required; Simulation refers to referenced release 1.
            Load(InstallStateEnum.Install);
            Instance("_Designer_2").UiActionState = InstallationActionStateEnum.Install;
            Instance("__Core_").UiActionState = InstallationActionStateEnum.Required;
            Instance("__Simulation_").UiActionState = InstallationActionStateEnum.Install;
            Assert.Equal(new[] { "[b]To be installed[/b]", "[i]Core components[/i]", "[i]Designer (2)[/i]", "[i]Simulation[/i][p]1[/p]" },
                _c.Summary.Split(new[] { Environment.NewLine }, StringSplitOptions.None));

            // Modify: the installed Simulation removed, a further Designer instance added.
            var installed = new[] { "__Core_", "_Designer_", "__Simulation_" }.Select(Instance).ToList();
            try
            {
                installed.ForEach(i => DsArpRegistry.WriteInstance(i, "24.1.0", _temp));
                Load(InstallStateEnum.Modify);
                Instance("__Simulation_").UiActionState = InstallationActionStateEnum.Remove;
                Instance("_Designer_2").UiActionState = InstallationActionStateEnum.Install;

                Assert.Equal(new[] { "[b]To be installed[/b]", "[i]Designer (2)[/i]", "[b]To be removed[/b]", "[i]Simulation[/i][p]1[/p]" },
                    _c.Summary.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            }
            finally
            {
                installed.ForEach(DsArpRegistry.RemoveInstance);
            }
        }

        [Fact]
        public void EulaAcceptanceIsKeptUntilReset()
        {
            Load(InstallStateEnum.Install);
            // NextButtonCommand's "#EULA2#ThirdParty_EULA" branch.
            _c.DsEulaConfigurationsDvdConfig.First(e => e.UniqueEulaName == "ThirdParty_EULA").EulaAccepted = true;

            Assert.True(_c.ReadEulaAcceptedStateFromEntities("ThirdParty_EULA"));
            Assert.False(_c.ReadEulaAcceptedStateFromEntities("torneTec_EULA"));
            _c.ResetEulaEulaAcceptedStates();
            Assert.False(_c.ReadEulaAcceptedStateFromEntities("ThirdParty_EULA"));
        }

        [Fact]
        public void ConfigOnlyIniIsReadBackThroughLoadFileName()
        {
            string ini = Path.Combine(_temp, "recorded.ini");
            Load(InstallStateEnum.Install, "/Configonly");
            Instance("_Designer_2").UiActionState = InstallationActionStateEnum.Install;
            _c.GlobalInstallationPath = Path.Combine(_temp, "Target");
            _c.StartInstallationManager = false;
            _c.ShutdownAfterInstallation = true;
            // ConfigOnlyCommand
            Assert.True(_c.SaveDataToCore());
            Assert.True(MasterSetupSession.Instance.WriteMasterSetupUnattendedIniFile(ini));

            Load(InstallStateEnum.Install, "/LoadFileName=" + ini);
            Assert.Equal(InstallationActionStateEnum.DoNotInstall, Instance("_Designer_2").UiActionState);
            // Welcome.OnNavigatedFrom, then the Release page's reset of its Installation Manager check box
            _c.SelectProductsByUnattendedData();
            _c.UseRecordedDataRunIm = true;
            _c.StartInstallationManager = true;

            Assert.Equal(InstallationActionStateEnum.Install, Instance("_Designer_2").UiActionState);
            Assert.Equal(InstallationActionStateEnum.DoNotInstall, Instance("_Designer_").UiActionState);
            Assert.Equal(Path.Combine(_temp, "Target"), _c.GlobalInstallationPath);
            Assert.False(_c.StartInstallationManager);
            Assert.True(_c.ShutdownAfterInstallation);
        }
    }
}
