using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.FileSystem;
using torneTec.SetupGen.MasterSetup.Helper.LogFiles;
using torneTec.SetupGen.MasterSetup.Helper.ProgressHelper;
using torneTec.SetupGen.MasterSetup.Main.Session;
using Microsoft.Win32;
using torneTec.SetupGen.Helpers;
using WindowsHost;
using Xunit;
using static MasterSetup.Tests.DialogConnectorTests;

namespace MasterSetup.Tests
{
    [Collection("Session")]
    public class RunTests : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "RunTests_" + Guid.NewGuid().ToString("N"));
        private readonly DialogConnector _c = DialogConnector.Obj;
        private readonly List<ProgressState> _progress = new List<ProgressState>();
        private readonly string _stateFile = PackageInstaller.StateFile;
        private FinishStateEnum? _finished;
        private bool _waitForShutdown;

        public RunTests()
        {
            Directory.CreateDirectory(_temp);
            PackageInstaller.StateFile = Path.Combine(_temp, "products.txt");
            MsProgress.CurrentOverAllProgress = 0;
            _c.InstallationStepDescriptionChanged += OnProgress;
            _c.InstallationFinished += OnFinished;
            _c.InstallationWaitForShutdown += OnWaitForShutdown;
        }

        public void Dispose()
        {
            _c.InstallationStepDescriptionChanged -= OnProgress;
            _c.InstallationFinished -= OnFinished;
            _c.InstallationWaitForShutdown -= OnWaitForShutdown;
            foreach (DsProductSetInstance instance in _c.ProductSets.SelectMany(s => s.DsProductSetInstances))
                DsArpRegistry.RemoveInstance(instance);
            if (_c.DsReleaseDvdConfig != null)
                DsArpRegistry.RemoveRelease(_c.DsReleaseDvdConfig);
            PackageInstaller.StateFile = _stateFile;
            MsCmdLineStates.Parse(new string[0]);
            Directory.Delete(_temp, true);
        }

        private void OnProgress(object sender, ValueEventArgs e) => _progress.Add((ProgressState)e.Value);
        private void OnFinished(object sender, ValueEventArgs e) => _finished = (FinishStateEnum)e.Value;
        private void OnWaitForShutdown(object sender, EventArgs e) => _waitForShutdown = true;

        /// <summary>Chooses the sets as the Products page does and starts as the Summary page's Start does.</summary>
        private void Run(InstallStateEnum mode, string[] install, params string[] args)
        {
            Load(mode, args);
            _c.PromoteNewTargetDirToCore(Path.Combine(_temp, "Target"));
            _c.StartInstallationManager = false;
            foreach (string uiIdent in install)
                Instance(uiIdent).UiActionState = InstallationActionStateEnum.Install;
            _finished = null;
            _c.Start();
        }

        [Fact]
        public void InstallEndsSuccessfulAndTheNextStartSeesIt()
        {
            string progressFile = Path.Combine(_temp, "progress.txt");
            // App.OnInstallationStepDescriptionChanged with the ProgressFile switch
            _c.InstallationStepDescriptionChanged += (s, e) => ProgressLog.WriteProgressLogFile(progressFile, (ProgressState)e.Value);

            Run(InstallStateEnum.Install, new[] { "__Core_", "_Designer_2" });

            Assert.Equal(FinishStateEnum.Successful, _finished);
            Assert.True(File.Exists(Path.Combine(_temp, "Target", "Core", "bin", "Runtime.dll")));
            Assert.True(File.Exists(Path.Combine(_temp, "Target", OtherInstallations.InstallationMarkerFile)));
            Assert.Equal(new[] { 0, 333, 666, 1000 }, _progress.Select(p => p.StatusProgressValue));
            Assert.Equal("100%;torneTec Sample Release 2024;Finished", File.ReadAllLines(progressFile).Last());
            Assert.True(MasterSetupSession.Instance.SequenceStartedByUser);

            // Modify locks the set the installed Designer needs; the own folder is no other installation.
            Load(InstallStateEnum.Modify);
            Assert.Equal(InstallationActionStateEnum.LockedDependency, Instance("__Core_").UiActionState);
            Assert.False(OtherInstallations.FindDSInstallationInPath(Path.Combine(_temp, "Target")));

            Load(InstallStateEnum.Uninstall);
            Assert.True(Instance("__Core_").IsInstalled && Instance("_Designer_2").IsInstalled && !Instance("_Designer_").IsInstalled);
            Assert.Equal(InstallationActionStateEnum.Uninstall, Instance("_Designer_2").UiActionState);

            // Removing everything again leaves neither entries nor files.
            _c.Start();
            Assert.Equal(FinishStateEnum.Successful, _finished);
            Assert.True(MasterSetupSession.Instance.CanUninstallMasterSetupAtFinish);
            // App.OnExit
            MasterSetupSession.Instance.RemoveReleaseArp();
            MasterSetupSession.Instance.UninstallMasterSetup();
            Assert.False(Directory.Exists(Path.Combine(_temp, "Target")));
            Load(InstallStateEnum.Install);
            Assert.Equal(InstallStateEnum.Virgin, MasterSetupSession.Instance.InstallSession.DetectedState);
        }

        [Fact]
        public void AbortStopsBeforeTheNextStep()
        {
            // The user aborts while the first step runs (CloseButtonCommand).
            EventHandler<ValueEventArgs> abort = (s, e) => _c.InstallationAbort();
            _c.InstallationStepDescriptionChanged += abort;
            try
            {
                Run(InstallStateEnum.Install, new[] { "__Simulation_", "__Core_" });
            }
            finally
            {
                _c.InstallationStepDescriptionChanged -= abort;
            }

            // An aborted run ends with the wait for the shutdown alone.
            Assert.Null(_finished);
            Assert.Equal(FinishStateEnum.PartialEffective, _c.FinishState);
            Assert.True(_waitForShutdown && _c.InstallationAborted);
            Assert.True(Instance("__Core_").IsInstalled);
            Assert.False(Instance("__Simulation_").IsInstalled);
            Load(InstallStateEnum.Install);
            Assert.Equal(InstallStateEnum.ModifyIncomplete, MasterSetupSession.Instance.InstallSession.DetectedState);

            // The repair the Welcome page then offers, with the set the Products page forces, completes it.
            Load(InstallStateEnum.Repair);
            Instance("__Core_").UiActionState = InstallationActionStateEnum.Lockeddisabled;
            _c.Start();
            Assert.Equal(FinishStateEnum.Successful, _finished);
            Load(InstallStateEnum.Install);
            Assert.Equal(InstallStateEnum.Maintenance, MasterSetupSession.Instance.InstallSession.DetectedState);
        }

        [Theory]
        [InlineData(InstallationActionStateEnum.Install)]   // the Products page's toggle
        [InlineData(InstallationActionStateEnum.Uninstall)] // LoadPreSelectionCommand's index 5
        public void RepairPlacesTheFilesAgainAndKeepsTheSetInstalled(InstallationActionStateEnum mark)
        {
            string runtime = Path.Combine(_temp, "Target", "Core", "bin", "Runtime.dll");
            Run(InstallStateEnum.Install, new[] { "__Core_" });
            File.Delete(runtime);

            Load(InstallStateEnum.Repair);
            Instance("__Core_").UiActionState = mark;
            _c.Start();

            Assert.Equal(FinishStateEnum.Successful, _finished);
            Assert.True(File.Exists(runtime) && Instance("__Core_").IsInstalled);
        }

        /// <summary>A copy of the sample release to change.</summary>
        private string CopyRelease()
        {
            string release = Path.Combine(_temp, "Release");
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*", SearchOption.AllDirectories)
                         .Where(f => f.Contains("Packages") || f.Contains("Resources") || f.EndsWith(DsReleaseDvd.ConfigurationFileName)))
            {
                string target = Path.Combine(release, file.Substring(AppDomain.CurrentDomain.BaseDirectory.Length).TrimStart('/', '\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            return release;
        }

        [Theory]
        [InlineData(new[] { "__Simulation_" }, FinishStateEnum.FinishImpacted)]
        [InlineData(new[] { "__Simulation_", "__Core_" }, FinishStateEnum.PartialEffective)]
        public void AFailingPackageGivesItsFinishState(string[] install, FinishStateEnum expected)
        {
            string release = CopyRelease();
            File.Delete(Path.Combine(release, "Packages", "Solver.pkg"));

            int errors = DsErrorState.ErrorCount;
            Run(InstallStateEnum.Install, install, "/Dvdroot=" + release);

            Assert.Equal(expected, _finished);
            Assert.Equal(errors + 1, DsErrorState.ErrorCount); // exit code 2
            Assert.False(Instance("__Simulation_").IsInstalled);
            Assert.False(_waitForShutdown);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ARestartIsPromisedOnlyWhenTheSetupDoesIt(bool shutdownTicked)
        {
            string release = CopyRelease();
            File.AppendAllText(Path.Combine(release, "Packages", "Runtime.pkg"), Environment.NewLine + "!reboot");
            bool promised = false;
            EventHandler onReboot = (s, e) => promised = true;
            _c.UserWantsReboot += onReboot;
            try
            {
                Load(InstallStateEnum.Install, "/Dvdroot=" + release);
                _c.PromoteNewTargetDirToCore(Path.Combine(_temp, "Target"));
                // The Release page's check boxes: shut down after the installation, then the Installation Manager "after the reboot".
                _c.ShutdownAfterInstallation = shutdownTicked;
                _c.StartInstallationManager = shutdownTicked;
                Instance("__Core_").UiActionState = InstallationActionStateEnum.Install;
                _c.Start();

                Assert.Equal(FinishStateEnum.Successful, _finished);
                Assert.Equal(shutdownTicked, promised);
                Assert.Equal(shutdownTicked, _c.RebootSystemOnAppExit);
                // The pending restart, with the Installation Manager waiting for the next logon when the machine goes down.
                Assert.Equal(shutdownTicked ? 2 : 1, RebootRequired.CheckIsPreviousRebootRequiredEx());
                using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RebootRequired.RunOnceKey))
                    Assert.Equal(shutdownTicked, runOnce?.GetValue("torneTecInstallationManager") is string command && command.EndsWith("InstallationManager.exe\""));
            }
            finally
            {
                _c.UserWantsReboot -= onReboot;
                _c.ShutdownAfterInstallation = false;
                Registry.LocalMachine.CreateSubKey(RebootRequired.RunOnceKey).DeleteValue("torneTecInstallationManager", false);
                Machine.Reboot();
            }
        }

        [Fact]
        public void AnUnreadableRecordedFileRunsNothing()
        {
            int errors = DsErrorState.ErrorCount;
            // App's task: StartUp, MasterSetupMain, then Start for an unattended run.
            Load(InstallStateEnum.Install, "--install", "/Unattended", "/LoadFileName=" + Path.Combine(_temp, "missing.ini"));
            _c.Start();

            Assert.Equal(errors + 1, DsErrorState.ErrorCount); // exit code 2
            Assert.Null(_finished);
            Assert.False(File.Exists(PackageInstaller.StateFile));
            Assert.DoesNotContain(_c.ProductSets.SelectMany(s => s.DsProductSetInstances), i => i.IsInstalled);
        }
    }
}
