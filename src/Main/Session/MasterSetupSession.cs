using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using torneTec.SetupGen.Helpers;
using torneTec.SetupGen.Helpers.Processes;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Interfaces;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Helper.Errors;

namespace torneTec.SetupGen.MasterSetup.Main.Session
{
    /// <summary>
    /// The setup session: command line, release, install state and what the run needs to finish.
    /// </summary>
    public class MasterSetupSession : IMasterSetupSession
    {
        private static readonly Lazy<MasterSetupSession> _instance = new Lazy<MasterSetupSession>(() => new MasterSetupSession());

        private MasterSetupSession()
        {
            // A run started by another master setup shares its parent's machine and is not exclusive.
            IsExclusive = DsParentProcess.CurrentParentProcess?.ProcessName.Contains("torneTec.MasterSetup") != true;
        }

        public static MasterSetupSession Instance => _instance.Value;

        /// <summary>Set once the main window listens; StartUp waits on it before it raises CommandLineParsed.</summary>
        public static AutoResetEvent AutoResetEvent { get; } = new AutoResetEvent(false);

        public event EventHandler CommandLineParsed;
        public event EventHandler InstallSessionLoaded;
        public event EventHandler InstallSessionLoadCancelled;

        public bool IsExclusive { get; }
        /// <summary>The release is loaded and its install state detected.</summary>
        public bool IsInitialized { get; private set; }
        public InstallSession InstallSession { get; private set; }
        public Dictionary<string, PreSelectionReason> PreSelectedProductSets { get; } = new Dictionary<string, PreSelectionReason>();

        #region State of the run (kept by DialogConnector)
        public InstallStateEnum RunMode { get; set; }
        public string TargetPath { get; set; }
        public bool StartInstallationManager { get; set; }
        public bool ShutdownAfterInstallation { get; set; }
        public bool SequenceStartedByUser { get; set; }
        public bool CanUninstallMasterSetupAtFinish { get; set; }
        public bool CanShutDownMachineAtFinish { get; set; }
        #endregion

        public int StartUp() => StartUp(Environment.GetCommandLineArgs().Skip(1));

        /// <summary>Parses the command line and loads the release; below 0 on error.</summary>
        public int StartUp(IEnumerable<string> args)
        {
            InstallSession = null;
            IsInitialized = false;
            string error = MsCmdLineStates.Parse(args);
            if (error != null)
            {
                return Fail(error, -1);
            }

            AutoResetEvent.WaitOne();
            CommandLineParsed?.Invoke(this, EventArgs.Empty);
            string folder = MsCmdLineStates.Dvdroot ?? AppDomain.CurrentDomain.BaseDirectory;
            Logger.Instance.LogInfoMessage("Release folder: " + folder);
            DsReleaseDvd releaseDvd = DsReleaseDvd.Load(folder, out error);
            if (releaseDvd == null)
            {
                return Fail(error, -2);
            }

            InstallSession = new InstallSession(releaseDvd);
            DsReleaseDvdConfig config = releaseDvd.DsReleaseDvDConfig;
            TargetPath = config.DefaultTargetDir;
            StartInstallationManager = config.RunSessionManagerDefault;
            ShutdownAfterInstallation = config.ShutdownAfterInstallation;
            return 0;
        }

        /// <summary>Detects the install state and the update preselection; false on error.</summary>
        public bool MasterSetupMain()
        {
            try
            {
                InstallSession.DetectInstallStates(MsCmdLineStates.Configonly);
                RunMode = InstallSession.DetectedState;
                PreSelectedProductSets.Clear();
                DsReleaseDvdConfig config = InstallSession.DsReleaseDvd.DsReleaseDvDConfig;
                if (config.UpdateSetup)
                {
                    foreach (DsProductSet set in InstallSession.ProductSets.Where(s => s.DsProductSetInstances.Any(i => i.IsInstalled)))
                    {
                        if (set.NotOnMedia)
                        {
                            PreSelectedProductSets[set.UniqueProductSetName] = PreSelectionReason.NotOnMedia;
                        }
                        else if (set.DsProductSetInstances.Any(i => i.IsInstalled && InstallSession.CompareVersions(i.InstalledVersion, config.Version) < 0))
                        {
                            PreSelectedProductSets[set.UniqueProductSetName] = PreSelectionReason.PreSelectedByOutdated;
                        }
                    }
                }

                Logger.Instance.LogInfoMessage($"Install state: {RunMode}");
                IsInitialized = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogErrorException(ex);
                Fail("The install state cannot be read: " + ex.Message, -3);
                return false;
            }
        }

        public void TriggerRaiseInstallSessionLoaded()
        {
            InstallSessionLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>True when an earlier installation left a restart pending and the switch does not ignore it.</summary>
        public bool EvaluatePendingRestart()
        {
            return !MsCmdLineStates.Ignorependingreboot && RebootRequired.CheckIsPreviousRebootRequiredEx() != 0;
        }

        /// <summary>Writes the selection, target path and post-install flags as unattended ini.</summary>
        public bool WriteMasterSetupUnattendedIniFile(string fileName)
        {
            var ini = new UnattendedIni
            {
                RunMode = RunMode,
                TargetPath = TargetPath,
                StartInstallationManager = StartInstallationManager,
                ShutdownAfterInstallation = ShutdownAfterInstallation
            };
            foreach (DsProductSetInstance instance in InstallSession.ProductSets.SelectMany(s => s.DsProductSetInstances)
                         .Where(i => i.UiActionState != InstallationActionStateEnum.DoNotInstall))
            {
                ini.Selection[instance.UiIdent] = instance.UiActionState;
            }

            try
            {
                ini.Write(fileName);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Instance.LogErrorMessage($"Unattended file '{fileName}' cannot be written: {ex.Message}");
                return false;
            }
        }

        /// <summary>Reads the unattended ini given by LoadFileName.</summary>
        public UnattendedIni ReadMasterSetupUnattendedIniFile(string fileName) => UnattendedIni.Read(fileName);

        /// <summary>Removes the release's Add/Remove Programs entry.</summary>
        public void RemoveReleaseArp()
        {
            DsArpRegistry.RemoveRelease(InstallSession.DsReleaseDvd.DsReleaseDvDConfig);
        }

        /// <summary>After everything was removed, the installation folder goes too when it is left empty.</summary>
        public void UninstallMasterSetup()
        {
            string folder = Environment.ExpandEnvironmentVariables(TargetPath ?? string.Empty);
            if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
            {
                Directory.Delete(folder);
            }
        }

        private int Fail(string error, int result)
        {
            DsErrorState.Message = error;
            Logger.Instance.LogErrorMessage(error);
            InstallSessionLoadCancelled?.Invoke(this, EventArgs.Empty);
            return result;
        }
    }
}
