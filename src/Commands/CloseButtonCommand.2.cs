/*
 * Handles a request to quit the setup, either by shutting down at once or by aborting a running
 * installation and shutting down later. A per-instance lock serialises calls to Execute, and an
 * already open quit dialog is brought to the front instead of opening a second one. Without
 * waiting, the application shuts down with exit code 0 once the user confirms, or without asking
 * when unattended. With waiting, the confirmation text depends on the run mode. Confirming then
 * aborts the installation, disables the close, abort and release controls, shows an aborted
 * message in the view models, and leaves the shutdown to the InstallationWaitForShutdown event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.Helpers;
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.GUI.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class CloseButtonCommand : BaseCommand, ICommand {
        /// <summary>
        /// Guards the body of Execute so overlapping calls on the same command instance run one
        /// after the other; a Monitor lock is re-entrant on the same thread.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// When true, Execute takes the deferred path: abort the installation first and shut down
        /// only when the connector raises its wait-for-shutdown event.
        /// </summary>
        private readonly bool _wait;
        private readonly bool _unattended;

        public CloseButtonCommand(bool wait = false, bool unattended = false) {
            _wait = wait;
            // Unattended mode is also forced when the session is not exclusive, so in that case
            // neither path asks the user before quitting.
            _unattended = unattended || !MasterSetupSession.Instance.IsExclusive;
        }

        public void Execute(object parameter) {
            lock (_lock) {
                if (!Executable)
                    return;

                Logger.Instance.LogTraceMessage("User pressed 'Close' button.");

                // The dialog is found by its title, so a second click while the quit prompt is
                // open only refocuses it and returns.
                DsModernDialog df = DsModernDialog.SearchDialog(Resources.Quit_setup);
                if (df != null) {
                    df.BringIntoView();
                    df.Focus();
                    return;
                }

                // Starts as Yes so that the unattended branches, which show no dialog, go on to
                // quit.
                MessageBoxResult result = MessageBoxResult.Yes;
                if (!_wait) {
                    if (!_unattended) {
                        result = DsModernDialog.ShowMessage(Resources.Are_you_sure_to_quit_the_setup,
                            Resources.Quit_setup, MessageBoxButton.YesNo, false);
                    }
                    if (result == MessageBoxResult.Yes) {
                        Logger.Instance.LogInfoMessage(Resources.User_has_decided_to_quit_the_setup);
                        var c = Application.Current;
                        // Checking for null avoids a NullReferenceException when no WPF
                        // application object exists; the process exits with code 0.
                        if (c != null)
                            c.Shutdown(0);
                    }
                    else {
                        Logger.Instance.LogInfoMessage("Discarded to quit the setup.");
                        return;
                    }
                }
                else {
                    if (!_unattended) {
                        result = DsModernDialog.ShowMessage(createStackPanel(),
                            Resources.Quit_setup, MessageBoxButton.YesNo, false);

                        // A Cancel result ends here without logging anything; a No result also
                        // does nothing, because the Yes branch below is skipped.
                        if (DsModernDialog.ExecuteResult == MessageBoxResult.Cancel) return;
                    }
                    if (result == MessageBoxResult.Yes) {
                        // The abort is requested before the UI is locked down, and the process is
                        // only ended later by the handler added at the bottom.
                        DialogConnector.Obj.InstallationAbort();
                        // Disables the first entry of the tray icon's context menu; this assumes
                        // the menu has at least one item.
                        App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = false;
                        if (MainWindow.CloseButton != null)
                            MainWindow.CloseButton.IsEnabled = false;

                        if (Install.BtnAbort != null)
                            Install.BtnAbort.IsEnabled = false;

                        // Unchecks and disables the shutdown-after-installation and start-IM
                        // options and clears the matching connector flags, so neither action runs
                        // after an aborted run.
                        if (Pages.Release.Obj != null) {
                            if (Pages.Release.Obj.ReleaseCbxShutdown != null) {
                                Pages.Release.Obj.ReleaseCbxShutdown.IsChecked = false;
                                Pages.Release.Obj.ReleaseCbxShutdown.IsEnabled = false;
                                DialogConnector.Obj.ShutdownAfterInstallation = false;
                            }

                            if (Pages.Release.Obj.ReleaseCbxStartIM != null) {
                                Pages.Release.Obj.ReleaseCbxStartIM.IsChecked = false;
                                Pages.Release.Obj.ReleaseCbxStartIM.IsEnabled = false;
                                DialogConnector.Obj.StartInstallationManager = false;
                            }
                        }

                        if (InstallViewModel.Obj != null) {
                            InstallViewModel.Obj.__InstallTextVisible = Visibility.Collapsed;
                            InstallViewModel.Obj.__InstallAbortedMessage =
                                Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished;
                            InstallViewModel.Obj.__InstallAbortedMessageVisible = Visibility.Visible;
                        }

                        if (HelpViewModel.Obj != null) {
                            HelpViewModel.Obj.__InstallTextVisible = Visibility.Collapsed;
                            HelpViewModel.Obj.__InstallAbortedMessage =
                                Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished;
                            HelpViewModel.Obj.__InstallAbortedMessageVisible = Visibility.Visible;
                        }

                        Logger.Instance.LogInfoMessage(
                            Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished);

                        // Shutdown waits for this event; until it is raised the application keeps
                        // running and shows the aborted message set above.
                        DialogConnector.Obj.InstallationWaitForShutdown += delegate(object sender, EventArgs args) {
                            Application.Current.Shutdown(0);
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Builds the body of the deferred quit prompt: a panel fixed at 500 units wide, two text
        /// lines for a known run mode and a bold closing question. The plural item name is
        /// lowercased and inserted into the second line's format string.
        /// </summary>
        StackPanel createStackPanel() {
            StackPanel sp = new StackPanel();
            
            sp.Width = 500; sp.MaxWidth = 500; 
            
            switch (DialogConnector.Obj.RunMode) {
            case InstallStateEnum.Install:
                sp.Children.Add(new TextBlock() {Text = Resources.You_are_about_to_abort_a_running_installation, Padding = new Thickness(10,10,10,0)});
                sp.Children.Add(new TextBlock() {Text = String.Format(Resources.To_complete_a_aborded_installation_start_the_setup_again, DialogConnector.Obj.ItemNamePlural.ToLower()), Padding = new Thickness(10,0,10,0), TextWrapping = TextWrapping.Wrap});
                break;
            case InstallStateEnum.Modify:
                sp.Children.Add(new TextBlock() {Text = Resources.You_are_about_to_abort_a_running_modification_of_your_installation, Padding = new Thickness(10,10,10,0)});
                sp.Children.Add(new TextBlock() {Text = String.Format(Resources.To_complete_a_aborded_modification_start_the_setup_again_and_select_repair_all, DialogConnector.Obj.ItemNamePlural.ToLower()), Padding = new Thickness(10,0,10,0), TextWrapping = TextWrapping.Wrap});
                break;
            case InstallStateEnum.Repair:
                sp.Children.Add(new TextBlock() {Text = Resources.You_are_about_to_abort_the_repair_of_your_installation, Padding = new Thickness(10,10,10,0)});
                sp.Children.Add(new TextBlock() {Text = String.Format(Resources.To_complete_a_aborded_repair_start_the_setup_again_and_select_repair_all, DialogConnector.Obj.ItemNamePlural.ToLower()), Padding = new Thickness(10,0,10,0), TextWrapping = TextWrapping.Wrap});
                break;
            case InstallStateEnum.Deinstall:
                sp.Children.Add(new TextBlock() {Text = Resources.You_are_about_to_abort_the_deinstallation_of_your_setup, Padding = new Thickness(10,10,10,0)});
                sp.Children.Add(new TextBlock() {Text = String.Format(Resources.To_complete_a_aborded_deinstallation_start_the_setup_again_and_select_deinstall_all, DialogConnector.Obj.ItemNamePlural.ToLower()), Padding = new Thickness(10,0,10,0), TextWrapping = TextWrapping.Wrap});
                break;
            default:
                // An unknown run mode gets a single placeholder line instead of the two
                // explanatory ones.
                sp.Children.Add(new TextBlock() {Text = "- undefined run mode -", Padding = new Thickness(10, 10, 10, 0)});
                break;
            }
            
            sp.Children.Add(new TextBlock() {Text = Resources.Are_you_sure_to_quit_the_setup, Padding = new Thickness(10, 10, 10, 10), FontWeight = FontWeights.Bold});
            
            return sp;
        }
    }
}
