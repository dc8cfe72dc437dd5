/*
 * Runs the setup application from start to exit. OnStartup sets logging and culture and classifies
 * the parent process. It rejects a bare SetupCmd run and, through a named mutex, a second
 * exclusive instance. It then starts the setup session on a background task whose outcome sets the
 * exit code. When the session reports it is loaded, the tray icon is built and wired to connector
 * events that update its tooltip, switch the abort entry and record the finish state. Static
 * members hold the progress dialog, tray icon and result code that OnExit uses for logging,
 * optional self-uninstall, shutdown or reboot, and mutex release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using torneTec.SetupGen.Helpers.Processes;
using torneTec.SetupGen.Helpers.SystemRestart;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Base.Interfaces;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Content;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Dialogs;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.Exceptions;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Helper.ProgressHelper;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows.Controls;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using MyResources = torneTec.SetupGen.MasterSetup.Properties.Resources;
using PResources = torneTec.SetupGen.MasterSetup.Base.Properties.Resources;
using SetupSession = torneTec.SetupGen.MasterSetup.Main.Session.MasterSetupSession;


namespace torneTec.SetupGen.MasterSetup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region [Fields]
        /// <summary>
        /// Created hidden by the SessionLoaded handler and null until then, which is why every user
        /// of it checks for null. It becomes visible in unattended runs with ShowProgress, or when
        /// toggled from the tray menu.
        /// </summary>
        internal static ProgressDlg ProgressDialog;
        /// <summary>
        /// Named mutex created in OnStartup with initial ownership requested. It is held for the
        /// whole process and released in OnExit only when HasHandle says this process created it.
        /// </summary>
        private static Mutex mutex;
        #endregion
        #region [Properties]
        /// <summary>
        /// Built by SetNotifyIcon once the session is loaded. OnExit clears its menu and hides it,
        /// so the icon does not outlive the process.
        /// </summary>
        internal static Forms.NotifyIcon NotifyIcon { get; set; }
        /// <summary>
        /// True only when the mutex constructor reported createdNew, meaning this process owns the
        /// named mutex and must release it in OnExit.
        /// </summary>
        internal bool HasHandle { get; set; }
        /// <summary>
        /// Set from the parent process name. It lets a nested run pass the exclusivity check, and
        /// it keeps that run's tray icon invisible.
        /// </summary>
        internal static bool CascadedCall { get; set; }
        /// <summary>
        /// Set first in OnStartup so that the static SetNotifyIcon can attach instance handlers
        /// such as OnNotifyIconAbortClick through it.
        /// </summary>
        public static App Obj { get; set; }
        /// <summary>
        /// Exit code reported at the end. 0 is success, 1 is a screen too small or a startup
        /// exception, 2 is command-line misuse, a duplicate instance or counted errors, and 3 is a
        /// failed session start. OnExit replaces it with any nonzero ApplicationExitCode.
        /// </summary>
        internal static int MsResult { get; set; }
        /// <summary>
        /// Assigned from the session singleton only after the argument and mutex checks. If startup
        /// returns earlier it stays null, which is why OnExit tests it for null.
        /// </summary>
        internal IMasterSetupSession MasterSetupSession { get; set; }
        #endregion
        #region [Methods]

        /// <summary>
        /// Validates how the process was started, takes the single-instance mutex and launches the
        /// session task. Each rejection path logs, sets MsResult and shuts down before the task
        /// exists.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Subscribed once here. The later handlers remove and re-add this same handler, so the
            // subscription count stays at one rather than growing.
            AppDomain.CurrentDomain.UnhandledException +=
               new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            // Must come before SetNotifyIcon can run, because that static method reaches instance
            // handlers only through Obj.
            Obj = this;
            // Limits WPF data-binding trace output to critical messages, which keeps ordinary
            // binding warnings out of the trace listeners.
            PresentationTraceSources.DataBindingSource.Switch.Level = System.Diagnostics.SourceLevels.Critical;
            // Cancelling SessionEnding asks Windows not to end the user session (logoff or
            // shutdown) while setup is running.
            this.SessionEnding += delegate(object sender, SessionEndingCancelEventArgs ev)
                {
                    ev.Cancel = true;
                };
            // First set CurrentLogPath to the temporary path
            DsBasicInformation.CurrentLogPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "torneTecMainSetup");
                
            base.OnStartup(e);
            MsResult = 0;
            // Fixes formatting and resource lookup to en-US for the UI thread, independent of the
            // machine locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);

            // The log file is opened under the temporary CurrentLogPath, so every later message,
            // including the rejection paths below, lands there.
            Helper.LogFiles.DsLogFile.InitLogfile(System.IO.Path.Combine(DsBasicInformation.CurrentLogPath, "torneTec_MainSetup.log"));
            bool calledFromSetupCmd = false;
            // A parent whose name contains "torneTec.MasterSetup" marks a nested run
            // (CascadedCall). A parent whose name contains "SetupCmd" marks a command-line run.
            // With no parent information, neither is set.
            if ( Helpers.Processes.DsParentProcess.CurrentParentProcess != null )
            {
                // Both tests are case-sensitive substring matches on the parent's process name.
                CascadedCall = Helpers.Processes.DsParentProcess.CurrentParentProcess.ProcessName.Contains("torneTec.MasterSetup");
                calledFromSetupCmd =  Helpers.Processes.DsParentProcess.CurrentParentProcess.ProcessName.Contains("SetupCmd");
            }
            else
            {
                // With no parent information the run is treated as a normal top-level start:
                // neither nested nor from SetupCmd.
                Logger.Instance.LogTraceMessage("No parent process information found.");
                CascadedCall = false;
            }
            try
            {
                // Args.Contains here is an exact element match. A SetupCmd run with "--install"
                // passes, while "--Install", "/install" or no arguments at all fail and end with
                // exit code 2.
                if (calledFromSetupCmd && 
                    !e.Args.Contains("--install") &&
                    !e.Args.Contains("--modify") &&
                    !e.Args.Contains("--repair") && 
                    !e.Args.Contains("--uninstall"))
                {
                    string message =
                        "SetupCmd.exe can only be used for unattended actions. Use one of the commandline arguments: --install, --modify, --repair, --uninstall";
                    // Shows the arguments actually received, joined with spaces inside angle
                    // brackets, e.g. "<--silent>", so the rejected call can be reproduced.
                    string argumentsMessage = "Currently used commandline arguments: <" + string.Join(" ", e.Args)+ ">";

                    DsErrorState.IncrementErrorCount();
                    Logger.Instance.LogErrorMessage(message);
                    Logger.Instance.LogInfoMessage(argumentsMessage);
                    Logger.Instance.LogErrorMessage(MyResources.torneTec_Setup_aborts);
                    
                    // The reason goes to both the console streams and the log, because a SetupCmd
                    // caller reads the console.
                    Console.Error.WriteLine(message);
                    Console.WriteLine(argumentsMessage);
                    Console.Error.WriteLine(message + " " + MyResources.torneTec_Setup_aborts);
                    // This thread check recurs throughout the file. The same call runs directly
                    // when already on the UI thread and is marshalled through the synchronous
                    // Dispatcher.Invoke otherwise.
                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                        });
                    }
                    // Command-line misuse ends with code 2, before the mutex or session is
                    // touched.
                    MsResult = 2;

                    ShutdownMs(MsResult);
                    return;
                }

               
                bool createdNew;
                // An unprefixed name places the mutex in the session-local namespace. createdNew
                // is false when another process already created it, and in that case this thread
                // does not get ownership.
                mutex = new Mutex(true, "torneTec_MasterSetup_2", out createdNew);
                HasHandle = createdNew;

                MasterSetupSession = SetupSession.Instance;
                // Example: a second interactive start while the first runs gives IsExclusive true,
                // createdNew false and CascadedCall false, so it is rejected with code 2. A start
                // nested under a torneTec.MasterSetup parent continues even without the mutex.
                if (MasterSetupSession.IsExclusive && !createdNew && !CascadedCall)
                {
                    DsErrorState.IncrementErrorCount();
                    // The "already running" dialog appears only when no action argument was given.
                    // Runs with --install, --modify, --repair or --uninstall get only the log
                    // entry below.
                    if (!e.Args.Contains("--install") &&
                     !e.Args.Contains("--modify") &&
                    !e.Args.Contains("--repair") &&
                    !e.Args.Contains("--uninstall")
                    )
                    {
                        if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                        {
                            Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                            ModernDialog.ShowMessage(MyResources.Master_Setup_is_allready_running,
                            MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                            {
                                Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                                ModernDialog.ShowMessage(MyResources.Master_Setup_is_allready_running,
                                MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                            });
                        }
                    }
                    Logger.Instance.LogErrorMessage(MyResources.Master_Setup_is_allready_running);
                    MsResult = 2;
                    ShutdownMs(MsResult);
                    return;
                }
                // Attach to SessionLoaded event
                DialogConnector.Obj.SessionLoaded += (sender, args) =>
                {
                    ProgressDialog = new ProgressDlg();
                    // Starts hidden. Only the unattended branch below may show it, and only when
                    // ShowProgress is set.
                    ProgressDialog.Visibility = Visibility.Hidden;
                    // The tray icon and its connector subscriptions are created here, once per
                    // SessionLoaded event.
                    SetNotifyIcon();
                    if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                    {
                        // Example: a 1280x720 desktop fails because its height of 720 is below
                        // 768, and the run ends with code 1. A 1024x768 desktop passes both
                        // limits.
                        if (MainWindow != null &&
                            (((MainWindow)MainWindow).StartupDesktopHeight < 768 || ((MainWindow)MainWindow).StartupDesktopWidth < 1024))
                        {
                            DsErrorState.IncrementErrorCount();
                            // The message is formatted with the connector's ItemNamePlural.
                            string errMsg = string.Format(MyResources.Screen_resolution_to_small, DialogConnector.Obj.ItemNamePlural);
                            Logger.Instance.LogErrorMessage(errMsg);
                            if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                            {
                                if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                                {
                                    Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                                    ModernDialog.ShowMessage(errMsg,
                                    MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                }
                                else
                                {
                                    Dispatcher.Invoke(() =>
                                    {
                                        Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                                        ModernDialog.ShowMessage(errMsg,
                                        MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                    });
                                }
                            }
                            MsResult = 1;
                            DsErrorState.IncrementErrorCount();
                            ShutdownMs(MsResult);
                            return;
                        }
                    }
                    else
                    {
                        // Unattended runs skip the resolution check. Whether progress shows
                        // depends only on the ShowProgress command-line state.
                        if (ProgressDialog != null)
                        {
                            if (Core.CommandParameters.MsCmdLineStates.ShowProgress)
                            {
                                ProgressDialog.Visibility = Visibility.Visible;
                                ProgressDialog.Activate();
                            }
                            else
                            {
                                ProgressDialog.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                };

                // Created without starting, so the fault continuation can be attached before the
                // body runs. Task.Start from here uses the default scheduler, so the body runs off
                // the UI thread and reaches the UI only through Dispatcher.Invoke.
                Task installTask = new Task(() =>
                {
                    int startUpResult = MasterSetupSession.StartUp();
                    // Short-circuit: when StartUp returns -1 or less, MasterSetupMain is not
                    // called. Either failure increments the error count that is checked further
                    // down.
                    if( startUpResult > -1 && MasterSetupSession.MasterSetupMain())
                    {
                        MasterSetupSession.TriggerRaiseInstallSessionLoaded();
                    }
                    else
                    {
                        DsErrorState.IncrementErrorCount();
                    }
                    // Set inside the synchronous Dispatcher.Invoke, so its value is already
                    // visible to the task when the Invoke call returns.
                    bool userQuits = false;
                    if (MasterSetupSession.EvaluatePendingRestart())
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // OK means the user quits: the setup shuts down with code 0. Any other
                            // answer sets Ignorependingreboot and the run continues.
                            MessageBoxResult dialogResult = Helper.Dialog.DsPendingRebootDialog.ShowMessage(
                                PResources.Pending_reboot_was_detected,
                                MyResources.torneTec_Master_Setup, MessageBoxButton.OKCancel, false);
                            if (dialogResult != MessageBoxResult.OK)
                            {
                                Core.CommandParameters.MsCmdLineStates.Ignorependingreboot = true;
                                Logger.Instance.LogInfoMessage(MyResources.User_Ignores_Pending_Restart);
                            }
                            else
                            {
                                Logger.Instance.LogInfoMessage(MyResources.User_has_decided_to_quit_the_setup);
                                ShutdownMs(0);
                                userQuits = true;
                            }
                        });
                    }
                    // Returns after a quit so the error and unattended branches below do not run a
                    // second shutdown or start the installation.
                    if (userQuits)
                    {
                        return;
                    }
                    if (DsErrorState.ErrorCount > 0)
                    {
                        Logger.Instance.LogErrorMessage(MyResources.OnStartup_Errors + " " + DsBasicInformation.CurrentLogPath);
                        // Uses the specific error text recorded in DsErrorState when there is one,
                        // otherwise the generic start-up error text. The message is then cleared
                        // so it is not shown again.
                        string errMsg = string.IsNullOrEmpty(DsErrorState.Message) ? MyResources.OnStartup_Errors_ln : DsErrorState.Message;
                        DsErrorState.ClearMessage();
                        DsErrorState.IncrementErrorCount(); // we need to increment the error state counter once more
                        // The dialog names the log folder and is shown only in interactive runs.
                        // Both modes end with exit code 3.
                        if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                        {
                            Dispatcher.Invoke(() =>
                                              {
                                                  Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                                                  DsModernDialog.ShowMessage(errMsg,
                                                      DsBasicInformation.CurrentLogPath,
                                                      MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                                              });
                        }
                        MsResult = 3;
                        ShutdownMs(MsResult);
                        return;
                    }
                    if (DsErrorState.ErrorCount > 0)
                    {
                        MsResult = 2;
                    }
                    // In unattended mode the task itself starts the installation and shuts down
                    // afterwards. In interactive mode the task just ends and the UI drives the
                    // rest.
                    if (Core.CommandParameters.MsCmdLineStates.Unattended)
                    {
                        DialogConnector.Obj.Start();
                        ShutdownMs(MsResult);
                    }
                });
            // A fault of the session task ends the run as a failed start: logged, shown when
            // interactive, exit code 3.
            installTask.ContinueWith(t =>
            {
                // GetBaseException passes the innermost cause of the task's AggregateException to
                // the shared unknown-exception handler.
                MsExceptions.HandleUnknownException(this, new UnhandledExceptionEventArgs(t.Exception.GetBaseException(), false));
                if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                {
                    Dispatcher.Invoke(() =>
                    {
                        Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                        DsModernDialog.ShowMessage(MyResources.OnStartup_Errors_ln,
                            DsBasicInformation.CurrentLogPath, MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                    });
                }
                MsResult = 3;
                ShutdownMs(MsResult);
            }, TaskContinuationOptions.OnlyOnFaulted);
            // Started last, after the SessionLoaded handler and the fault continuation are
            // attached.
            installTask.Start();
            }
            catch(Exception ex)
            {
                    // When the logger has no log file, the same three messages go to the
                    // plain-text fallback logger instead.
                    if ( Logger.Instance.LogFile != null)
                    {
                        Logger.Instance.LogErrorMessage(MyResources.Error_in_Startup, ex.Message);
                        Logger.Instance.LogErrorMessage(MyResources.Stack_trace, Logger.Instance.GetFullStackTrace(ex));
                        Logger.Instance.LogErrorMessage(MyResources.OnStartup_Errors + " " + DsBasicInformation.CurrentLogPath);
                    }
                    else
                    {
                        Helper.LogFiles.FallBackLogger.LogPlainText(String.Format(MyResources.Error_in_Startup, ex.Message));
                        Helper.LogFiles.FallBackLogger.LogPlainText(String.Format(MyResources.Stack_trace, Logger.Instance.GetFullStackTrace(ex)));
                        Helper.LogFiles.FallBackLogger.LogPlainText(String.Format(MyResources.OnStartup_Errors + " " + DsBasicInformation.CurrentLogPath));                
                    }
                 
                if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                {
                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                        DsModernDialog.ShowMessage(MyResources.OnStartup_Errors_ln,
                        DsBasicInformation.CurrentLogPath, MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                        Pages.Release.ThreadedOnSessionLoadedCancelled(false);
                        DsModernDialog.ShowMessage(MyResources.OnStartup_Errors_ln,
                        DsBasicInformation.CurrentLogPath, MyResources.torneTec_Master_Setup, MessageBoxButton.OK);
                        });
                    }

                }
                // MsResult is set to 1, but the shutdown below passes 3. OnExit copies any nonzero
                // exit code into MsResult, so 3 is what gets reported.
                MsResult = 1;
                Application.Current?.Shutdown(3);
            }
        }

        /// <summary>
        /// Single exit path for most early exits. When called from a worker thread it blocks on
        /// Dispatcher.Invoke until Shutdown has been called on the UI thread. When no Application
        /// exists, nothing happens.
        /// </summary>
        private void ShutdownMs(int exitCode = 0)
        {
            if (Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                Application.Current?.Shutdown(exitCode);
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    Application.Current?.Shutdown(exitCode);
                });
            }
        }

        /// <summary>
        /// Builds the tray icon, its context menu and double-click behaviour, then subscribes the
        /// instance handlers to connector events. It is static and reaches the instance only
        /// through Obj.
        /// </summary>
        internal static void SetNotifyIcon()
        {
            // Remove-then-add keeps a single subscription of the handler that OnStartup
            // registered.
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            NotifyIcon = new Forms.NotifyIcon();
            Stream icoResourceStream =
                GetResourceStream(new Uri("pack://application:,,,/Resources/_RC_Tool_B20BX.ico")).
                    Stream;
            if (icoResourceStream != null)
            {
                NotifyIcon.Icon = new Drawing.Icon(icoResourceStream);
                if(!CascadedCall)
                {
                    // A nested run keeps its icon invisible, so only the outer setup shows in the
                    // tray.
                    NotifyIcon.Visible = true;
                }
                NotifyIcon.SetLongText(MyResources.torneTec_setup_is_running);

                Forms.ContextMenu ctxm = new Forms.ContextMenu();
                // Item 0 is always the Abort entry. OnDisableAbort and the unattended branch below
                // rely on that index.
                ctxm.MenuItems.Add(MyResources.Abort, Obj.OnNotifyIconAbortClick);
                NotifyIcon.ContextMenu = ctxm;
                if (Core.CommandParameters.MsCmdLineStates.Unattended)
                {
                    // Unattended runs cannot be aborted from the tray. A right click instead
                    // rebuilds item 1 as a progress toggle.
                    NotifyIcon.ContextMenu.MenuItems[0].Enabled = false;
                    NotifyIcon.MouseDown += (s, a) =>
                    {
                        if (a.Button == Forms.MouseButtons.Right)
                        {
                            if (ProgressDialog != null) 
                            {
                                // Removing the old item 1 before adding the new one keeps the menu
                                // at two items. The label shows the action that fits the dialog's
                                // current visibility.
                                if (ctxm.MenuItems.Count > 1) ctxm.MenuItems.RemoveAt(1);
                                Forms.MenuItem miProgress = new Forms.MenuItem(
                                    (ProgressDialog.Visibility == Visibility.Visible
                                         ? "Hide Progress"
                                         : "Show Progress"), Obj.ToggleShowProgressClick);
                                ctxm.MenuItems.Add(miProgress);
                            }
                            NotifyIcon.ContextMenu = ctxm;
                        }
                    };
                }
                if (!Core.CommandParameters.MsCmdLineStates.Unattended)
                {
                    //Wire-up an event that shows the main window when it's double-clicked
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
                    // In unattended mode a double click shows the progress dialog instead of a
                    // main window. Exceptions from showing it are ignored.
                    NotifyIcon.DoubleClick += (s, a) =>
                    {
                        if (ProgressDialog != null)
                        {
                            try
                            {
                                ProgressDialog.Show();
                                ProgressDialog.Activate();
                            }
                            catch (Exception){}
                        }
                    };
                }
                // These connector events drive the tooltip, the abort entry and the finish state
                // for the rest of the run.
                DialogConnector.Obj.DisableAbort += Obj.OnDisableAbort;
                DialogConnector.Obj.InstallationStepDescriptionChanged += Obj.OnInstallationStepDescriptionChanged;
                DialogConnector.Obj.InstallationFinished += Obj.OnInstallationFinished;
            }
            else
            {
                // Without the icon the run is counted as an error and ends with exit code 3.
                // Messages go to the fallback logger.
                DsErrorState.IncrementErrorCount();
                Helper.LogFiles.FallBackLogger.LogPlainText(String.Format(MyResources.Icon_Path_not_found, "pack://application:,,,/Resources/_RC_Tool_B20BX.ico"));
                Helper.LogFiles.FallBackLogger.LogPlainText(MyResources.torneTec_Setup_aborts);
                Obj.Dispatcher.Invoke(() =>
                                      {
                                          Application.Current?.Shutdown(3);
                                      });
            }
        }

        /// <summary>
        /// args.Value carries a bool where true means abort must be disabled.
        /// </summary>
        private void OnDisableAbort(object sender, ValueEventArgs args)
        {
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            if (NotifyIcon?.ContextMenu != null)
            {
                if (NotifyIcon.ContextMenu.MenuItems.Count > 0)
                {
                    if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                    {
                        if (DialogConnector.Obj.RunMode != InstallStateEnum.Uninstall)
                        {
                            // Example: Value false with no abort so far enables Abort, while Value
                            // true or an earlier abort disables it. Uninstall mode leaves the
                            // entry unchanged.
                            NotifyIcon.ContextMenu.MenuItems[0].Enabled = !((bool) args.Value) &&
                                                                          !DialogConnector.Obj.InstallationAborted;

                            // When abort becomes disabled, any dialog still open through
                            // DsModernDialog is closed.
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
                                              if(DialogConnector.Obj.RunMode != InstallStateEnum.Uninstall)
                                              {
                                                  NotifyIcon.ContextMenu.MenuItems[0].Enabled = !((bool)args.Value) &&
                                                                                                !DialogConnector.Obj.InstallationAborted;
                                                  if ((bool) args.Value && DsModernDialog.Dialog != null)
                                                  {
                                                      DsModernDialog.Dialog.Close();
                                                  }
                                              }
                                          });                        
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the main window's Close button command while that button exists and is enabled.
        /// Otherwise it builds a CloseButtonCommand from the installation-started and unattended
        /// states, so aborting works without a usable main window.
        /// </summary>
        private void OnNotifyIconAbortClick(object sender, EventArgs eventArgs)
        {
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            if (torneTec.SetupGen.MasterSetup.MainWindow.CloseButton != null && torneTec.SetupGen.MasterSetup.MainWindow.CloseButton.IsEnabled)
            {
                torneTec.SetupGen.MasterSetup.MainWindow.CloseButton.Command.Execute(null);
            }
            else
            {
                CloseButtonCommand closeButtonCommand =
                  new CloseButtonCommand(DialogConnector.Obj.InstallationStarted, Core.CommandParameters.MsCmdLineStates.Unattended);
                closeButtonCommand.Execute(null);
            }
        }

        /// <summary>
        /// Flips the progress dialog between Visible and Hidden. Exceptions are ignored so a tray
        /// click cannot end the run.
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
                catch (Exception){}
            }
        }
        
        /// <summary>
        /// Mirrors progress into the tray tooltip and, when a progress file is configured, into
        /// that file. In both places a report is used only if it is not behind the overall
        /// progress.
        /// </summary>
        private void OnInstallationStepDescriptionChanged(object sender, ValueEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            string messageFormat;
            // The run mode selects the action word inserted into the shared resource text. The
            // result then serves as the format string for the percent text. An unknown mode uses
            // the resource text unchanged.
            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    messageFormat = String.Format(MyResources.A_torneTec_setup_informs, MyResources.StatusAction_Installing);
                    break;
                case InstallStateEnum.Modify:
                    messageFormat = String.Format(MyResources.A_torneTec_setup_informs, MyResources.StatusAction_Modifying);
                    break;
                case InstallStateEnum.Repair:
                    messageFormat = String.Format(MyResources.A_torneTec_setup_informs, MyResources.StatusAction_Repairing);
                    break;
                case InstallStateEnum.Uninstall:
                    messageFormat = String.Format(MyResources.A_torneTec_setup_informs, MyResources.StatusAction_Uninstalling);
                    break;
                default:
                    messageFormat = MyResources.A_torneTec_setup_informs;
                    break;
            }

            if (Dispatcher.Thread.Equals(Thread.CurrentThread)) 
            {
                ProgressState progressState = (ProgressState)e.Value;
                // Reports whose StatusProgressValue is below MsProgress.CurrentOverAllProgress are
                // skipped, so a late step cannot move the tooltip backwards.
                if(progressState.StatusProgressValue >= MsProgress.CurrentOverAllProgress)
                {
                    // The percent text gets a "%" appended, e.g. "42" becomes "42%".
                    NotifyIcon.SetLongText(String.Format(messageFormat, progressState.StatusPercentText + "%"));

                }
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    ProgressState progressState = (ProgressState)e.Value;
                    if(progressState.StatusProgressValue >= MsProgress.CurrentOverAllProgress )
                    {
                        NotifyIcon.SetLongText(String.Format(messageFormat, progressState.StatusPercentText + "%"));

                    }
                });
            }
            // The progress file is written on the calling thread, not through the dispatcher, and
            // only when the ProgressFile option is non-blank.
            if (!string.IsNullOrWhiteSpace(Core.CommandParameters.MsCmdLineStates.ProgressFile))
            {
                ProgressState progressState = (ProgressState)e.Value;
                if (progressState.StatusProgressValue >= MsProgress.CurrentOverAllProgress)
                {
                    Helper.LogFiles.ProgressLog.WriteProgressLogFile(Core.CommandParameters.MsCmdLineStates.ProgressFile,
                        progressState);
                }
            }
        }

        /// <summary>
        /// Stores the finish state from args.Value, a FinishStateEnum, and shows the matching
        /// finish message in the tooltip.
        /// </summary>
        protected void OnInstallationFinished(object sender, ValueEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            // Both steps run under the shared content lock, so the finish state and tooltip are
            // updated together relative to other holders of that lock.
            lock (ContentBase.LockHandle)
            {
                if (Dispatcher.Thread.Equals(Thread.CurrentThread))
                {
                    DialogConnector.Obj.FinishState = (FinishStateEnum) e.Value;
                    NotifyIcon.SetLongText(String.Format(MyResources.A_torneTec_setup_informs, FinishViewModel.GetMessage(null)));
                }
                else
                {
                    Dispatcher.Invoke(() =>
                                      {
                                          DialogConnector.Obj.FinishState = (FinishStateEnum)e.Value;
                                          NotifyIcon.SetLongText(String.Format(MyResources.A_torneTec_setup_informs, FinishViewModel.GetMessage(null)));
                                      });
                }
            }
        }

        /// <summary>
        /// Finalizes the run in a fixed order: progress notice, tray cleanup, optional
        /// self-uninstall, exit-code resolution, logging, then shutdown or reboot and mutex
        /// release.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException -= MsExceptions.HandleUnknownException;
            AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(MsExceptions.HandleUnknownException);
            // if the sequence was started by the user we show a final notification -> status 100 % 
            if (MasterSetupSession != null && MasterSetupSession.SequenceStartedByUser)
            {
                // This final report uses StatusProgressValue 1000 so it passes the progress filter
                // in OnInstallationStepDescriptionChanged whenever the overall progress is not
                // above 1000.
                var finalProgress = new ProgressState()
                {
                    StatusPercentText = "100",
                    StatusProgressValue = 1000,
                    StatusSetupNameText = MyResources.torneTec_Master_Setup,
                    StatusActionText = "Finished"
                };
                OnInstallationStepDescriptionChanged(this,
                    new ValueEventArgs(finalProgress));
            }
            Console.WriteLine("{0:HH:mm:ss}: {1}", DateTime.Now, MyResources.Finishing_torneTec_Master_Setup);

            if (NotifyIcon != null)
            {
                if (NotifyIcon.ContextMenu != null)
                {
                    // The menu items are cleared and the icon hidden before exit, so no tray entry
                    // stays behind after the process ends.
                    NotifyIcon.ContextMenu.MenuItems.Clear();
                    NotifyIcon.ContextMenu = null;
                }
                NotifyIcon.Visible = false;
            }
            if (MasterSetupSession != null && MasterSetupSession.IsInitialized)
            {
                // Self-uninstall is attempted only for an initialized session that allows it. The
                // ARP entry is removed first, then the master setup is uninstalled.
                if (MasterSetupSession.CanUninstallMasterSetupAtFinish)
                {
                    MasterSetupSession.RemoveReleaseArp();
                    MasterSetupSession.UninstallMasterSetup();
                }
            }
           

            // A nonzero exit code always wins. A zero code with counted errors becomes 2: for
            // example Shutdown(0) after one logged error exits with 2.
            if (e.ApplicationExitCode != 0)
            {
                MsResult = e.ApplicationExitCode;
            }
            else
            {
                if (DsErrorState.ErrorCount > 0)
                {
                    MsResult = 2;
                    e.ApplicationExitCode = MsResult;
                }
            }

            base.OnExit(e);
            
            Logger.Instance.LogInfoMessage(MyResources.Decrypt_Your_Software_Hint);

            var returnMessage = String.Format(MyResources.GlobalReturn, MsResult);
            // A nonzero result is logged as an error, a zero result only at trace level.
            if (MsResult !=0)
            {
                Logger.Instance.LogErrorMessage(returnMessage);
            }
            else
            {
                Logger.Instance.LogTraceMessage(returnMessage);
            }

            Helper.LogFiles.DsLogFile.AddLogfiles();
            // The 100% console line is printed only when the process exit code is zero.
            if (e.ApplicationExitCode == 0)
            {
                Console.WriteLine("{0:HH:mm:ss}: 100%", DateTime.Now);
                Console.WriteLine("{0:HH:mm:ss}: {1}", DateTime.Now, returnMessage);
            }
            Console.WriteLine();
            Application.Current?.Shutdown(MsResult);
            if (MasterSetupSession != null && MasterSetupSession.IsInitialized)
            {
                // For an initialized session, a machine shutdown takes precedence over the reboot
                // request. Without an initialized session only the reboot request is checked.
                if (MasterSetupSession.CanShutDownMachineAtFinish)
                {
                    WindowsController.InitiateSystemShutdownNow();
                }
                else
                {
                    if (DialogConnector.Obj.RebootSystemOnAppExit)
                    {
                        WindowsController.InitiateSystemRebootNow();
                    }
                }
            }
            else
            {
                if (DialogConnector.Obj.RebootSystemOnAppExit)
                {
                    WindowsController.InitiateSystemRebootNow();
                }
            }
            // Only the process that created the named mutex releases it. This runs on the UI
            // thread, the same thread that acquired it in OnStartup.
            if (HasHandle)
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Writes the exception chain to the default temporary log and to standard error. It then
        /// marks the exception handled, which stops WPF from ending the process for this dispatcher
        /// exception.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            Exception e = args.Exception;
            var logFile = Helper.LogFiles.DsLogFile.DefaultTempLogFile;

            string message = DateTime.Now.
                                   ToString(CultureInfo.InvariantCulture) +
                               " ERROR torneTec.SetupGen.MasterSetup: " +
                                "Execution ended with error";
            // The log file is opened in append mode, so earlier entries stay and each failure adds
            // a new block.
            using (TextWriter tw = new StreamWriter(logFile, true, Encoding.UTF8))
            {
                tw.WriteLine(message);
                // Walks the InnerException chain, writing message, source and stack trace for each
                // level until the innermost exception is reached.
                while (e != null)
                {
                    tw.Write("Error message : ");
                    tw.WriteLine(e.Message);
                    tw.Write("Error source  : ");
                    tw.WriteLine(e.Source);
                    tw.Write("Stack trace   : ");
                    tw.WriteLine(e.StackTrace);
                    e = e.InnerException;
                }
                tw.WriteLine();
                tw.Close();
            }
            Console.Error.WriteLine(message);
            Console.Error.WriteLine("See log file \"{0}\" for details", logFile);
            args.Handled = true;
        }
        #endregion
    }
}
