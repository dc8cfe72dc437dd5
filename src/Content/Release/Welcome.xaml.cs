/*
 * Code-behind for the wizard's Welcome page, which chooses the start mode (install, modify,
 * repair, uninstall) and shares all its state through DialogConnector.Obj. On its first Loaded
 * event the constructor's handler copies release data to the main window, sets the four mode
 * buttons from RunMode and the command line, then queues the newer-version block check and the
 * pre-release disclaimer on the dispatcher. OnNavigatedTo subscribes to ContentChanged and
 * OnNavigatedFrom unsubscribes, so product-set states are reset only while the page is shown.
 * Leaving the page can be cancelled by OnNavigatingFrom when startup or maintenance preconditions
 * fail, and a mouse press on a mode button runs the Next command with that button's parameter.
 */
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Core.Extensions;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
  /// <summary>
  /// Interaction logic for Welcome.xaml
  /// </summary>
  public partial class Welcome : ContentBase, IContent
  {
    /// <summary>
    /// Static, so it is shared by every Welcome instance: once the disclaimer has returned any
    /// result other than None, later loads of the page skip it for the rest of the process.
    /// </summary>
    private static MessageBoxResult _preReleaseDisclaimerMessageBoxResult;
    /// <summary>
    /// Set right after the version check is queued, so one page instance queues that check at most
    /// once.
    /// </summary>
    private bool _grVersionCheckDone;
    /// <summary>
    /// Guards SetNavigationButtons to a single run per instance, so the button states reflect
    /// RunMode as it was at the first Loaded event and are not recomputed later.
    /// </summary>
    private bool _setNavDone;

    /// <summary>
    /// Each visit subscribes OnRunModeChanged; OnNavigatedFrom removes it again with a new
    /// delegate, which works because delegates over the same target and method compare equal.
    /// </summary>
    public void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);

      DialogConnector.Obj.ContentChanged += new EventHandler(OnRunModeChanged);

      // Forcing RunMode to Cancel also keeps ShowPrereleaseDisclaimer from showing, since that
      // method requires RunMode other than Cancel.
      if (MasterSetupSession.Instance.IsExclusive) // exclusive product is running - so stop MasterSetup Modification
      {
        DialogConnector.Obj.RunMode = InstallStateEnum.Cancel;
      }

      // Stays false while this page is shown; OnNavigatedFrom sets it back to true.
      DialogConnector.Obj.WelcomeDialogLeft = false;
      PageBase.SetNavigation(null);

      // The boolean results of these two CanExecute calls are not used.
      MainWindow.SetNavigationMode();
      ((ICommand)new NextButtonCommand()).CanExecute(null);
      ((ICommand)new BackButtonCommand()).CanExecute(null);
    }

    /// <summary>
    /// Dialog is going to be left. Process the appropriate actions and/or checks.
    /// </summary>
    public void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
      // If the startup preconditions fail, navigation is cancelled and the return skips the
      // maintenance check.
      base.OnNavigatingFrom(e);
      if (DialogConnector.Obj.CheckStartupPreconditions() == false)
      {
        e.Cancel = true;
        return;
      }

      // The maintenance check runs only for Install with Configonly, Configure, Repair, or
      // Uninstall with a non-empty Dvdroot; for example, a plain Install or an Uninstall with
      // empty Dvdroot leaves the page without it.
      if (DialogConnector.Obj.RunMode != InstallStateEnum.Undefined &&
          (DialogConnector.Obj.RunMode == InstallStateEnum.Install && Core.CommandParameters.MsCmdLineStates.Configonly == true ||
           DialogConnector.Obj.RunMode == InstallStateEnum.Configure ||
           DialogConnector.Obj.RunMode == InstallStateEnum.Repair ||
           (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall && string.IsNullOrEmpty(Core.CommandParameters.MsCmdLineStates.Dvdroot) == false)))
      {
        // Only a failing maintenance check cancels; a passing one lets navigation go on.
        if (DialogConnector.Obj.CheckMaintenancePreconditions() == false)
        {
          e.Cancel = true;
        }
      }
    }

    public void OnNavigatedFrom(NavigationEventArgs e)
    {
      // Mirrors the subscription in OnNavigatedTo, so product-set resets stop once the page is
      // left.
      DialogConnector.Obj.ContentChanged -= new EventHandler(OnRunModeChanged);
      // Unattended selection is applied before UnselectAll; both act on the shared DialogConnector
      // state in this order.
      DialogConnector.Obj.SelectProductsByUnattendedData();
      DialogConnector.Obj.UnselectAll();
      DialogConnector.Obj.WelcomeDialogLeft = true;
      // A load file on the command line switches both recorded-data flags on as the page is left.
      if (string.IsNullOrEmpty(Core.CommandParameters.MsCmdLineStates.LoadFileName) == false)
      {
        DialogConnector.Obj.UseRecordedDataRunIm = true; // No Hints to user 'data record active' when WelcomeDialog is left.
        DialogConnector.Obj.UseRecordedDataProductSetSelection = true;
      }
      // Resets the Release page checkboxes and the main window's custom EULA checkbox for the next
      // steps of the wizard.
      Pages.Release.ResetRunImCheckBox();
      Pages.Release.ResetCheckboxShutdown();
      Pages.Release.SetPostInstallCheckboxRunIm();
      ((MainWindowViewModel)MainWindow.Obj.DataContext).ResetCustomEulaCheckBoxStatus();
    }

    /// <summary>
    /// Runs on each ContentChanged while the page is shown: every instance of every product set
    /// goes back to its UiActionDefaultState, then the search combo box is emptied.
    /// </summary>
    private void OnRunModeChanged(object sender, EventArgs e)
    {
      // select the default state to all product set instances
      foreach (DsProductSet productSet in DialogConnector.Obj.ProductSets.Cast<DsProductSet>())
      {
        foreach (DsProductSetInstance instance in productSet.DsProductSetInstances.Cast<DsProductSetInstance>())
        {
          instance.UiActionState = instance.UiActionDefaultState;
        }
      }

      // clean up exclude,include or search product set combo box
      MainWindow.Obj.SearchComboBox.Items.Clear();
    }

    /// <summary>
    /// Activate next button
    /// </summary>
    private void SetNavigationButtons()
    {
      // Once-only guard; see _setNavDone.
      if (_setNavDone)
      {
        return;
      }
      _setNavDone = true;
      MainWindow.SetNavigationMode();
      // The cast holds because the constructor sets a WelcomeViewModel as DataContext before
      // Loaded can fire.
      WelcomeViewModel ViewMod = (WelcomeViewModel)DataContext;
      // Configonly overrides RunMode: Install, Modify and Repair are enabled, Uninstall disabled,
      // and the early return also skips the product-set count check, so Modify stays enabled even
      // with a single product set.
      if (Core.CommandParameters.MsCmdLineStates.Configonly)
      {
        ViewMod.__InstallButtonEnabled = true;
        ViewMod.__InstallButtonTooltip = Properties.Resources.Click_to_proceed;
        ViewMod.__ModifyButtonEnabled = true;
        ViewMod.__ModifyButtonTooltip = Properties.Resources.Click_to_proceed;
        ViewMod.__RepairButtonEnabled = true;
        ViewMod.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
        ViewMod.__UninstallButtonEnabled = false;
        ViewMod.__UninstallButtonTooltip = Properties.Resources.No_additional_configurations_required;
        return;
      }

      // Each case sets enabled state and tooltip for all four buttons, so no value from an earlier
      // mode remains.
      switch (DialogConnector.Obj.RunMode)
      {
        case InstallStateEnum.Install:
          ViewMod.__InstallButtonEnabled = true;
          ViewMod.__InstallButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__ModifyButtonEnabled = false;
          // ItemNameSingular is lowercased into these tooltips but inserted unchanged into the
          // inactive-instance tooltip below.
          ViewMod.__ModifyButtonTooltip = string.Format(Properties.Resources.No_product_to_modify_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          ViewMod.__RepairButtonEnabled = false;
          ViewMod.__RepairButtonTooltip = string.Format(Properties.Resources.No_product_to_repeair_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          ViewMod.__UninstallButtonEnabled = false;
          ViewMod.__UninstallButtonTooltip = string.Format(Properties.Resources.No_product_to_uninstall_installed, DialogConnector.Obj.ItemNameSingular.ToLower());
          break;
        case InstallStateEnum.Repair:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = Properties.Resources.No_installation_within_maintenance_mode_allowed;
          ViewMod.__ModifyButtonEnabled = false;
          ViewMod.__ModifyButtonTooltip = Properties.Resources.No_configuration_within_maintenance_mode_allowed;
          ViewMod.__RepairButtonEnabled = true;
          ViewMod.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__UninstallButtonEnabled = true;
          ViewMod.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          // MANTIS 9343: Uninstall button disabled when inactive instance of sufficient product is in product set
          if (DialogConnector.Obj.ProductSets.Cast<DsProductSet>().Any(e => e.DsProductSetInstances.Cast<DsProductSetInstance>().Any(i => i.Inaktiv)))
          {
            // An instance with Inaktiv set in any product set overrides the enabled Uninstall
            // button set just above; the same check repeats in the Uninstall, aborted and
            // invalid-state cases.
            ViewMod.__UninstallButtonEnabled = false;
            ViewMod.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          break;
        case InstallStateEnum.Uninstall:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = Properties.Resources.No_installation_within_uninstall_mode_allowed;
          ViewMod.__ModifyButtonEnabled = false;
          ViewMod.__ModifyButtonTooltip = Properties.Resources.No_configuration_within_uninstall_mode_allowed;
          ViewMod.__RepairButtonEnabled = false;
          ViewMod.__RepairButtonTooltip = Properties.Resources.No_repair_within_uninstall_mode_allowed;
          ViewMod.__UninstallButtonEnabled = true;
          ViewMod.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          // MANTIS 9343: Uninstall button disabled when inactive instance of sufficient product is in product set
          if (DialogConnector.Obj.ProductSets.Cast<DsProductSet>().Any(e => e.DsProductSetInstances.Cast<DsProductSetInstance>().Any(i => i.Inaktiv)))
          {
            ViewMod.__UninstallButtonEnabled = false;
            ViewMod.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          break;
        case InstallStateEnum.InstallationAborted:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          ViewMod.__ModifyButtonEnabled = false;
          ViewMod.__ModifyButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          ViewMod.__RepairButtonEnabled = true;
          ViewMod.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__UninstallButtonEnabled = true;
          ViewMod.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          // MANTIS 9343: Uninstall button disabled when inactive instance of sufficient product is in product set
          if (DialogConnector.Obj.ProductSets.Cast<DsProductSet>().Any(e => e.DsProductSetInstances.Cast<DsProductSetInstance>().Any(i => i.Inaktiv)))
          {
            ViewMod.__UninstallButtonEnabled = false;
            ViewMod.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          // After an aborted installation all product sets are selected by default and a hint is
          // shown; newlines in ReleaseLabel become spaces so the label fits in the single-line
          // hint.
          Product.ProductSetsSelectAllByDefault = true;
          ViewMod.__HintVisibility = Visibility.Visible;
          ViewMod.__WelcomeHint = string.Format(Properties.Resources.Welcome_Setup_was_aborted_by_user_, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
          break;
        case InstallStateEnum.InvalidState:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          ViewMod.__ModifyButtonEnabled = false;
          ViewMod.__ModifyButtonTooltip = Properties.Resources.To_complete_installation_execute_a_repair;
          ViewMod.__RepairButtonEnabled = true;
          ViewMod.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__UninstallButtonEnabled = true;
          ViewMod.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          // MANTIS 9343: Uninstall button disabled when inactive instance of sufficient product is in product set
          if (DialogConnector.Obj.ProductSets.Cast<DsProductSet>().Any(e => e.DsProductSetInstances.Cast<DsProductSetInstance>().Any(i => i.Inaktiv)))
          {
            ViewMod.__UninstallButtonEnabled = false;
            ViewMod.__UninstallButtonTooltip = string.Format(Properties.Resources.Activate_all_product_instances_to_uninstall_all, DialogConnector.Obj.ItemNameSingular);
          }
          // Same handling as the aborted case, but with the undefined-state hint text.
          Product.ProductSetsSelectAllByDefault = true;
          ViewMod.__HintVisibility = Visibility.Visible;
          ViewMod.__WelcomeHint = string.Format(Properties.Resources.Welcome_Setup_is_in_undefined_state, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
          break;
        // Undefined disables every button and clears all tooltips.
        case InstallStateEnum.Undefined:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = null;
          ViewMod.__ModifyButtonEnabled = false;
          ViewMod.__ModifyButtonTooltip = null;
          ViewMod.__RepairButtonEnabled = false;
          ViewMod.__RepairButtonTooltip = null;
          ViewMod.__UninstallButtonEnabled = false;
          ViewMod.__UninstallButtonTooltip = null;
          break;
        // Every other RunMode, such as Configure or Cancel, disables Install and enables Modify,
        // Repair and Uninstall.
        default:
          ViewMod.__InstallButtonEnabled = false;
          ViewMod.__InstallButtonTooltip = null;
          ViewMod.__ModifyButtonEnabled = true;
          ViewMod.__ModifyButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__RepairButtonEnabled = true;
          ViewMod.__RepairButtonTooltip = Properties.Resources.Click_to_proceed;
          ViewMod.__UninstallButtonEnabled = true;
          ViewMod.__UninstallButtonTooltip = Properties.Resources.Click_to_proceed;
          break;
      }

      // Check for Product Sets count
      if (DialogConnector.Obj.ProductSets.Cast<DsProductSet>().Count() < 2)
      {
        // Only one options
        ViewMod.__ModifyButtonEnabled = false;
        // Runs after the switch and overrides it: with zero or one product set Modify is disabled,
        // e.g. the default case enables Modify, but one set turns it off here.
        ViewMod.__ModifyButtonTooltip = Properties.Resources.ModifyButtonSubtitleNotAvailable;
      }
    }

    /// <summary>
    /// The local init flag, captured by the Loaded lambda, makes its body run only once per
    /// instance, even though Loaded can fire again when the page re-enters the visual tree.
    /// </summary>
    public Welcome()
    {
      Boolean init = false;

      InitializeComponent();

      // Must be set before Loaded, because SetNavigationButtons and OnPreviewMouseDown cast
      // DataContext to WelcomeViewModel.
      DataContext = new WelcomeViewModel();

      Loaded += (sender, args) =>
      {
        if (init == false)
        {
          init = true;
          Logger.Instance.LogTraceMessage("Loaded event");

          // Gives the main window the release label and URL plus the install news URL from the
          // resources.
          MainWindowViewModel mwvm = (MainWindowViewModel)MainWindow.Obj.DataContext;
          mwvm.__ReleaseLabel = DialogConnector.Obj.ReleaseLabel;
          mwvm.__ReleaseUrl = DialogConnector.Obj.ReleaseUrl;
          mwvm.__BaseUrl = Properties.Resources.InstallNewsUrl;

          // All four mode icons are made visible before the button states are computed.
          WelcomeInstallIcon.Visibility = Visibility.Visible;
          WelcomeModifyIcon.Visibility = Visibility.Visible;
          WelcomeRepairIcon.Visibility = Visibility.Visible;
          WelcomeRemoveIcon.Visibility = Visibility.Visible;

          SetNavigationButtons();

          // Activate Product GR Version check.
          // =================================
          if (_grVersionCheckDone == false)
          {
            // BeginInvoke queues the check to run after the Loaded handler returns; it is queued
            // before the disclaimer, so the two run in that order.
            Dispatcher.BeginInvoke(
                (Action)(() => ShowNewerVersionBlockMessage()),
                null);
            _grVersionCheckDone = true;
          }

          // Activate Dialog Prerelease
          // =========================
          Dispatcher.BeginInvoke(
              (Action)(() => ShowPrereleaseDisclaimer()),
              null);
        }
      };
    }

    /// <summary>
    /// Checking Blockversion, max GRDVD Version and shutdown if appropriate.
    /// </summary>
    private static void ShowNewerVersionBlockMessage()
    {
      // Only an Install run with UpdateSetup set is checked for a newer version.
      if (DialogConnector.Obj.RunMode == InstallStateEnum.Install &&
          DialogConnector.Obj.UpdateSetup == true)
      {
        // A null or empty result means no newer version was found, and the method does nothing
        // more.
        string newerGrVersion = DialogConnector.Obj.FindNewerGrVersion();
        if (string.IsNullOrEmpty(newerGrVersion) == false)
        {
          // The version string fills two placeholders of the message.
          string message = string.Format(Properties.Resources.ShowNewerVersionBlockMessage_, newerGrVersion, newerGrVersion);
          Logger.Instance.LogErrorMessage(message);
          Helper.Dialog.DsModernDialog.ShowMessage(message,
                                                           Properties.Resources.torneTec_Master_Setup,
                                                           MessageBoxButton.OK,
                                                           false);
          // Sets App.MsResult before shutting down; exit code 114 tells this path apart from the
          // 111, 112 and 0 used by ShowPrereleaseDisclaimer.
          App.MsResult = 4;
          // Application.Current is null when no WPF Application object exists, so shutdown is
          // skipped then.
          if (Application.Current != null)
          {
            Application.Current.Shutdown(114);
          }
        }
      }
    }

    /// <summary>
    /// Load and show dialog about prerelease
    /// </summary>
    private static void ShowPrereleaseDisclaimer()
    {
      // Shows the disclaimer only when the run is not cancelled, the release is flagged as
      // pre-release and no earlier answer is stored.
      if ((DialogConnector.Obj.RunMode != InstallStateEnum.Cancel) &&
                     (DialogConnector.Obj.PreRelease == true) &&
                     (_preReleaseDisclaimerMessageBoxResult == MessageBoxResult.None))
      {
        // The RTF is expected in a Resources folder under the application's base directory.
        FileInfo fileName = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\PreReleaseDisclaimer.rtf");
        try
        {
          // A missing file is thrown as FileNotFoundException so it takes the file-not-found
          // branch below.
          if (fileName.Exists == false)
          {
            throw new FileNotFoundException(fileName.FullName);
          }
          Logger.Instance.LogTraceMessage("Showing the pre release disclaimer dialog");
          // Storing the result in the static field stops any later Welcome instance from asking
          // again.
          _preReleaseDisclaimerMessageBoxResult = Helper.Dialog.DsModernDialog.ShowMessage(fileName,
                                                                                                       Properties.Resources.Prerelease_Disclaimer,
                                                                                                       MessageBoxButton.OKCancel,
                                                                                                       true);
          Logger.Instance.LogTraceMessage(string.Format("User clicked <{0}> button in pre release disclaimer dialog", _preReleaseDisclaimerMessageBoxResult));
          // OK clears PreRelease, so the condition above fails on later calls; any other result,
          // such as Cancel, shuts down with exit code 0.
          if (_preReleaseDisclaimerMessageBoxResult == MessageBoxResult.OK)
          {
            DialogConnector.Obj.PreRelease = false;
          }
          else
          {
            if (Application.Current != null)
            {
              Application.Current.Shutdown(0);
            }
          }
        }
        catch (FileNotFoundException)
        {
          // Logs the missing path, then offers the startup-error message pointing to the current
          // log file.
          Logger.Instance.LogErrorMessage(Properties.Resources.File_not_found, fileName.FullName);
          // Shutdown with code 111 happens only if the dialog returns OK; any other result leaves
          // the application running.
          if (Helper.Dialog.DsModernDialog.ShowMessage(Properties.Resources.OnStartup_Errors_ln, DsBasicInformation.CurrentLogPath,
                                                               Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK) == MessageBoxResult.OK)
          {
            App.MsResult = 4;
            if (Application.Current != null)
            {
              Application.Current.Shutdown(111);
            }
          }
        }
        catch (Exception x)
        {
          // Any other failure shows its message; on OK the application ends with exit code 112.
          Logger.Instance.LogErrorMessage(x.Message);
          if (Helper.Dialog.DsModernDialog.ShowMessage(x.Message,
                                                       Properties.Resources.Error,
                                                       MessageBoxButton.OK,
                                                       false) == MessageBoxResult.OK)
          {
            App.MsResult = 4;

            if (Application.Current != null)
            {
              Application.Current.Shutdown(112);
            }
          }
        }
      }
    }

    /// <summary>
    /// Preview (tunnelling) mouse down fires before the button's own click handling; the sender
    /// must be a Button or the cast throws.
    /// </summary>
    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      Button button = (Button)sender;

      WelcomeViewModel ViewMod = (WelcomeViewModel)DataContext;
      // Runs the Next command directly with the button's CommandParameter, so pressing a mode
      // button both picks the mode and moves on.
      ViewMod.__NextCommand.Execute(button.CommandParameter);
    }
  }
}
