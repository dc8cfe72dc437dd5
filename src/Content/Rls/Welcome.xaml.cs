/*
 * Code-behind for the setup wizard's welcome page. It enables or disables the install, modify,
 * repair and uninstall buttons, and sets their tooltips, from the run mode held by
 * DialogConnector.Obj. It also runs startup checks that can end the application. Arriving on the
 * page subscribes OnRunModeChanged to DialogConnector.Obj.ContentChanged, and leaving unsubscribes
 * it, applies product selection and resets state on the Release page. The first Loaded event fills
 * release data on the main window view model, sets the buttons, and queues the blocking checks and
 * the pre-release disclaimer on the dispatcher. Each check that blocks logs its message, shows a
 * dialog, sets App.MsResult to 4 and shuts down with its own exit code.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
  public partial class Welcome : ContentBase, IContent
  {
    /// <summary>
    /// Static, so it is shared by every Welcome instance. It stays None until the disclaimer has
    /// been answered once; after that, ShowPreReleaseDisclaimer skips the dialog even on a newly
    /// created page.
    /// </summary>
    private static MessageBoxResult preReleaseDisclaimerMessageBoxResult;
    /// <summary>
    /// Set once the two version checks are queued, so one page instance queues them at most once.
    /// </summary>
    private bool grVersionCheckDone;
    /// <summary>
    /// Guard that lets SetNavigationButtons run its body only once per page instance.
    /// </summary>
    private bool setNavDone;

    /// <summary>
    /// Runs each time the page becomes current, so ContentChanged is subscribed again on every
    /// return. OnNavigatedFrom removes the subscription to keep handlers from piling up.
    /// </summary>
    public void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);
      DialogConnector.Obj.ContentChanged += new EventHandler(this.OnRunModeChanged);
      if (!MasterSetupSession.Instance.IsExclusive)
      {
        // A nested session (not exclusive) forces InstallByCmd, and that mode also suppresses the pre-release
        // disclaimer.
        DialogConnector.Obj.RunMode = InstallStateEnum.InstallByCmd;
      }
      // Paired with OnNavigatedFrom, which sets this back to true when the wizard moves on.
      DialogConnector.Obj.WelcomeDialogLeft = false;
      PageBase.SetNavigation(null, true);
      MainWindow.SetNavigationMode();
      // The results of both CanExecute calls are discarded, so whatever these lines achieve
      // happens inside the command classes.
      ICommand command = new NextButtonCommand();
      command.CanExecute(null);
      ICommand command2 = new BackButtonCommand();
      command2.CanExecute(null);
    }

    public void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
      base.OnNavigatingFrom(e);
    }

    /// <summary>
    /// Undoes the subscription made in OnNavigatedTo, then prepares shared dialog state for the
    /// pages that follow.
    /// </summary>
    public void OnNavigatedFrom(NavigationEventArgs e)
    {
      // Removing a newly created delegate works because delegates compare equal by target and
      // method, so this matches the one added on arrival.
      DialogConnector.Obj.ContentChanged -= new EventHandler(this.OnRunModeChanged);
      DialogConnector.Obj.SelectProductsByUnattendedData();
      DialogConnector.Obj.UnselectAll();
      DialogConnector.Obj.WelcomeDialogLeft = true;
      // With a load file name on the command line, the following pages use recorded data for
      // run-IM and product-set selection. Without one, only the EULA accepted states are reset, so
      // the two branches never both run.
      if (!string.IsNullOrEmpty(Core.CommandParameters.MsCmdLineStates.LoadFileName))
      {
        DialogConnector.Obj.UseRecordedDataRunIm = true;
        DialogConnector.Obj.UseRecordedDataProductSetSelection = true;
      }
      else
      {
        DialogConnector.Obj.ResetEulaEulaAcceptedStates();
      }
      Pages.Release.ResetRunImCheckBox();
      Pages.Release.ResetCheckboxShutdown();
      Pages.Release.SetPostInstallCheckboxRunIm();
    }

    /// <summary>
    /// Fires on every ContentChanged while the page is current. It puts each product set instance
    /// back to its default UI action state and clears the main window's search combo box. With no
    /// product sets, only the clearing takes effect.
    /// </summary>
    private void OnRunModeChanged(object sender, EventArgs e)
    {
      foreach (DsProductSet element in DialogConnector.Obj.ProductSets)
      {
        foreach (DsProductSetInstance dsProductSetInstance in element.DsProductSetInstances)
        {
          dsProductSetInstance.UiActionState = dsProductSetInstance.UiActionDefaultState;
        }
      }
      MainWindow.Obj.SearchComboBox.Items.Clear();
    }

    /// <summary>
    /// Fills the WelcomeViewModel button flags and tooltips. The cast throws if DataContext is not
    /// a WelcomeViewModel; the constructor sets it before Loaded can fire.
    /// </summary>
    private void SetNavigationButtons()
    {
      if (this.setNavDone)
      {
        return;
      }
      this.setNavDone = true;
      MainWindow.SetNavigationMode();
      WelcomeViewModel welcomeViewModel = (WelcomeViewModel)this.DataContext;
      // The command-line config-only flag overrides the run mode. Install, modify and repair are
      // enabled, and uninstall is disabled. The early return also skips the product-set count
      // check at the end.
      if (Core.CommandParameters.MsCmdLineStates.Configonly)
      {
        welcomeViewModel.__InstallButtonEnabled = true;
        welcomeViewModel.__InstallButtonTooltip = Properties.Resources.Click_to_proceed;
        welcomeViewModel.__ModifyButtonEnabled = true;
        welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.Click_to_proceed;
        welcomeViewModel.__RepairButtonEnabled = true;
        welcomeViewModel.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
        welcomeViewModel.__UninstallButtonEnabled = false;
        welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.No_additional_configurations_required;
        return;
      }
      switch (DialogConnector.Obj.RunMode)
      {
        case InstallStateEnum.Virgin:
          welcomeViewModel.__InstallButtonEnabled = true;
          welcomeViewModel.__InstallButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = string.Format(Properties.Resources.No_product_to_modify_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          welcomeViewModel.__RepairButtonEnabled = false;
          welcomeViewModel.__RepairButtonTooltip = string.Format(Properties.Resources.No_product_to_repeair_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          welcomeViewModel.__UninstallButtonEnabled = false;
          welcomeViewModel.__UninstallButtonTooltip = string.Format(Properties.Resources.No_product_to_uninstall_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          break;
        case InstallStateEnum.ModifyMaintenance:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = Properties.Resources.No_installation_within_maintenance_mode_allowed;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.No_configuration_within_maintenance_mode_allowed;
          welcomeViewModel.__RepairButtonEnabled = true;
          welcomeViewModel.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__UninstallButtonEnabled = true;
          welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          // If any instance in any product set has Inaktiv set, Uninstall is disabled, overriding
          // the enabled value set just above. The same check is repeated in the next three cases.
          if (DialogConnector.Obj.ProductSets.Any((DsProductSet e) => e.DsProductSetInstances.Any((DsProductSetInstance i) => i.Inaktiv)))
          {
            welcomeViewModel.__UninstallButtonEnabled = false;
            welcomeViewModel.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          break;
        case InstallStateEnum.UninstallMaintenance:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = Properties.Resources.No_installation_within_uninstall_mode_allowed;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.No_configuration_within_uninstall_mode_allowed;
          welcomeViewModel.__RepairButtonEnabled = false;
          welcomeViewModel.__RepairButtonTooltip = Properties.Resources.No_repair_within_uninstall_mode_allowed;
          welcomeViewModel.__UninstallButtonEnabled = true;
          welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          if (DialogConnector.Obj.ProductSets.Any((DsProductSet e) => e.DsProductSetInstances.Any((DsProductSetInstance i) => i.Inaktiv)))
          {
            welcomeViewModel.__UninstallButtonEnabled = false;
            welcomeViewModel.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          break;
        case InstallStateEnum.ModifyIncomplete:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          welcomeViewModel.__RepairButtonEnabled = true;
          welcomeViewModel.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__UninstallButtonEnabled = true;
          welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          if (DialogConnector.Obj.ProductSets.Any((DsProductSet e) => e.DsProductSetInstances.Any((DsProductSetInstance i) => i.Inaktiv)))
          {
            welcomeViewModel.__UninstallButtonEnabled = false;
            welcomeViewModel.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          // Both incomplete states set the static Product.ProductSetsSelectAllByDefault and show a
          // hint that carries the release label, with its line breaks turned into spaces.
          Product.ProductSetsSelectAllByDefault = true;
          welcomeViewModel.__HintVisibility = Visibility.Visible;
          welcomeViewModel.__WelcomeHint = string.Format(Properties.Resources.Welcome_Setup_was_aborted_by_user_, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
          break;
        case InstallStateEnum.UninstallIncomplete:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          welcomeViewModel.__RepairButtonEnabled = true;
          welcomeViewModel.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__UninstallButtonEnabled = true;
          welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          if (DialogConnector.Obj.ProductSets.Any((DsProductSet e) => e.DsProductSetInstances.Any((DsProductSetInstance i) => i.Inaktiv)))
          {
            welcomeViewModel.__UninstallButtonEnabled = false;
            welcomeViewModel.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          Product.ProductSetsSelectAllByDefault = true;
          welcomeViewModel.__HintVisibility = Visibility.Visible;
          welcomeViewModel.__WelcomeHint = string.Format(Properties.Resources.Welcome_Setup_is_in_undefined_state, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
          break;
        // Only this case leaves all four buttons disabled, with null tooltips.
        case InstallStateEnum.RunConfigonly:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = null;
          welcomeViewModel.__ModifyButtonEnabled = false;
          welcomeViewModel.__ModifyButtonTooltip = null;
          welcomeViewModel.__RepairButtonEnabled = false;
          welcomeViewModel.__RepairButtonTooltip = null;
          welcomeViewModel.__UninstallButtonEnabled = false;
          welcomeViewModel.__UninstallButtonTooltip = null;
          break;
        // Covers every other run mode, InstallByCmd among them. Install is disabled and the other
        // three are enabled.
        default:
          welcomeViewModel.__InstallButtonEnabled = false;
          welcomeViewModel.__InstallButtonTooltip = null;
          welcomeViewModel.__ModifyButtonEnabled = true;
          welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__RepairButtonEnabled = true;
          welcomeViewModel.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          welcomeViewModel.__UninstallButtonEnabled = true;
          welcomeViewModel.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          break;
      }
      // Runs after every case of the switch. Example: a default run mode with one product set
      // first enables Modify, then disables it here with the not-available tooltip.
      if (DialogConnector.Obj.ProductSets.Count<DsProductSet>() < 2)
      {
        welcomeViewModel.__ModifyButtonEnabled = false;
        welcomeViewModel.__ModifyButtonTooltip = Properties.Resources.ModifyButtonSubtitleNotAvailable;
      }
    }

    /// <summary>
    /// The view model is assigned before the Loaded handler is attached, so the handler and
    /// SetNavigationButtons find it ready.
    /// </summary>
    public Welcome()
    {
      this.InitializeComponent();
      this.DataContext = new WelcomeViewModel();
      // Captured by the lambda. WPF can raise Loaded more than once, for example when the page is
      // reattached to the visual tree, and this flag runs the body only on the first time.
      bool initialized = false;
      this.Loaded += (sender, args) =>
      {
        if (!initialized)
        {
          initialized = true;
          Logger.Instance.LogTraceMessage("Loaded event");
          MainWindowViewModel dataContext = (MainWindowViewModel) MainWindow.Obj.DataContext;
          dataContext.__ReleaseLabel = DialogConnector.Obj.ReleaseLabel;
          dataContext.__ReleaseUrl = DialogConnector.Obj.ReleaseUrl;
          dataContext.__BaseUrl = Properties.Resources.InstallNewsUrl;
          this.WelcomeInstallIcon.Visibility = Visibility.Visible;
          this.WelcomeModifyIcon.Visibility = Visibility.Visible;
          this.WelcomeRepairIcon.Visibility = Visibility.Visible;
          this.WelcomeRemoveIcon.Visibility = Visibility.Visible;
          this.SetNavigationButtons();
          if (!this.grVersionCheckDone)
          {
            // BeginInvoke queues the checks to run after this handler returns, in the order they
            // were queued: newer version, equal version, then the disclaimer queued below.
            // BlockSetupLockInstallations, by contrast, runs right away, before any queued check.
            this.Dispatcher.BeginInvoke(new Action(ShowNewerVersionBlockMessage));
            this.Dispatcher.BeginInvoke(new Action(ShowEqualVersionBlockMessage));
            this.grVersionCheckDone = true;
          }
          if (DialogConnector.Obj.RunMode == InstallStateEnum.Virgin)
          {
            BlockSetupLockInstallations();
          }
          this.Dispatcher.BeginInvoke(new Action(ShowPreReleaseDisclaimer));
        }
      };
    }

    /// <summary>
    /// Blocks a fresh install while setup locks are found. It is skipped in config-only mode, or
    /// when the DVD config has no SetupLock value (null or whitespace).
    /// </summary>
    private static void BlockSetupLockInstallations()
    {
      if (Core.CommandParameters.MsCmdLineStates.Configonly || String.IsNullOrWhiteSpace(DialogConnector.Obj.DsReleaseDvdConfig.SetupLock))
        return;

      List<string> locks = DialogConnector.Obj.FindSetupLocks();
      if (locks.Any())
      {
        // Found locks are listed one per line in the message, together with the DVDARPName of the
        // DVD config.
        string lockList = String.Join("\n", locks.ToArray());
        string message = String.Format(Properties.Resources.Welcome_BlockSetupLockInstallations_, lockList, DialogConnector.Obj.DsReleaseDvdConfig.DVDARPName);
        Logger.Instance.LogErrorMessage(message);
        DsModernDialog.ShowMessage(message, DsBasicInformation.CurrentLogPath, Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK);
        // Exit code 115 marks a shutdown caused by a setup lock, while App.MsResult is set to 4 as
        // in the other blocking checks.
        App.MsResult = 4;
        if (Application.Current != null)
          Application.Current.Shutdown(115);
      }
    }

    /// <summary>
    /// Acts only on a Virgin run mode with UpdateSetup set. A null or empty result from
    /// FindNewerVersions means nothing was found, and setup continues.
    /// </summary>
    private static void ShowNewerVersionBlockMessage()
    {
      if (DialogConnector.Obj.RunMode != InstallStateEnum.Virgin || !DialogConnector.Obj.UpdateSetup)
        return;

      string newer = DialogConnector.Obj.FindNewerVersions();
      if (string.IsNullOrEmpty(newer))
        return;

      string message = String.Format(Properties.Resources.ShowNewerVersionBlockMessage_, newer);
      Logger.Instance.LogErrorMessage(message);
      DsModernDialog.ShowMessage(message, Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK, false);
      App.MsResult = 4;
      if (Application.Current != null)
        Application.Current.Shutdown(114);
    }

    /// <summary>
    /// Same flow as the newer-version check, but with FindEqualVersions. It uses the same exit code
    /// 114, so the exit code alone does not tell which check fired.
    /// </summary>
    private static void ShowEqualVersionBlockMessage()
    {
      if (DialogConnector.Obj.RunMode != InstallStateEnum.Virgin || !DialogConnector.Obj.UpdateSetup)
        return;

      string equal = DialogConnector.Obj.FindEqualVersions();
      if (string.IsNullOrEmpty(equal))
        return;

      string message = String.Format(Properties.Resources.ShowEqualVersionBlockMessage_, equal);
      Logger.Instance.LogErrorMessage(message);
      DsModernDialog.ShowMessage(message, Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK, false);
      App.MsResult = 4;
      if (Application.Current != null)
        Application.Current.Shutdown(114);
    }

    /// <summary>
    /// Shows the disclaimer file at most once, and only when PreRelease is set and the run mode is
    /// not InstallByCmd. The file path combines the application base directory, the configured
    /// resources folder and the disclaimer file name.
    /// </summary>
    private static void ShowPreReleaseDisclaimer()
    {
      if (DialogConnector.Obj.RunMode == InstallStateEnum.InstallByCmd)
        return;
      if (!DialogConnector.Obj.PreRelease || preReleaseDisclaimerMessageBoxResult != MessageBoxResult.None)
        return;
      string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MasterSetupSession.Instance.InstallSession.DsReleaseDvd.DsReleaseDvDConfig.ResourcesFolder, MasterSetupSession.Instance.InstallSession.DsReleaseDvd.DsReleaseDvDConfig.PreReleaseDisclaimer);
      FileInfo fi = new FileInfo(path);
      try
      {
        if (!fi.Exists)
          throw new FileNotFoundException(fi.FullName);
        Logger.Instance.LogTraceMessage("Showing the pre release disclaimer dialog");
        Welcome.preReleaseDisclaimerMessageBoxResult = DsModernDialog.ShowMessage(fi, Properties.Resources.Prerelease_Disclaimer, MessageBoxButton.OKCancel, true);
        Logger.Instance.LogTraceMessage(string.Format("User clicked <{0}> button in pre release disclaimer dialog", Welcome.preReleaseDisclaimerMessageBoxResult));
        // OK clears PreRelease, which also stops later calls at the early return. Any other answer
        // shuts down with code 0 and leaves App.MsResult unchanged.
        if (Welcome.preReleaseDisclaimerMessageBoxResult == MessageBoxResult.OK)
        {
          DialogConnector.Obj.PreRelease = false;
        }
        else
        {
          if (Application.Current == null)
            return;
          Application.Current.Shutdown(0);
        }
      }
      catch (FileNotFoundException)
      {
        Logger.Instance.LogErrorMessage(Properties.Resources.File_not_found, fi.FullName);
        MessageBoxResult messageBoxResult = DsModernDialog.ShowMessage(Properties.Resources.OnStartup_Errors_ln, DsBasicInformation.CurrentLogPath, Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK);
        // If the error dialog returns anything but OK, the method returns without shutting down,
        // and setup goes on.
        if (messageBoxResult != MessageBoxResult.OK)
          return;
        App.MsResult = 4;
        if (Application.Current == null)
          return;
        Application.Current.Shutdown(111);
      }
      catch (Exception ex)
      {
        Logger.Instance.LogErrorMessage(ex.Message);
        MessageBoxResult messageBoxResult = DsModernDialog.ShowMessage(ex.Message, Properties.Resources.Error, MessageBoxButton.OK, false);
        if (messageBoxResult != MessageBoxResult.OK)
          return;
        App.MsResult = 4;
        if (Application.Current == null)
          return;
        Application.Current.Shutdown(112);
      }
    }

    /// <summary>
    /// Sends the clicked button's CommandParameter to the view model's NextCommand. Because
    /// PreviewMouseDown tunnels, this runs on press, before any Click. The sender must be a Button,
    /// or the cast throws.
    /// </summary>
    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      Button button = (Button) sender;
      ((WelcomeViewModel) this.DataContext).__NextCommand.Execute(button.CommandParameter);
    }
  }
}
