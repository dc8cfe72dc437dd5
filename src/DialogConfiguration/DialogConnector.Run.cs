using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using torneTec.SetupGen.Helpers;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.FileSystem;
using torneTec.SetupGen.MasterSetup.Helper.ProgressHelper;
using torneTec.SetupGen.MasterSetup.Main.Session;
using WindowsHost;

namespace torneTec.SetupGen.MasterSetup.DialogConfiguration
{
    public partial class DialogConnector
    {
        private enum PackageAction { Install, Repair, Remove }

        private readonly object _runLock = new object();
        private volatile bool _abortRequested;
        private volatile bool _running;
        private bool _rebootRequested;

        /// <summary>Value: bool, true while the running step cannot be stopped. Raised on the run's thread.</summary>
        public event EventHandler<ValueEventArgs> DisableAbort;
        /// <summary>Value: ProgressState. Raised on the run's thread.</summary>
        public event EventHandler<ValueEventArgs> InstallationStepDescriptionChanged;
        /// <summary>Value: FinishStateEnum. Raised on the run's thread.</summary>
        public event EventHandler<ValueEventArgs> InstallationFinished;
        /// <summary>The run stopped after an abort; raised on the UI thread.</summary>
        public event EventHandler InstallationWaitForShutdown;
        /// <summary>A package asked for a restart, which the setup does on exit (RebootSystemOnAppExit). Raised on the run's thread.</summary>
        public event EventHandler UserWantsReboot;

        public bool InstallationStarted { get; private set; }
        public bool InstallationAborted { get; private set; }
        public FinishStateEnum FinishState { get; set; }

        /// <summary>A package asked for a restart and the user left the machine to the setup.</summary>
        public bool RebootSystemOnAppExit => _rebootRequested && ShutdownAfterInstallation;

        /// <summary>
        /// Runs the chosen actions: on a thread of its own when called on the UI thread, else on
        /// the calling thread (the unattended run waits for its end).
        /// </summary>
        public void Start()
        {
            lock (_runLock)
            {
                if (_running) return;
                InstallationStarted = true;
                InstallationAborted = false;
                _abortRequested = false;
                _rebootRequested = false;
                _running = true;
            }

            if (MsCmdLineStates.Unattended && !PrepareUnattendedRun())
            {
                _running = false;
                return;
            }

            Core.SequenceStartedByUser = true;
            if (HasUi && Thread.CurrentThread == _uiThread)
                new Thread(RunGuarded) { IsBackground = true, Name = "Installation" }.Start();
            else
                RunGuarded();
        }

        private void RunGuarded()
        {
            try
            {
                Run();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogErrorException(ex);
                FinishState = FinishStateEnum.FinishImpacted;
                InstallationFinished?.Invoke(this, new ValueEventArgs(FinishState));
            }
            finally
            {
                _running = false;
            }
        }

        /// <summary>Stops the run before its next step; without a run it asks for the shutdown at once.</summary>
        public void InstallationAbort()
        {
            Logger.Instance.LogInfoMessage("Installation abort requested.");
            InstallationAborted = true;
            _abortRequested = true;
            if (!_running)
                OnUiThread(() => InstallationWaitForShutdown?.Invoke(this, EventArgs.Empty), true);
        }

