using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Main.Session;

namespace torneTec.SetupGen.MasterSetup.DialogConfiguration
{
    /// <summary>
    /// The wizard's link to the session: what the pages show, what the user chose and the
    /// installation run. WPF types stay out of its fields so it loads without WPF.
    /// </summary>
    public partial class DialogConnector
    {
        private static readonly Lazy<DialogConnector> _obj = new Lazy<DialogConnector>(() => new DialogConnector());

        /// <summary>Created on the UI thread by App.OnStartup.</summary>
        private readonly Thread _uiThread;
        private bool? _preRelease;
        private bool? _recordedStartInstallationManager;
        private bool _commandLineParsed;

        private DialogConnector()
        {
            _uiThread = Thread.CurrentThread;
            MasterSetupSession.Instance.CommandLineParsed += (s, e) => RaiseCommandLineParsedSuccess();
            MasterSetupSession.Instance.InstallSessionLoaded += (s, e) => OnUiThread(() => SessionLoaded?.Invoke(this, EventArgs.Empty), true);
            MasterSetupSession.Instance.InstallSessionLoadCancelled += (s, e) => OnUiThread(() => SessionLoadedCancelled?.Invoke(this, EventArgs.Empty), true);
        }

        public static DialogConnector Obj => _obj.Value;

        #region events
        public event EventHandler CommandLineParsedSuccess;
        public event EventHandler SessionLoaded;
        public event EventHandler SessionLoadedCancelled;
        /// <summary>RunMode changed; raised on the thread that set it.</summary>
        public event EventHandler ContentChanged;

        /// <summary>Raised on the UI thread once the command line is parsed; SessionLoaded(Cancelled) when it is idle, after the main window has loaded.</summary>
        private void RaiseCommandLineParsedSuccess()
        {
            _commandLineParsed = true;
            OnUiThread(() => CommandLineParsedSuccess?.Invoke(this, EventArgs.Empty), false);
        }

        /// <summary>Runs the action on the UI thread's dispatcher, or here when there is none.</summary>
        private void OnUiThread(Action action, bool whenIdle)
        {
            Dispatcher dispatcher = Dispatcher.FromThread(_uiThread);
            if (dispatcher == null)
                action();
            else
                Dispatch(dispatcher, action, whenIdle);
        }

        /// <summary>Kept apart: Mono's WindowsBase lacks these overloads, and tests have no dispatcher.</summary>
        private static void Dispatch(Dispatcher dispatcher, Action action, bool whenIdle)
        {
            // From another thread the caller waits, so an unattended run starts after the handlers ran.
            if (whenIdle && dispatcher.CheckAccess())
                dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, action);
            else if (whenIdle)
                dispatcher.Invoke(action, DispatcherPriority.ApplicationIdle);
            else if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        private bool HasUi => Dispatcher.FromThread(_uiThread) != null;
        #endregion

        #region release data
        private static MasterSetupSession Core => MasterSetupSession.Instance;

        private static InstallSession Session => Core.InstallSession;

        public DsReleaseDvdConfig DsReleaseDvdConfig => Session?.DsReleaseDvd.DsReleaseDvDConfig;

        private DsReleaseDvdConfig Config => DsReleaseDvdConfig ?? new DsReleaseDvdConfig();

        private string ReleaseFolder => Session?.DsReleaseDvd.ReleaseFolder ?? AppDomain.CurrentDomain.BaseDirectory;

