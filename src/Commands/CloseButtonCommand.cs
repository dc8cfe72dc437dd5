/*
 * Handles a close request in one of two modes fixed at construction. Without waiting, the user
 * confirms and the application shuts down at once. In wait mode, a running installation is aborted
 * and the controls that could start more work are disabled. The install and help views then show
 * an abort notice, and shutdown is deferred until DialogConnector raises
 * InstallationWaitForShutdown. Unattended use, or a session that is not exclusive, skips every
 * confirmation and acts as if the user answered Yes.
 */
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Content.Rls;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Command defines what happens if the user pressed the close button.
    /// </summary>
    public class CloseButtonCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Makes overlapping close requests run one at a time; Executable is checked inside the
        /// lock, so a request that waits here still sees the current state.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// When true, closing means aborting the running installation and deferring shutdown rather
        /// than quitting immediately.
        /// </summary>
        private readonly bool _wait;
        private readonly bool _unattended;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CloseButtonCommand(bool wait = false, bool unattended = false)
            : base()
        {
            _wait = wait;

            // A session that is not exclusive is treated as unattended, so no confirmation dialog
            // is shown and the command proceeds without asking.
            _unattended = unattended || !MasterSetupSession.Instance.IsExclusive;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter">Not in use.</param>
        public void Execute(object parameter)
        {
            lock (_lock)
            {
                if (!Executable)
                    return;

                Logger.Instance.LogTraceMessage("User pressed 'Close' button.");

                // is there already a dialog open?
                DsModernDialog dlg = DsModernDialog.SearchDialog(Resources.Quit_setup);
                // A confirmation titled Quit_setup is already open, so it is brought forward and
                // focused instead of a second one being stacked on top.
                if (dlg != null)
                {
                    dlg.BringIntoView();
                    dlg.Focus();
                    return;
                }

                // Starts as Yes so that the unattended paths, which show no dialog, continue
                // exactly as if the user had confirmed.
                MessageBoxResult msgResult = MessageBoxResult.Yes;

                if (!_wait)
                {
                    if (!_unattended)
                        msgResult = DsModernDialog.ShowMessage(Resources.Are_you_sure_to_quit_the_setup,
                           Resources.Quit_setup, MessageBoxButton.YesNo, false);

                    // Only an explicit Yes from the dialog, or the unattended default, quits; any
                    // other answer is logged and the setup keeps running.
                    if (msgResult == MessageBoxResult.Yes)
                    {
                        Logger.Instance.LogInfoMessage(Resources.User_has_decided_to_quit_the_setup);
                        // When there is no current WPF application, shutdown is skipped, but the
                        // decision has already been logged.
                        if (Application.Current != null)
                            Application.Current.Shutdown(0);
                    }
                    else
                    {
                        Logger.Instance.LogInfoMessage("Discarded to quit the setup.");
                    }
                }
                else
                {
                    if (!_unattended)
                    {
                        // In wait mode the dialog body is the panel from createStackPanel, which
                        // tells the user what aborting the current run mode leaves unfinished.
                        msgResult = DsModernDialog.ShowMessage(createStackPanel(),
                            Resources.Quit_setup, MessageBoxButton.YesNo, false);

                        // ExecuteResult is read separately from the returned value: Cancel leaves
                        // everything untouched, while No falls through and then fails the Yes
                        // check below.
                        if (DsModernDialog.ExecuteResult == MessageBoxResult.Cancel)
                            return;
                    }

                    if (msgResult == MessageBoxResult.Yes)
                    {
                        // Requests the abort first; the steps that follow only lock down the UI
                        // and tell the user that shutdown waits for the current step.
                        DialogConnector.Obj.InstallationAbort();

                        // Disables the first item of the tray icon's context menu for the rest of
                        // the run.
                        App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = false;

                        // Each control is disabled only if it exists, so pages that were never
                        // created are skipped.
                        if (MainWindow.CloseButton != null)
                            MainWindow.CloseButton.IsEnabled = false;

                        if (Content.Release.Install.BtnAbort != null)
                            Content.Release.Install.BtnAbort.IsEnabled = false;

                        // Both follow-up options are unchecked, disabled and cleared in
                        // DialogConnector, so after an abort the system neither shuts down nor
                        // starts the installation manager.
                        if (Release.Obj != null)
                        {
                            if (Release.Obj.ReleaseCbxShutdown != null)
                            {
                                Release.Obj.ReleaseCbxShutdown.IsChecked = false;
                                Release.Obj.ReleaseCbxShutdown.IsEnabled = false;
                                DialogConnector.Obj.ShutdownAfterInstallation = false;
                            }

                            if (Release.Obj.ReleaseCbxStartIM != null)
                            {
                                Release.Obj.ReleaseCbxStartIM.IsChecked = false;
                                Release.Obj.ReleaseCbxStartIM.IsEnabled = false;
                                DialogConnector.Obj.StartInstallationManager = false;
                            }
                        }

                        // Replaces the normal progress text with the abort notice on the install
                        // view, and does the same on the help view below; either view is skipped
                        // if its view model has not been created.
                        if (InstallViewModel.Obj != null)
                        {
                            InstallViewModel.Obj.__InstallTextVisible = Visibility.Collapsed;
                            InstallViewModel.Obj.__InstallAbortedMessage = Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished;
                            InstallViewModel.Obj.__InstallAbortedMessageVisible = Visibility.Visible;
                        }

                        if (HelpViewModel.Obj != null)
                        {
                            HelpViewModel.Obj.__InstallTextVisible = Visibility.Collapsed;
                            HelpViewModel.Obj.__InstallAbortedMessage = Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished;
                            HelpViewModel.Obj.__InstallAbortedMessageVisible = Visibility.Visible;
                        }

                        Logger.Instance.LogInfoMessage(Resources.The_setup_will_shutdown_after_the_next_installation_step_was_finished);

                        // Shutdown is deferred: this handler exits the application with code 0
                        // when DialogConnector raises InstallationWaitForShutdown.
                        DialogConnector.Obj.InstallationWaitForShutdown += (sender, args) =>
                        {
                            Application.Current.Shutdown(0);
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Builds the wait-mode confirmation body: a panel 500 units wide holding a run-mode
        /// specific notice, a wrapped hint on how to complete the aborted run, and a bold closing
        /// question.
        /// </summary>
        private StackPanel createStackPanel()
        {
            StackPanel sp = new StackPanel()
            {
                Width = 500,
                MaxWidth = 500,
            };

            // Each known run mode adds two text blocks; the second formats its resource text with
            // ItemNamePlural in lower case, so a plural of "Modules" appears as "modules".
            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    sp.Children.Add(new TextBlock()
                    {
                        Text = Resources.You_are_about_to_abort_a_running_installation,
                        Padding = new Thickness(10, 10, 10, 0)
                    });
                    sp.Children.Add(new TextBlock()
                    {
                        Text = string.Format(Resources.To_complete_a_aborded_installation_start_the_setup_again
                          , DialogConnector.Obj.ItemNamePlural.ToLower()),
                        Padding = new Thickness(10, 0, 10, 0),
                        TextWrapping = TextWrapping.Wrap
                    });
                    break;

                case InstallStateEnum.Modify:
                    sp.Children.Add(new TextBlock()
                    {
                        Text = Resources.You_are_about_to_abort_a_running_modification_of_your_installation,
                        Padding = new Thickness(10, 10, 10, 0)
                    });
                    sp.Children.Add(new TextBlock()
                    {
                        Text = string.Format(Resources.To_complete_a_aborded_modification_start_the_setup_again_and_select_repair_all,
                          DialogConnector.Obj.ItemNamePlural.ToLower()),
                        Padding = new Thickness(10, 0, 10, 0),
                        TextWrapping = TextWrapping.Wrap
                    });
                    break;

                case InstallStateEnum.Repair:
                    sp.Children.Add(new TextBlock()
                    {
                        Text = Resources.You_are_about_to_abort_the_repair_of_your_installation,
                        Padding = new Thickness(10, 10, 10, 0)
                    });
                    sp.Children.Add(new TextBlock()
                    {
                        Text = string.Format(Resources.To_complete_a_aborded_repair_start_the_setup_again_and_select_repair_all,
                          DialogConnector.Obj.ItemNamePlural.ToLower()),
                        Padding = new Thickness(10, 0, 10, 0),
                        TextWrapping = TextWrapping.Wrap
                    });
                    break;

                case InstallStateEnum.Uninstall:
                    sp.Children.Add(new TextBlock()
                    {
                        Text = Resources.You_are_about_to_abort_the_deinstallation_of_your_setup,
                        Padding = new Thickness(10, 10, 10, 0)
                    });
                    sp.Children.Add(new TextBlock()
                    {
                        Text = string.Format(Resources.To_complete_a_aborded_deinstallation_start_the_setup_again_and_select_deinstall_all
                    , DialogConnector.Obj.ItemNamePlural.ToLower()),
                        Padding = new Thickness(10, 0, 10, 0),
                        TextWrapping = TextWrapping.Wrap
                    });
                    break;

                // Any other run mode gets a single placeholder line, which is still followed by
                // the question.
                default:
                    sp.Children.Add(new TextBlock()
                    {
                        Text = "- undefined run mode -",
                        Padding = new Thickness(10, 10, 10, 0)
                    });
                    break;
            }
            // This block is added in every case, so the panel always ends with the quit question.
            sp.Children.Add(new TextBlock()
            {
                Text = Resources.Are_you_sure_to_quit_the_setup,
                Padding = new Thickness(10, 10, 10, 10),
                FontWeight = FontWeights.Bold,
            });

            return sp;
        }
    }
}