        private void Run()
        {
            var steps = ProductSets.SelectMany(s => s.DsProductSetInstances)
                .Select(i => new { Instance = i, Action = ActionOf(i, i.IsInstalled) })
                .Where(s => s.Action != null)
                .OrderBy(s => s.Action == PackageAction.Remove ? 0 : s.Action == PackageAction.Install ? 1 : 2)
                .ThenBy(s => s.Action == PackageAction.Remove ? NeededBy(s.Instance.Parent) : -NeededBy(s.Instance.Parent))
                .ToList();
            int total = Math.Max(1, steps.Sum(s => s.Instance.Parent.Products.Count));
            int done = 0, succeeded = 0, failed = 0;
            DsReleaseDvdConfig config = Config;
            Logger.Instance.LogInfoMessage($"Run '{RunMode}' started with {steps.Count} steps.");
            DsArpRegistry.WriteRelease(config, UninstallString, RunMode.ToString());
            // The run can be aborted between its steps (the unattended tray item waits for this).
            RaiseDisableAbort(false);

            foreach (var step in steps)
            {
                if (_abortRequested) break;
                // A removal is not stopped halfway.
                bool unstoppable = step.Action == PackageAction.Remove;
                if (unstoppable) RaiseDisableAbort(true);
                bool ok = true;
                var products = step.Action == PackageAction.Remove
                    ? step.Instance.Parent.Products.AsEnumerable().Reverse().ToList() : step.Instance.Parent.Products;
                foreach (DsProduct product in products)
                {
                    RaiseProgress(done, total, step.Instance.UiName, $"{step.Action} {product.Name} {product.Version}".Trim());
                    PackageResult result = RunPackage(step.Action.Value, product, step.Instance);
                    done++;
                    Logger.Instance.LogInfoMessage($"{step.Action} {product.Name} ({step.Instance.UiIdent}): {result.ExitCode} {result.Message}");
                    _rebootRequested |= result.RestartRequired;

                    ok &= result.Succeeded;
                }

                if (ok)
                {
                    succeeded++;
                    if (step.Action == PackageAction.Remove)
                        DsArpRegistry.RemoveInstance(step.Instance);
                    else
                        DsArpRegistry.WriteInstance(step.Instance, config.Version, GlobalInstallationPath);
                }
                else
                {
                    failed++;
                }

                if (unstoppable) RaiseDisableAbort(false);
            }

            RaiseDisableAbort(true);
            bool complete = !_abortRequested && failed == 0;
            // A failed step is an error of the run (exit code 2).
            if (failed > 0)
                DsErrorState.IncrementErrorCount();
            FinishRegistration(config, complete);
            // A restart a package asked for replaces the shutdown (RebootSystemOnAppExit).
            Core.CanShutDownMachineAtFinish = ShutdownAfterInstallation && !_abortRequested && !_rebootRequested;
            FinishState = complete ? FinishStateEnum.Successful : succeeded > 0 ? FinishStateEnum.PartialEffective : FinishStateEnum.FinishImpacted;
            Session?.SetDefaultActionStates(RunMode);
            if (!_abortRequested)
            {
                RaiseProgress(total, total, ReleaseLabel, "Finished");
                if (StartInstallationManager && FinishState != FinishStateEnum.FinishImpacted)
                    StartInstallationManagerProgram(config);
            }

            RaiseDisableAbort(false);
            _running = false;
            Logger.Instance.LogInfoMessage($"Run '{RunMode}' finished: {FinishState}.");
            if (_abortRequested)
            {
                OnUiThread(() => InstallationWaitForShutdown?.Invoke(this, EventArgs.Empty), true);
                return;
            }

            InstallationFinished?.Invoke(this, new ValueEventArgs(FinishState));
            // Raised once the finish page, which shows the restart line, is there.
            if (RebootSystemOnAppExit)
                UserWantsReboot?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>What the instance's action state asks of the packages (installed or not as given), null for nothing.</summary>
        private PackageAction? ActionOf(DsProductSetInstance instance, bool installed)
        {
            switch (instance.UiActionState)
            {
                case InstallationActionStateEnum.Install:
                case InstallationActionStateEnum.Required:
                case InstallationActionStateEnum.ModifyLocked:
                    // In Repair mode the Products page marks an installed instance with this item.
                    return RunMode == InstallStateEnum.Repair && installed ? PackageAction.Repair : PackageAction.Install;
                case InstallationActionStateEnum.Repair:
                    return installed ? PackageAction.Repair : PackageAction.Install;
                case InstallationActionStateEnum.Uninstall:
                    // The same combo item repairs in Repair mode (LoadPreSelectionCommand's index 5).
                    if (RunMode == InstallStateEnum.Repair)
                        return installed ? PackageAction.Repair : (PackageAction?)null;
                    return installed ? PackageAction.Remove : (PackageAction?)null;
                case InstallationActionStateEnum.Lockeddisabled:
                    // Forced: the Products page selects every set after an aborted run.
                    if (!installed) return null;
                    return RunMode == InstallStateEnum.Repair ? PackageAction.Repair
                        : RunMode == InstallStateEnum.Uninstall ? PackageAction.Remove : (PackageAction?)null;
                case InstallationActionStateEnum.ModifyUninstall:
                    return installed ? PackageAction.Remove : (PackageAction?)null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// What the run will do, as the Summary page reads it: a [b] heading per action, then an [i] line per
        /// instance with that action, with [p]N[/p] when its set refers to referenced release N. In config-only
        /// it is what the recorded selection will ask of the machine that runs it.
        /// </summary>
        public string Summary
        {
            get
            {
                var lines = new List<string>();
                foreach (var action in ProductSets.SelectMany(s => s.DsProductSetInstances)
                             .GroupBy(i => ActionOf(i, MsCmdLineStates.Configonly || i.IsInstalled)).Where(g => g.Key != null).OrderBy(g => g.Key))
                {
                    lines.Add(action.Key == PackageAction.Install ? "[b]To be installed[/b]"
                        : action.Key == PackageAction.Repair ? "[b]To be repaired[/b]" : "[b]To be removed[/b]");
                    foreach (DsProductSetInstance instance in action)
                    {
                        int release = ReferencedReleases.IndexOf(instance.Parent.ReferencedRelease) + 1;
                        lines.Add($"[i]{instance.UiName}[/i]" + (release > 0 ? $"[p]{release}[/p]" : string.Empty));
                    }
                }

                return string.Join(Environment.NewLine, lines);
            }
        }

        /// <summary>How many sets need the set: those are installed first and removed last.</summary>
        private int NeededBy(DsProductSet set) => ProductSets.Count(s => RequiredSets(s.UniqueProductSetName).Contains(set));

        private PackageResult RunPackage(PackageAction action, DsProduct product, DsProductSetInstance instance)
        {
            string package = string.IsNullOrEmpty(product.Package) ? null : Path.Combine(ReleaseFolder, product.Package);
            try
            {
                switch (action)
                {
                    case PackageAction.Remove:
                        return PackageInstaller.Remove(product.Name, instance.InstanceId);
                    case PackageAction.Repair:
                        return PackageInstaller.Repair(package ?? string.Empty, product.Name, instance.InstanceId);
                    default:
                        return PackageInstaller.Install(package ?? string.Empty, product.Name, instance.InstanceId, ProductFolder(product, GlobalInstallationPath, instance.InstanceId));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new PackageResult(PackageResult.Fatal, ex.Message);
            }
        }

        private void RaiseProgress(int done, int total, string setupName, string action)
        {
            int value = done * 1000 / total;
            if (value > MsProgress.CurrentOverAllProgress)
                MsProgress.CurrentOverAllProgress = value;
            InstallationStepDescriptionChanged?.Invoke(this, new ValueEventArgs(new ProgressState
            {
                StatusSetupNameText = setupName,
                StatusActionText = action,
                StatusProgressValue = value,
                StatusPercentText = (value / 10).ToString()
            }));
        }

        private void RaiseDisableAbort(bool disable) => DisableAbort?.Invoke(this, new ValueEventArgs(disable));

        /// <summary>The release's entry and the folder's marker follow what is installed now.</summary>
        private void FinishRegistration(DsReleaseDvdConfig config, bool complete)
        {
            bool anyInstalled = ProductSets.Any(s => s.DsProductSetInstances.Any(i => i.IsInstalled));
            string marker = Path.Combine(GlobalInstallationPath, OtherInstallations.InstallationMarkerFile);
            try
            {
                if (anyInstalled)
                {
                    Directory.CreateDirectory(GlobalInstallationPath);
                    File.WriteAllText(marker, $"{config.ReleaseLabel}{Environment.NewLine}{config.DvdId}{Environment.NewLine}{config.Version}{Environment.NewLine}");
                }
                else if (File.Exists(marker))
                {
                    File.Delete(marker);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Instance.LogWarningMessage($"Installation marker '{marker}': {ex.Message}");
            }

            // With nothing installed, App removes the release's entry at the end (RemoveReleaseArp).
            Core.CanUninstallMasterSetupAtFinish = !anyInstalled;
            if (anyInstalled)
                DsArpRegistry.WriteRelease(config, UninstallString, complete ? null : RunMode.ToString());
        }

        private string UninstallString => $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "torneTec.MasterSetup.exe")}\" --uninstall";

        private void StartInstallationManagerProgram(DsReleaseDvdConfig config)
        {
            if (string.IsNullOrEmpty(config.InstallationManagerPath)) return;
            string program = Path.Combine(GlobalInstallationPath, config.InstallationManagerPath);
            if (!File.Exists(program))
            {
                Logger.Instance.LogWarningMessage($"Installation Manager '{program}' not found.");
                return;
            }

            // With the shutdown box ticked it starts at the next logon, once the machine was down.
            if (ShutdownAfterInstallation)
            {
                using (RegistryKey runOnce = Registry.LocalMachine.CreateSubKey(RebootRequired.RunOnceKey))
                    runOnce.SetValue("torneTecInstallationManager", $"\"{program}\"");
                return;
            }

            try
            {
                Process.Start(program);
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException)
            {
                Logger.Instance.LogWarningMessage($"Installation Manager '{program}' not started: {ex.Message}");
            }
        }
    }
}
