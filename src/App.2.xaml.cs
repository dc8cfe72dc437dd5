/*
 * Runs the start and end of a setup program's process: OnStartup sets up logging and culture,
 * rejects bad SetupCmd launches and second copies through a named mutex, then starts a background
 * task that loads the setup session. When that session raises SessionLoaded, the handler creates a
 * hidden progress dialog and a tray icon whose menu, tooltip and progress file are driven by
 * DialogConnector events. MsResult carries the exit code through every path: 1, 2 or 3 on the
 * failures found here, and 2 when errors were counted. OnExit settles the final code, removes the
 * tray icon, may uninstall the setup itself and restart or shut down the machine, then releases
 * the mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using torneTec.SetupGen.Helpers.Processes;
using torneTec.SetupGen.Helpers.SystemRestart;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Base.Interfaces;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Content;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Dialogs;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.Exceptions;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Helper.LogFiles;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.ViewModels;

using FirstFloor.ModernUI.Windows.Controls;

using torneTec.SetupGen.Logging;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.MessageBox;
using SetupResources = torneTec.SetupGen.MasterSetup.Properties.Resources;
using WindowState =  System.Windows.WindowState;

namespace torneTec.SetupGen.MasterSetup
{
    /// <inheritdoc />
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Named mutex that is created already owned in OnStartup; OnExit releases it only when
        /// hasHandle shows this process created it.
        /// </summary>
        private static Mutex _mutex;

        /// <summary>
        /// True when the parent process name contains "torneTec.MasterSetup", i.e. this instance
        /// was launched by another master setup. Such a run skips the single-instance check and
        /// keeps the tray icon hidden.
        /// </summary>
        internal static bool cascadedCall { get; set; }

        /// <summary>
        /// Created hidden in the SessionLoaded handler. It is shown only in unattended runs with
        /// ShowProgress, or later through the tray menu or a double-click on the tray icon.
        /// </summary>
        internal static Dialogs.ProgressDlg ProgressDialog;

#pragma warning disable CS1591
        public static App Obj { get; set; }
#pragma warning restore CS1591

        /// <summary>
        /// Process exit code, assigned along each failure path. OnExit reconciles it with
        /// ExitEventArgs.ApplicationExitCode before it is logged and passed to Shutdown.
        /// </summary>
        internal static int MsResult { get; set; }

        /// <summary>
        /// Created by SetNotifyIcon. The DialogConnector handlers that use it are subscribed only
        /// after it exists.
        /// </summary>
        internal static NotifyIcon NotifyIcon { get; set; }

        /// <summary>
        /// Holds the createdNew flag of the mutex, so only the process that created the mutex
        /// releases it in OnExit.
        /// </summary>
        internal bool hasHandle = false;

        /// <summary>
        /// Session singleton, assigned only after the mutex exists. It stays null when the SetupCmd
        /// argument check ends startup early, which is why OnExit checks it for null.
        /// </summary>
        internal IMasterSetupSession ms;

        /// <summary>
        /// Order matters: the exception handler, log path and log file are set before anything that
        /// can fail and log, and the SessionLoaded handler is attached before the task that raises
        /// it is started.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {

            // Registered first so that exceptions thrown by any later startup step reach the
            // common handler.
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            Obj = this;

            // Only critical data-binding errors are traced, which keeps binding warnings out of
            // the debug output.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;

            // Cancels every Windows session-ending request (logoff or shutdown) while this process
            // runs.
            SessionEnding += (sender, ev) => { ev.Cancel = true; };

            // Must be set before InitLogfile below and before any log message that quotes the log
            // path.
            DsBasicInformation.CurrentLogPath
                = Path.Combine(Path.GetTempPath(), "torneTecMasterSetup");

            base.OnStartup(e);

            MsResult = 0;

            
            // Fixes number and date formatting and the UI resource culture to en-US, whatever the
            // machine locale is.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);

            DsLogFile.InitLogfile(Path.Combine(DsBasicInformation.CurrentLogPath,
                                               "torneTec_MasterSetup.log"));

            // Set only when the parent process name contains "SetupCmd". It enforces the argument
            // check below.
            bool called_from_setupCmd = false;

            // With no parent process information, both cascadedCall and called_from_setupCmd stay
            // false, so the run is treated as a normal interactive start.
            if(DsParentProcess.CurrentParentProcess != null)
            {
                cascadedCall = DsParentProcess.CurrentParentProcess.ProcessName.Contains("torneTec.MasterSetup");
                called_from_setupCmd = DsParentProcess.CurrentParentProcess.ProcessName.Contains("SetupCmd");
            }
            else
            {
                cascadedCall = false;
                Logger.Instance.LogTraceMessage("No parent process information found.");
            }

            try
            {

#region SetupCmd

                // A SetupCmd launch must carry one of the four action arguments. For example, args
                // "--silent" match none of them, so the run is logged to the log file, stderr and
                // stdout and ends with exit code 2.
                if(called_from_setupCmd)
                {
                    if((!e.Args.Contains("--install") && !e.Args.Contains("--modify") && !e.Args.Contains("--repair") && !e.Args.Contains("--uninstall")))
                    {
                        string errorText
                            = @"SetupCmd.exe can only be used for unattended actions. Use one of the commandline arguments: --install," +
                              @" --modify, --repair, --uninstall";
                        string argText
                            = $"Currently used commandline arguments: <{string.Join(" ", e.Args)}>";
                        
                        DsErrorState.IncrementErrorCount();
                        Logger.Instance.LogErrorMessage(errorText);
                        Logger.Instance.LogInfoMessage(argText);
                        Logger.Instance.LogErrorMessage(SetupResources.torneTec_Setup_aborts);
                        Console.Error.WriteLine(errorText);
                        Console.WriteLine(argText);
                        Console.Error.WriteLine(errorText + " " + SetupResources.torneTec_Setup_aborts);

                        // This thread test runs before every UI call and Shutdown in the file.
                        // Direct calls are used on the dispatcher thread, and Dispatcher.Invoke
                        // marshals the call from any other thread.
                        if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                            Release.ThreadedOnSessionLoadedCancelled(false);
                        }
                        else
                        {
                            Dispatcher.Invoke(() => Release.ThreadedOnSessionLoadedCancelled(false));
                        }
                        MsResult = 2;

                        if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                            // Shutdown is only queued here, so OnStartup returns before the mutex
                            // and the session task.
                            Current.Shutdown(2);
                        }
                        else
                        {
                            Dispatcher.Invoke(() => Current.Shutdown(2));
                        }
                        return;
                    }
                }

 #endregion SetupCmd

                // initiallyOwned is true, and createdNew is false when another process already
                // holds a mutex of this name.
                _mutex = new Mutex(true, "torneTec_MasterSetup_2", out bool createdNew);
                hasHandle = createdNew;

                ms = MasterSetupSession.Instance;

                // A second copy is rejected only when the session is exclusive, the mutex already
                // existed and this is not a cascaded call. For example, a user who starts a second
                // copy of an exclusive setup by hand gets exit code 2.
                if (ms.IsExclusive && !createdNew && !cascadedCall)
                {
                    DsErrorState.IncrementErrorCount();

                    // The "already running" box appears only when no action argument was given, so
                    // command-line runs do not block on a dialog. The rejection is logged in both
                    // cases.
                    if (!e.Args.Contains("--install") && !e.Args.Contains("--modify") && !e.Args.Contains("--repair") &&
                        !e.Args.Contains("--uninstall"))
                    {
                        if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                            Release.ThreadedOnSessionLoadedCancelled(false);
                            ModernDialog.ShowMessage(SetupResources.Master_Setup_is_allready_running,
                                SetupResources.torneTec_Master_Setup, MessageBoxButton.OK);
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                                                  {
                                                      Release.ThreadedOnSessionLoadedCancelled(false);
                                                      ModernDialog.ShowMessage(
                                                          SetupResources.Master_Setup_is_allready_running,
                                                          SetupResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                                  });
                        }
                    }

                    Logger.Instance.LogErrorMessage(SetupResources.Master_Setup_is_allready_running);
                    MsResult = 2;

                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        Current.Shutdown(2);
                    }
                    else
                    {
                        Dispatcher.Invoke(() => Current.Shutdown(2));
                    }
                    return;
                }

                // Runs when the session task calls TriggerRaiseInstallSessionLoaded after a
                // successful MasterSetupMain.
                DialogConnector.Obj.SessionLoaded += (sender, args) =>
                    {
                        // Created before SetNotifyIcon because the tray menu and the double-click
                        // handlers read ProgressDialog.
                        ProgressDialog = new ProgressDlg {Visibility = Visibility.Hidden};

                        SetNotifyIcon();

                        if (!CommandParameters.MsCmdLineStates.Unattended)
                        {
                            // An interactive run needs a desktop of at least 1024x768. For
                            // example, 1280x720 fails because 720 < 768, and the run ends with
                            // exit code 1. A null MainWindow skips the check.
                            if (this.MainWindow != null && (((MainWindow) this.MainWindow).StartupDesktopHeight < 768
                                || ((MainWindow) this.MainWindow).StartupDesktopWidth < 1024))
                            {
                                DsErrorState.IncrementErrorCount();

                                string errMsg = string.Format(
                                                              SetupResources.Screen_resolution_to_small,
                                                              DialogConnector.Obj.ItemNamePlural);

                                Logger.Instance.LogErrorMessage(errMsg);

                                if (!CommandParameters.MsCmdLineStates.Unattended)
                                {
                                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                                    {
                                        Release.ThreadedOnSessionLoadedCancelled(false);
                                        ModernDialog.ShowMessage(
                                            errMsg, SetupResources.torneTec_Master_Setup,
                                            MessageBoxButton.OK);
                                    }
                                    else
                                    {
                                        Dispatcher.Invoke(() =>
                                                {
                                                    Release.ThreadedOnSessionLoadedCancelled(false);
                                                    ModernDialog.ShowMessage(
                                                        errMsg, SetupResources.torneTec_Master_Setup,
                                                        MessageBoxButton.OK);
                                                });
                                        }
                                    }

                                    // Exit code 1 marks the screen-size failure. The extra
                                    // IncrementErrorCount keeps ErrorCount above zero for OnExit.
                                    MsResult = 1;

                                DsErrorState.IncrementErrorCount();

                                if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                                {
                                    Current.Shutdown(1);
                                }
                                else
                                {
                                    Dispatcher.Invoke(() => Current.Shutdown(1));
                                }
                                
                            }
                        }
                        else if (ProgressDialog != null)
                        {
                            if (CommandParameters.MsCmdLineStates.ShowProgress)
                            {
                                ProgressDialog.Visibility = Visibility.Visible;
                                ProgressDialog.Activate();
                            }
                            else
                            {
                                ProgressDialog.Visibility = Visibility.Hidden;
                            }
                        }
                    };

                // Created unstarted so the fault continuation below can be attached before Start.
                Task ih = new Task
                        (() =>
                 {
                     bool success = false;
                                    
                     // A negative StartUp result skips MasterSetupMain. A negative result or a
                     // false from MasterSetupMain both lead to the failure branch, and
                     // SessionLoaded is raised only on success.
                     if (ms.StartUp() > -1)
                     {
                         success = ms.MasterSetupMain();
                         if (success) ms.TriggerRaiseInstallSessionLoaded();
                     }

                     if (!success)
                     {
                         DsErrorState.IncrementErrorCount();

                         Logger.Instance.LogErrorMessage(SetupResources.OnStartup_Errors + " " +
                                                         DsBasicInformation.CurrentLogPath);

                         // Uses the generic text unless DsErrorState holds a message. That message
                         // is cleared after it is taken, so it is not reported twice.
                         string errMsg = SetupResources.OnStartup_Errors_ln;

                         if (!string.IsNullOrEmpty(DsErrorState.Message))
                         {
                             errMsg = DsErrorState.Message;
                             DsErrorState.ClearMessage();
                         }

                         if (!CommandParameters.MsCmdLineStates.Unattended)
                         {
                             if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                             {
                                 Release.ThreadedOnSessionLoadedCancelled(false);
                                 DsModernDialog.ShowMessage(errMsg,
                                                            DsBasicInformation.CurrentLogPath,
                                                            SetupResources.torneTec_Master_Setup, MessageBoxButton.OK);
                             }
                             else
                             {
                                 Dispatcher.Invoke(() =>
                                         {
                                             Release.ThreadedOnSessionLoadedCancelled(false);
                                             DsModernDialog.ShowMessage(errMsg,
                                                 DsBasicInformation.CurrentLogPath,
                                                 SetupResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                         });
                             }
                         }

                         // Exit code 3 marks a failed session start.
                         MsResult = 3;

                         DsErrorState.IncrementErrorCount();

                         if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                         {
                             Current?.Shutdown(3);
                         }
                         else
                         {
                             Dispatcher.Invoke(() => Current?.Shutdown(3));
                         }

                         return;
                     }

                     // A successful start with counted errors still records exit code 2.
                     if (DsErrorState.ErrorCount > 0)
                     {
                         MsResult = 2;
                     }

                     // Unattended runs do the work in DialogConnector.Obj.Start on this task and
                     // then shut down with code 0. OnExit turns that 0 into 2 if any errors were
                     // counted.
                     if (CommandParameters.MsCmdLineStates.Unattended)
                     {
                         DialogConnector.Obj.Start();

                         if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                         {
                             Current?.Shutdown();
                         }
                         else
                         {
                             Dispatcher.Invoke(() => Current?.Shutdown());
                         }
                     }
                 });

                // A fault of the session task ends the run as a failed start: logged, shown when
                // interactive, exit code 3.
                ih.ContinueWith(t =>
                {
                    // Logs the innermost exception through the same handler that is used for
                    // unhandled AppDomain exceptions.
                    MsExceptions.HandleUnknownException(this, new UnhandledExceptionEventArgs(t.Exception.GetBaseException(), false));
                    if (!CommandParameters.MsCmdLineStates.Unattended)
                    {
                        Dispatcher.Invoke(() =>
                                {
                                    Release.ThreadedOnSessionLoadedCancelled(false);
                                    DsModernDialog.ShowMessage(SetupResources.OnStartup_Errors_ln,
                                        DsBasicInformation.CurrentLogPath,
                                        SetupResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                });
                    }
                    MsResult = 3;
                    Dispatcher.Invoke(() => Current?.Shutdown(3));
                }, TaskContinuationOptions.OnlyOnFaulted);

                // Session loading runs off the UI thread, so OnStartup returns and the dispatcher
                // keeps running.
                ih.Start();

            }
            catch (Exception exception)
            {
                // The logger may not have a log file yet when startup fails early, so the text
                // goes to FallBackLogger instead.
                if (Logger.Instance.LogFile != null)
                {
                    Logger.Instance.LogErrorMessage(SetupResources.Error_in_Startup, exception.Message);
                    Logger.Instance.LogErrorMessage(SetupResources.Stack_trace, Logger.Instance.GetFullStackTrace(exception));
                    Logger.Instance.LogErrorMessage(SetupResources.OnStartup_Errors + " " +
                                                    DsBasicInformation.CurrentLogPath);
                }
                else
                {
                    FallBackLogger.LogPlainText(string.Format(SetupResources.Error_in_Startup, exception.Message));
                    FallBackLogger.LogPlainText(string.Format(SetupResources.Stack_trace,
                                                              Logger.Instance.GetFullStackTrace(exception)));
                    FallBackLogger.LogPlainText(string.Format(
                                                              SetupResources.OnStartup_Errors + " " +
                                                              DsBasicInformation.CurrentLogPath));
                }

                // The error dialog is shown only in interactive runs. Unattended runs only log the
                // error.
                if (!CommandParameters.MsCmdLineStates.Unattended)
                {
                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        Release.ThreadedOnSessionLoadedCancelled(false);
                        DsModernDialog.ShowMessage(
                            SetupResources.OnStartup_Errors_ln,
                            DsBasicInformation.CurrentLogPath, SetupResources.torneTec_Master_Setup,
                            MessageBoxButton.OK);
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                                {
                                    Release.ThreadedOnSessionLoadedCancelled(false);
                                    DsModernDialog.ShowMessage(SetupResources.OnStartup_Errors_ln,
                                        DsBasicInformation.CurrentLogPath,
                                        SetupResources.torneTec_Master_Setup,
                                        MessageBoxButton.OK);
                                });

                    }
                }

                // MsResult is set to 1, but Shutdown(3) makes the exit code 3, and OnExit copies
                // that nonzero code back into MsResult, so the process ends with 3.
                MsResult = 1;
                Current.Shutdown(3);
            }

        }

        /// <summary>
        /// Builds the tray icon, its Abort menu and its double-click behaviour, then subscribes the
        /// DialogConnector handlers that update it. It is called from the SessionLoaded handler,
        /// and a missing icon resource ends the run with code 3.
        /// </summary>
        internal static void SetNotifyIcon()
        {
            // Removing and then adding again keeps exactly one subscription of the handler,
            // however often this method or the handlers below run.
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            NotifyIcon = new NotifyIcon();

            // Loads the icon from the pack resource of the application.
            Stream iconStream = GetResourceStream(new Uri("pack://application:,,,/Resources/_RC_Tool_B20BX.ico")).Stream;

            if (iconStream != null)
            {
                NotifyIcon.Icon = new System.Drawing.Icon(iconStream);

                // The icon is built for cascaded calls too, but only a top-level run makes it
                // visible.
                if (!cascadedCall)
                {
                    NotifyIcon.Visible = true;
                }

                // Start text of the tray tooltip. The progress and finish handlers replace it
                // later.
                NotifyIcon.SetLongText(SetupResources.torneTec_setup_is_running);

                ContextMenu ctxm = new ContextMenu();
                // Abort must stay at index 0, because OnDisableAbort and the unattended branch
                // address it as MenuItems[0].
                ctxm.MenuItems.Add(SetupResources.Abort, Obj.OnNotifyIconAbortClick);
                NotifyIcon.ContextMenu = ctxm;

                if (CommandParameters.MsCmdLineStates.Unattended)
                {
                    // Abort starts disabled in unattended runs.
                    NotifyIcon.ContextMenu.MenuItems[0].Enabled = false;

                    // On each right-click the second item is removed and rebuilt, so the menu
                    // keeps at most two items. Its label then matches the current visibility of
                    // the dialog: "Hide Progress" while it is visible.
                    NotifyIcon.MouseDown += (s, a) =>
                                      {
                                          if (a.Button == MouseButtons.Right)
                                          {
                                              if (ProgressDialog != null)
                                              {
                                                  if (ctxm.MenuItems.Count > 1)
                                                  {
                                                      ctxm.MenuItems.RemoveAt(1);
                                                  }

                                                  var mi2 = new MenuItem
                                                          (ProgressDialog.Visibility == Visibility.Visible
                                                               ? "Hide Progress"
                                                               : "Show Progress", Obj.ToggleShowProgressClick);
                                                  ctxm.MenuItems.Add(mi2);
                                              }

                                              NotifyIcon.ContextMenu = ctxm;
                                          }
                                      };
                }

                if (!CommandParameters.MsCmdLineStates.Unattended)
                {
                    // In interactive runs a double-click restores and activates the main window.
                    NotifyIcon.DoubleClick += (s, a) =>
                                        {
                                            if (torneTec.SetupGen.MasterSetup.MainWindow.Obj != null)
                                            {
                                                torneTec.SetupGen.MasterSetup.MainWindow.Obj.Show();
                                                torneTec.SetupGen.MasterSetup.MainWindow.Obj.WindowState = WindowState.Normal;
                                                torneTec.SetupGen.MasterSetup.MainWindow.Obj.Activate();
                                            }
                                        };
                }
                else
                {
                    // In unattended runs a double-click shows the progress dialog instead.
                    // Exceptions from Show or Activate are swallowed so the tray click cannot end
                    // the run.
                    NotifyIcon.DoubleClick += (s, a) =>
                                        {
                                            if (ProgressDialog != null)
                                            {
                                                try
                                                {
                                                    ProgressDialog.Show();
                                                    ProgressDialog.Activate();
                                                }
                                                catch (Exception)
                                                {
                                                    // ignored
                                                }
                                            }
                                        };
                }

                // Subscribed only here, after NotifyIcon is created, because these handlers call
                // NotifyIcon without a null check on that path.
                DialogConnector.Obj.DisableAbort += Obj.OnDisableAbort;
                DialogConnector.Obj.InstallationStepDescriptionChanged += Obj.OnInstallationStepDescriptionChanged;
                DialogConnector.Obj.InstallationFinished += Obj.OnInstallationFinished;
            }
            else
            {
                // Without the icon stream the run is counted as an error and shut down with code 3
                // on the dispatcher.
                DsErrorState.IncrementErrorCount();
                FallBackLogger.LogPlainText(string.Format(SetupResources.Icon_Path_not_found,
                                                          "pack://application:,,,/Resources/_RC_Tool_B20BX.ico"));
                FallBackLogger.LogPlainText(SetupResources.torneTec_Setup_aborts);

                Obj.Dispatcher.Invoke(() => Current.Shutdown(3));
            }
        }

        /// <summary>
        /// args.Value is a bool, where true means abort must be disabled. Abort is enabled only
        /// when Value is false and the installation was not aborted. For example, Value false with
        /// no abort enables it. Uninstall runs leave the item as it is. Only the dispatcher-thread
        /// path also closes an open DsModernDialog when disabling.
        /// </summary>
        private void OnDisableAbort(object sender, ValueEventArgs args)
        {

            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            // Does nothing until the tray menu exists and holds the Abort item.
            if (NotifyIcon?.ContextMenu != null && NotifyIcon.ContextMenu.MenuItems.Count > 0)
            {
                if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                {
                    if (DialogConnector.Obj.RunMode != Core.Enums.InstallStateEnum.Uninstall)
                    {
                        NotifyIcon.ContextMenu.MenuItems[0].Enabled =
                            !(bool) args.Value && !DialogConnector.Obj.InstallationAborted;

                        if ((bool) args.Value && DsModernDialog.Dialog != null)
                        {
                            DsModernDialog.Dialog.Close();
                        }
                    }
                }
                else
                {
                    Dispatcher.Invoke(() =>
                                  {
                                      if (DialogConnector.Obj.RunMode
                                          != Core.Enums.InstallStateEnum.Uninstall)
                                      {
                                          NotifyIcon.ContextMenu.MenuItems[0].Enabled =
                                              !(bool) args.Value && !DialogConnector.Obj.InstallationAborted;
                                      }
                                  });
                }
            }
        }

        /// <summary>
        /// Aborting from the tray goes through the main window close button command when that
        /// button exists and is enabled. Otherwise a new CloseButtonCommand is run with the
        /// install-started and unattended flags.
        /// </summary>
        private void OnNotifyIconAbortClick(object sender, EventArgs eventArgs)
        {

            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            if (torneTec.SetupGen.MasterSetup.MainWindow.CloseButton != null && torneTec.SetupGen.MasterSetup.MainWindow.CloseButton.IsEnabled)
            {
                torneTec.SetupGen.MasterSetup.MainWindow.CloseButton.Command.Execute(null);
            }
            else
            {
                CloseButtonCommand cmd = new CloseButtonCommand(DialogConnector.Obj.InstallationStarted,
                                                                CommandParameters.MsCmdLineStates.Unattended);
                cmd.Execute(null);
            }
        }

        /// <summary>
        /// Switches the progress dialog between visible and hidden. Exceptions are swallowed, as in
        /// the double-click handler.
        /// </summary>
        private void ToggleShowProgressClick(object sender, EventArgs e)
        {
            if (ProgressDialog != null)
            {
                try
                {
                    if (ProgressDialog.Visibility == Visibility.Visible)
                    {
                        ProgressDialog.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        ProgressDialog.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Builds the tooltip text from the run mode, then updates the tooltip and the optional
        /// progress file only when a report does not fall below the current overall progress. For
        /// example, with an overall progress of 500, a report of 450 is ignored. An unknown run
        /// mode keeps the unformatted template.
        /// </summary>
        private void OnInstallationStepDescriptionChanged(object sender, ValueEventArgs e)
        {

            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            string actionTextTemplate = SetupResources.A_torneTec_setup_informs;

            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    actionTextTemplate = string.Format(SetupResources.A_torneTec_setup_informs, SetupResources.StatusAction_Installing);
                    break;
                case InstallStateEnum.Modify:
                    actionTextTemplate = string.Format(SetupResources.A_torneTec_setup_informs, SetupResources.StatusAction_Modifying);
                    break;
                case InstallStateEnum.Repair:
                    actionTextTemplate = string.Format(SetupResources.A_torneTec_setup_informs, SetupResources.StatusAction_Repairing);
                    break;
                case InstallStateEnum.Uninstall:
                    actionTextTemplate = string.Format(SetupResources.A_torneTec_setup_informs, SetupResources.StatusAction_Uninstalling);
                    break;
                default:
                    break;
            }

            if (Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                // e.Value must be a ProgressHelper.ProgressState. The cast throws for any other
                // type.
                ProgressHelper.ProgressState progressInformation = (ProgressHelper.ProgressState) e.Value;
                if (progressInformation.StatusProgressValue >= ProgressHelper.MsProgress.CurrentOverAllProgress)
                {
                    NotifyIcon.SetLongText(string.Format(actionTextTemplate,
                                                    progressInformation.StatusPercentText + "%"));
                }
            }
            else
            {
                Dispatcher.Invoke(() =>
                              {
                                  ProgressHelper.ProgressState progressInformation =
                                      (ProgressHelper.ProgressState) e.Value;
                                  if (progressInformation.StatusProgressValue >=
                                      ProgressHelper.MsProgress.CurrentOverAllProgress)
                                  {
                                      NotifyIcon.SetLongText(string.Format(actionTextTemplate,
                                          progressInformation.StatusPercentText + "%"));
                                  }
                              });
            }

            // Progress is written to a file only when a progress file path was given on the
            // command line, and only under the same no-lower-progress rule.
            if (!string.IsNullOrWhiteSpace(CommandParameters.MsCmdLineStates.ProgressFile))
            {
                ProgressHelper.ProgressState ps = (ProgressHelper.ProgressState) e.Value;

                if (ps.StatusProgressValue >= ProgressHelper.MsProgress.CurrentOverAllProgress)
                {
                    ProgressLog.WriteProgressLogFile(CommandParameters.MsCmdLineStates.ProgressFile, ps);
                }
            }
        }

        /// <summary>
        /// Stores the finish state and sets the tooltip to the finish message while
        /// ContentBase.LockHandle is held. On the Invoke path the lock stays held until the
        /// dispatcher has run the update.
        /// </summary>
        protected void OnInstallationFinished(object sender, ValueEventArgs e)
            {

                AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
                AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

                lock (ContentBase.LockHandle)
                    {
                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                        DialogConnector.Obj.FinishState = (Base.Enums.FinishStateEnum) e.Value;

                        NotifyIcon.SetLongText(string.Format(
                                                        SetupResources.A_torneTec_setup_informs,
                                                        FinishViewModel.GetMessage()));
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                                      {
                                          DialogConnector.Obj.FinishState = (Base.Enums.FinishStateEnum) e.Value;

                                          NotifyIcon.SetLongText(
                                              string.Format(SetupResources.A_torneTec_setup_informs,
                                                  FinishViewModel.GetMessage()));
                                      });
                    }
                }
            }

        /// <summary>
        /// Settles the exit code, cleans up the tray icon, logs the result and may self-uninstall,
        /// shut down or restart the machine. The mutex is released last.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {

            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException += MsExceptions.HandleUnknownException;

            // A user-started sequence gets a final 100% report with StatusProgressValue 1000. It
            // goes through the normal step handler, so the tooltip and the progress file both show
            // the finish.
            if (ms != null && ms.SequenceStartedByUser)
            {
                ProgressHelper.ProgressState state = new ProgressHelper.ProgressState()
                                                     {
                                                         StatusPercentText = "100",
                                                         StatusProgressValue = 1000,
                                                         StatusSetupNameText = SetupResources.torneTec_Master_Setup,
                                                         StatusActionText = "Finished"

                                                     };

                OnInstallationStepDescriptionChanged(this, new ValueEventArgs(state));

            }


            Console.WriteLine($@"{DateTime.Now:dd.MM.yyyy HH:mm:ss}: {SetupResources.Finishing_torneTec_Master_Setup}");

            // Clearing the menu and hiding the icon keeps the tray icon from staying on screen
            // after the process ends.
            if (NotifyIcon != null)
                {
                if (NotifyIcon.ContextMenu != null)
                    {
                    NotifyIcon.ContextMenu.MenuItems.Clear();
                    NotifyIcon.ContextMenu = null;
                }

                NotifyIcon.Visible = false;
            }

            // The setup removes its own uninstall entry and itself only when the session was
            // initialized and allows it.
            if ((ms != null) && ms.IsInitialized && ms.CanUninstallMasterSetupAtFinish)
            {
                ms.RemoveReleaseArp();
                ms.UninstallMasterSetup();
            }


            // A nonzero exit code is kept. A zero code with counted errors becomes 2. For example,
            // an unattended Shutdown() after one logged error gives ApplicationExitCode 0, so
            // MsResult and the exit code become 2.
            if (e.ApplicationExitCode != 0)
            {
                MsResult = e.ApplicationExitCode;
            }
            else if (DsErrorState.ErrorCount > 0)
            {
                MsResult = 2;
                e.ApplicationExitCode = MsResult;
            }

            base.OnExit(e);

            Logger.Instance.LogInfoMessage(SetupResources.Decrypt_Your_Software_Hint);

            var returnValue = string.Format(SetupResources.GlobalReturn, MsResult);

            // Nonzero results are logged as errors and a zero result only as trace.
            if (MsResult != 0)
            {
                Logger.Instance.LogErrorMessage(returnValue);
            }
            else
            {
                Logger.Instance.LogTraceMessage(returnValue);
            }
            

            DsLogFile.AddLogfiles();

            // Console output follows the exit code: progress and the result go to stdout on
            // success, and only the result goes to stderr on failure.
            if (e.ApplicationExitCode == 0)
            {
                Console.WriteLine($@"{DateTime.Now:dd.MM.yyyy HH:mm:ss}: 100%");
                Console.WriteLine($@"{DateTime.Now:dd.MM.yyyy HH:mm:ss}: {returnValue}");
            }
            else
            {
                Console.Error.WriteLine(returnValue);
            }

            Console.WriteLine();

            Current.Shutdown(MsResult);
                
            // Machine shutdown takes precedence over a reboot request. The reboot is checked only
            // when no shutdown applies.
            if ((ms != null) && ms.IsInitialized && ms.CanShutDownMachineAtFinish)
                {
                WindowsController.InitiateSystemShutdownNow();
            }
            else if (DialogConnector.Obj.RebootSystemOnAppExit)
                {
                WindowsController.InitiateSystemRebootNow();
            }
            
            // Released only when this process created the mutex. A process that found it already
            // existing does not own it.
            if (hasHandle) _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Handles UI-thread exceptions apart from Logger: it appends directly to the same log path
        /// that OnStartup builds, reports on stderr, and marks the exception handled so the
        /// application keeps running.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            Exception exception = args.Exception;

            string logFilePath = Path.Combine(
                System.IO.Path.GetTempPath(), "torneTecMasterSetup", "torneTec_MasterSetup.log");

            string messageLog = DateTime.Now.ToString(CultureInfo.InvariantCulture)
                                + " ERROR torneTec.SetupGen.MasterSetup"
                              +": Execution ended with error";


            using (TextWriter writer = new StreamWriter(logFilePath, true, System.Text.Encoding.UTF8))
            {
                writer.WriteLine(messageLog);

                // Walks from the outer exception through every InnerException and writes message,
                // source and stack trace for each.
                for (; exception != null; exception = exception.InnerException)
                {
                    writer.Write("Error message : ");
                    writer.WriteLine(exception.Message);
                    writer.Write("Error source  : ");
                    writer.WriteLine(exception.Source);
                    writer.Write("Stack trace   : ");
                    writer.WriteLine(exception.StackTrace);
                }

                writer.WriteLine();
                writer.Close();
            }

            Console.Error.WriteLine(messageLog);
            Console.Error.WriteLine("See log file \"{0}\" for details", logFilePath);

            args.Handled = true;
        }

    }

}