        public List<DsProductSet> ProductSets => Config.ProductSets;
        public List<DsEulaConfiguration> DsEulaConfigurationsDvdConfig => Config.DsEulaConfigurations;
        public string ItemNameSingular => Config.ItemNameSingular ?? string.Empty;
        public string ItemNamePlural => Config.ItemNamePlural ?? string.Empty;
        public string SelectionPageTitle => Config.SelectionPageTitle ?? "Products";
        public string ReleaseLabel => Config.ReleaseLabel ?? string.Empty;
        public string ReleaseUrl => Config.ReleaseUrl;
        public string ReleaseMappingName => Config.ReleaseMappingName;
        public string DvdId => Config.DvdId;
        public bool UpdateSetup => Config.UpdateSetup;
        public string InstallationPathComment => Config.InstallationPathComment;
        public string ReleaseReferencePathComment => Config.ReleaseReferencePathComment;
        public bool OnlyFixedTargetDirs => Config.OnlyFixedTargetDirs;
        public bool UnchangeableTargetDir => Config.UnchangeableTargetDir;
        public List<string> ReferencedReleases => Config.ReferencedReleases;
        public List<string> SetupsToBeActivated => Config.SetupsToBeActivated;
        public bool ShowEmptyReferenceHint => Config.ShowEmptyReferenceHint;
        public string SupportRequestUrl => Config.SupportRequestUrl;
        public string ProductSupportCenterUrl => Config.ProductSupportCenterUrl;
        public string KnowledgeBaseUrl => Config.KnowledgeBaseUrl;
        public string UpdatesPatchesUrl => Config.UpdatesPatchesUrl;
        public string VersionCompatibilityInformationUrl => Config.VersionCompatibilityInformationUrl;
        public string TrainingUrl => Config.TrainingUrl;
        public bool ShowInstallationManagerCheckBox => Config.ShowInstallationManagerCheckBox;
        public bool RunSessionManagerDefault => Config.RunSessionManagerDefault;
        public bool OverrideInstallationManagerCheckBoxDefault => Config.OverrideInstallationManagerCheckBoxDefault;
        public string LogPath => DsBasicInformation.CurrentLogPath;
        public Uri HelpImagePath => ToUri(Config.HelpImagePath);
        public Uri ConfigurationImagePath => ToUri(Config.ConfigurationImagePath);

        /// <summary>The help PDF relative to the program folder (the Help page joins the two).</summary>
        public Uri HelpPdfPath => Config.HelpPdfPath == null ? new Uri(string.Empty, UriKind.Relative)
            : new Uri(AppDomain.CurrentDomain.BaseDirectory).MakeRelativeUri(new Uri(Config.HelpPdfPath));

        private static Uri ToUri(string path) => path == null ? null : new Uri(path);
        #endregion

        #region state of the dialog
        /// <summary>The detected install state until the user chooses a mode; setting it resets the action states.</summary>
        public InstallStateEnum RunMode
        {
            get { return Core.RunMode; }
            set
            {
                if (Core.RunMode == value) return;
                Core.RunMode = value;
                Session?.SetDefaultActionStates(value);
                if (value != InstallStateEnum.Install)
                    TakeInstalledLocation();
                if (UseRecordedDataProductSetSelection)
                    ApplyRecordedData(ReadRecordedData(), false);
                ContentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool WelcomeDialogLeft { get; set; }
        public bool PathDialogLeft { get; set; }
        public bool StartUpCancelled { get; set; }
        public bool UseRecordedDataRunIm { get; set; }
        public bool UseRecordedDataProductSetSelection { get; set; }

        /// <summary>Show the window at once: the command line was parsed before the window subscribed.</summary>
        public bool ShowAlways => _commandLineParsed && !MsCmdLineStates.Unattended;

        public bool PreRelease
        {
            get { return _preRelease ?? Config.PreRelease; }
            set { _preRelease = value; }
        }

        /// <summary>The recorded value while UseRecordedDataRunIm is set, else the user's choice.</summary>
        public bool StartInstallationManager
        {
            get { return UseRecordedDataRunIm && _recordedStartInstallationManager.HasValue ? _recordedStartInstallationManager.Value : Core.StartInstallationManager; }
            set { Core.StartInstallationManager = value; }
        }

        public bool ShutdownAfterInstallation
        {
            get { return Core.ShutdownAfterInstallation; }
            set { Core.ShutdownAfterInstallation = value; }
        }
        #endregion

        #region product sets
        /// <summary>The instance of a product button's Uid: UiIdent on instance buttons, "_" + UiIdent on set buttons.</summary>
        public DsProductSetInstance GetProductSetInstanceDetailsByUiIdent(string uiIdent)
        {
            string ident = uiIdent != null && uiIdent.StartsWith("__") ? uiIdent.Substring(1) : uiIdent;
            return ProductSets.SelectMany(s => s.DsProductSetInstances).FirstOrDefault(i => i.UiIdent == ident);
        }

        /// <summary>The instances of every set the named set needs, directly or through others.</summary>
        public List<DsProductSetInstance> GetProductSetDependency(string uniqueProductSetName)
        {
            return RequiredSets(uniqueProductSetName).SelectMany(s => s.DsProductSetInstances).ToList();
        }

        /// <summary>Another set selected for installation needs the named set.</summary>
        public bool HasProductSetDependencyInstall(string uniqueProductSetName)
        {
            return ProductSets.Any(s => s.UniqueProductSetName != uniqueProductSetName
                && s.DsProductSetInstances.Any(i => i.UiActionState == InstallationActionStateEnum.Install)
                && RequiredSets(s.UniqueProductSetName).Any(r => r.UniqueProductSetName == uniqueProductSetName));
        }

        private List<DsProductSet> RequiredSets(string uniqueProductSetName)
        {
            var found = new List<DsProductSet>();
            var open = new Queue<string>(new[] { uniqueProductSetName });
            while (open.Count > 0)
            {
                string name = open.Dequeue();
                DsProductSet set = ProductSets.FirstOrDefault(s => s.UniqueProductSetName == name);
                if (set == null) continue;
                foreach (DsProductSet dep in ProductSets.Where(s => set.ProductSetDependencies.Contains(s.UniqueProductSetName)))
                {
                    if (dep.UniqueProductSetName == uniqueProductSetName || found.Contains(dep)) continue;
                    found.Add(dep);
                    open.Enqueue(dep.UniqueProductSetName);
                }
            }

            return found;
        }

        /// <summary>The sets whose description, product list or dependency list hold the text, with their hit counts.</summary>
        public DsProductSetCollection GetProductSetDetailsSearchResult(string searchText)
        {
            foreach (DsProductSet set in ProductSets)
            {
                var dependencies = GetProductSetDependency(set.UniqueProductSetName).Select(i => i.Parent.UiName).Distinct().ToList();
                string dependencyText = dependencies.Any() ? set.GetProductDependencyList(dependencies) : string.Empty;
                set.UiSearchIndex = 0;
                // Counted as the Products page marks them, so the current hit is the marked one; in
                // Repair the page lists only the installed sets.
                bool listed = RunMode != InstallStateEnum.Repair || MsCmdLineStates.Configonly
                    || set.DsProductSetInstances.Any(i => i.UiActionDefaultState == InstallationActionStateEnum.Installed);
                set.UiSearchCount = listed ? new[] { set.UiProdSetDescription, set.GetProductList(), dependencyText }
                    .CountSearchTerm(searchText) : 0;
            }

            return new DsProductSetCollection(ProductSets);
        }

        /// <summary>Clears the highlight of every set.</summary>
        public void UnselectAll()
        {
            ProductSets.ForEach(s => s.UiSelected = false);
        }

        /// <summary>Product folders of sets to be installed that already exist and hold data, by set name.</summary>
        public Dictionary<string, List<string>> FindBlockedPathsBySelection(IEnumerable<DsProductSet> productSets)
        {
            var result = new Dictionary<string, List<string>>();
            foreach (DsProductSet set in productSets)
            {
                var paths = set.DsProductSetInstances.Where(i => !i.IsInstalled && IsInstallAction(i.UiActionState))
                    .SelectMany(i => set.Products.Select(p => ProductFolder(p, GlobalInstallationPath, i.InstanceId))).Distinct()
                    .Where(d => Directory.Exists(d) && Directory.EnumerateFileSystemEntries(d).Any()).ToList();
                if (paths.Any())
                    result[set.UiName] = paths;
            }

            return result;
        }

        private static bool IsInstallAction(InstallationActionStateEnum state) =>
            state == InstallationActionStateEnum.Install || state == InstallationActionStateEnum.Required;

        /// <summary>The product's folder below the root; further instances of a set get folders of their own.</summary>
        private static string ProductFolder(DsProduct product, string root, string instanceId = "1")
        {
            string folder = string.IsNullOrEmpty(product.Folder) ? root : Path.Combine(root, product.Folder);
            return instanceId == "1" ? folder : folder + "_" + instanceId;
        }
        #endregion

        #region paths and disk space
        /// <summary>The global installation path; the configured default until changed.</summary>
        public string GlobalInstallationPath
        {
            get { return Environment.ExpandEnvironmentVariables(Core.TargetPath ?? string.Empty); }
            set { Core.TargetPath = value; }
        }

        /// <summary>A maintenance run works in the folder the release was installed to.</summary>
        private void TakeInstalledLocation()
        {
            DsProductSetInstance installed = ProductSets.SelectMany(s => s.DsProductSetInstances).FirstOrDefault(i => i.IsInstalled);
            if (installed == null) return;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DsArpRegistry.UninstallKey + "\\" + DsArpRegistry.InstanceKey(installed)))
            {
                if (key?.GetValue("InstallLocation") is string location && location.Length > 0)
                    Core.TargetPath = location;
            }
        }

        /// <summary>Sets an unusable global path back to the default; true when it did.</summary>
        public bool ResetInvalidTargetDir()
        {
            if (IsUsablePath(GlobalInstallationPath)) return false;
            Logger.Instance.LogWarningMessage($"Installation path '{GlobalInstallationPath}' is not usable, set to the default.");
            Core.TargetPath = Config.DefaultTargetDir;
            return true;
        }

        /// <summary>Takes a usable path as the global installation path.</summary>
        public bool PromoteNewTargetDirToCore(string path)
        {
            if (!IsUsablePath(path)) return false;
            Core.TargetPath = Path.GetFullPath(path);
            return true;
        }

        private static bool IsUsablePath(string path)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(path) && Path.IsPathRooted(path)
                    && Path.GetFullPath(path) != Path.GetPathRoot(Path.GetFullPath(path))
                    && Directory.Exists(Path.GetPathRoot(Path.GetFullPath(path)));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return false;
            }
        }

        /// <summary>
        /// Space per volume: the system volume first, then each volume the selected sets install to
        /// (below the given path, else the global one).
        /// </summary>
        public List<DiskSpaceItem> GetDiskSpace(string path = null)
        {
            string root = path ?? GlobalInstallationPath;
            var required = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            string systemVolume = VolumeOf(Environment.SystemDirectory) ?? VolumeOf(Path.GetTempPath());
            required[systemVolume] = 0;
            foreach (DsProductSet set in ProductSets)
            {
                long count = set.DsProductSetInstances.Count(i => !i.IsInstalled && IsInstallAction(i.UiActionState));
                foreach (DsProduct product in set.Products)
                {
                    string volume = VolumeOf(ProductFolder(product, root)) ?? root;
                    required.TryGetValue(volume, out long sum);
                    required[volume] = sum + product.Size * count;
                }
            }

            return required.Select(v => NewItem(v.Key, v.Value, v.Key == systemVolume)).ToList();
        }

        private static string VolumeOf(string path)
        {
            try
            {
                return string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(Path.GetFullPath(path));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
            {
                return null;
            }
        }

        private static DiskSpaceItem NewItem(string volume, long required, bool system)
        {
            string remark = system ? "system volume" : "installation volume";
            try
            {
                var drive = new DriveInfo(volume);
                return new DiskSpaceItem(volume, drive.Name, drive.TotalSize, drive.AvailableFreeSpace, required, remark);
            }
            // DriveInfo refuses a share's root (\\server\share), which Windows reads (with a trailing backslash).
            catch (ArgumentException) when (volume.StartsWith(@"\\") && GetDiskFreeSpaceEx(volume.TrimEnd('\\') + "\\", out long free, out long total, out _))
            {
                return new DiskSpaceItem(volume, volume, total, free, required, remark);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                return new DiskSpaceItem(volume, volume, 0, 0, required, "volume not available: " + ex.Message);
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetDiskFreeSpaceEx(string directoryName, out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes);
        #endregion

        #region checks
        /// <summary>The session is loaded, and a mode other than a new installation finds something installed.</summary>
        public bool CheckStartupPreconditions()
        {
            string error = null;
            if (Session == null || !Session.Ready)
                error = "The installation data are not loaded.";
            else if (!MsCmdLineStates.Configonly && (RunMode == InstallStateEnum.Modify || RunMode == InstallStateEnum.Repair || RunMode == InstallStateEnum.Uninstall)
                     && !ProductSets.Any(s => s.DsProductSetInstances.Any(i => i.IsInstalled)))
                error = $"No {ItemNameSingular} of this release is installed.";
            return Report(error);
        }

        /// <summary>The packages of the installed sets (all sets for config-only) are on the media.</summary>
        public bool CheckMaintenancePreconditions()
        {
            var missing = ProductSets.Where(s => MsCmdLineStates.Configonly || s.DsProductSetInstances.Any(i => i.IsInstalled))
                .SelectMany(s => s.Products)
                .Where(p => string.IsNullOrEmpty(p.Package) || !File.Exists(Path.Combine(ReleaseFolder, p.Package)))
                .Select(p => p.Name).ToList();
            return Report(missing.Any() ? "Packages missing on the media: " + string.Join(", ", missing) : null);
        }

        private bool Report(string error)
        {
            if (error == null) return true;
            Logger.Instance.LogErrorMessage(error);
            if (HasUi && !MsCmdLineStates.Unattended)
                OnUiThread(() => ShowError(error), false);
            return false;
        }

        private static void ShowError(string error)
        {
            Helper.Dialog.DsModernDialog.ShowMessage(error, Properties.Resources.Error);
        }

        /// <summary>Other releases of the same mapping in a newer version, a line each.</summary>
        public string FindNewerVersions() => string.Join(Environment.NewLine, OtherReleases(c => c > 0).Select(e => $"{e.DisplayName} {e.DisplayVersion}"));

        /// <summary>Other releases of the same mapping in this version, a line each.</summary>
        public string FindEqualVersions() => string.Join(Environment.NewLine, OtherReleases(c => c == 0).Select(e => $"{e.DisplayName} {e.DisplayVersion}"));

        /// <summary>The newest newer version installed, empty when none.</summary>
        public string FindNewerGrVersion() => OtherReleases(c => c > 0).LastOrDefault()?.DisplayVersion ?? string.Empty;

        /// <summary>The newest older version installed, empty when none.</summary>
        public string FindOlderGrVersion() => OtherReleases(c => c < 0).LastOrDefault()?.DisplayVersion ?? string.Empty;

        /// <summary>Add/Remove Programs entries of other releases with this mapping name whose version compares as asked, oldest first.</summary>
        private List<DsArpRegistry.ArpEntry> OtherReleases(Func<int, bool> compare)
        {
            string own = DsArpRegistry.ReleaseKey(Config);
            return DsArpRegistry.ReadEntries()
                .Where(e => e.Key != own && !string.IsNullOrEmpty(e.MappingName) && e.MappingName == Config.ReleaseMappingName
                    && compare(InstallSession.CompareVersions(e.DisplayVersion, Config.Version)))
                .OrderBy(e => e.DisplayVersion, Comparer<string>.Create(InstallSession.CompareVersions)).ToList();
        }

        /// <summary>Installed programs named by the release's setup lock (names separated by ';').</summary>
        public List<string> FindSetupLocks()
        {
            var names = (Config.SetupLock ?? string.Empty).Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            return DsArpRegistry.ReadEntries()
                .Where(e => names.Any(n => e.DisplayName.StartsWith(n, StringComparison.OrdinalIgnoreCase)))
                .Select(e => $"{e.DisplayName} {e.DisplayVersion}".Trim()).ToList();
        }
        #endregion

        #region unattended data
        /// <summary>Hands the installation path to the session, which writes the unattended ini from its state.</summary>
        public bool SaveDataToCore()
        {
            Core.StartInstallationManager = StartInstallationManager;
            return Session != null && PromoteNewTargetDirToCore(GlobalInstallationPath);
        }

        /// <summary>Applies the ini of the LoadFileName switch: path, post-install flags and the recorded selection.</summary>
        public void SelectProductsByUnattendedData() => ApplyRecordedData(ReadRecordedData(), true);

        /// <summary>
        /// The unattended run: the action switch, else the recorded run mode; the recorded selection,
        /// else every set for an install and every installed instance for a repair. False, with an
        /// error counted, when the recorded data cannot be read: nothing is to be run.
        /// </summary>
        private bool PrepareUnattendedRun()
        {
            UnattendedIni ini = ReadRecordedData();
            if (ini == null && !string.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
            {
                DsErrorState.IncrementErrorCount();
                return false;
            }

            RunMode = MsCmdLineStates.Action ?? ini?.RunMode ?? InstallStateEnum.Install;
            if (ini != null)
            {
                ApplyRecordedData(ini, true);
                return true;
            }

            foreach (DsProductSet set in ProductSets)
            {
                if (RunMode == InstallStateEnum.Install && !set.DsProductSetInstances.Any(i => i.IsInstalled))
                    set.DsProductSetInstances[0].UiActionState = InstallationActionStateEnum.Install;
                if (RunMode == InstallStateEnum.Repair)
                    set.DsProductSetInstances.Where(i => i.IsInstalled).ToList().ForEach(i => i.UiActionState = InstallationActionStateEnum.Repair);
            }

            return true;
        }

        private static UnattendedIni ReadRecordedData()
        {
            string file = MsCmdLineStates.LoadFileName;
            if (string.IsNullOrEmpty(file)) return null;
            try
            {
                return Core.ReadMasterSetupUnattendedIniFile(file);
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException || ex is ArgumentException || ex is UnauthorizedAccessException)
            {
                Logger.Instance.LogErrorMessage($"Recorded data '{file}' not read: {ex.Message}");
                return null;
            }
        }

        private void ApplyRecordedData(UnattendedIni ini, bool settings)
        {
            if (ini == null) return;
            if (settings)
            {
                if (!UnchangeableTargetDir && !string.IsNullOrEmpty(ini.TargetPath))
                    PromoteNewTargetDirToCore(ini.TargetPath);
                StartInstallationManager = ini.StartInstallationManager;
                _recordedStartInstallationManager = ini.StartInstallationManager;
                ShutdownAfterInstallation = ini.ShutdownAfterInstallation;
            }

            // A selection recorded for another run mode does not fit this one.
            if (ini.RunMode != RunMode)
            {
                Logger.Instance.LogWarningMessage($"Recorded selection is for '{ini.RunMode}', not '{RunMode}'; not applied.");
                return;
            }

            foreach (DsProductSetInstance instance in ProductSets.SelectMany(s => s.DsProductSetInstances))
            {
                instance.UiActionState = ini.Selection.TryGetValue(instance.UiIdent, out InstallationActionStateEnum state)
                    ? state : instance.UiActionDefaultState;
            }
        }
        #endregion

        #region EULAs
        public bool ReadEulaAcceptedStateFromEntities(string uniqueEulaName)
        {
            return DsEulaConfigurationsDvdConfig.FirstOrDefault(e => e.UniqueEulaName == uniqueEulaName)?.EulaAccepted ?? false;
        }

        public void ResetEulaEulaAcceptedStates()
        {
            foreach (DsEulaConfiguration eula in DsEulaConfigurationsDvdConfig)
            {
                eula.EulaAccepted = false;
                eula.SaveAsAccepted = false;
            }
        }
        #endregion
    }
}
