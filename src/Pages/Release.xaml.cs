/*
 * Runs the wizard page that shows disk-space bars and two post-install checkboxes, one for
 * shutting down after installation and one for starting the installation manager. The page is
 * enabled only after the install session is loaded. Static members reach the live page through
 * Obj. Methods called from elsewhere therefore rely on the constructor having run, and on Obj's
 * DataContext being the ReleaseViewModel that ThreadedOnSessionLoaded assigns. The constructor
 * either loads at once or waits for DialogConnector's SessionLoaded or SessionLoadedCancelled
 * event, and each handler moves its work onto the UI thread. OnRunModeChanged writes run-mode
 * texts into the view model, and the checkbox handlers write user choices back to DialogConnector
 * and set dirty flags that SetPostInstallCheckboxRunIm checks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.Export;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Pages.Interfaces;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Main.Session;

namespace torneTec.SetupGen.MasterSetup.Pages
{
    public partial class Release : PageBase, IContent
    {
        //the 'SessionLoaded' flag is to distinguish between states
        //   loaded (true), cancelled (false), or page opened but not loaded (null)
        public static bool? SessionLoaded;
        /// <summary>
        /// Hold the labels for the current run mode, set by OnRunModeChanged; they stay empty until
        /// it first runs. startImText is put back on the start-IM label whenever the shutdown box
        /// is unchecked.
        /// </summary>
        private static string shutdownText = string.Empty;
        private static string startImText = String.Empty;
        
        #region property
        /// <summary>
        /// Recomputed from scratch on every SetDiskSpaceItems call; it is true when either
        /// displayed volume reports Error.
        /// </summary>
        public static bool HasDiskSpaceErrors { get; set; }

        /// <summary>
        /// Set when the user clicks the shutdown box and cleared in the constructor.
        /// </summary>
        private static bool DirtyFlagShutDownCheckBox { get; set; }
        
        /// <summary>
        /// Set when the user clicks the start-IM box; while true, SetPostInstallCheckboxRunIm keeps
        /// the connector value instead of computing a run-mode default.
        /// </summary>
        private static bool DirtyFlagStartImCheckBox { get; set; }
        
        /// <summary>
        /// Snapshot of DialogConnector.ShutdownAfterInstallation taken at the end of the
        /// constructor; ResetCheckboxShutdown restores it.
        /// </summary>
        private static bool InitialShutDownCheckBoxChecked { get; set; }
        
        /// <summary>
        /// Snapshot of DialogConnector.StartInstallationManager taken at the end of the
        /// constructor; ResetRunImCheckBox restores it.
        /// </summary>
        private static bool InitialStartImCheckBoxChecked { get; set; }

        /// <summary>
        /// Static alias of the LeftDiskSpace element, so that the static ShowLeftDiskSpaceItem can
        /// reach it; it is null until a page has been constructed.
        /// </summary>
        private static StackPanel LeftDiskSpaceItem { get; set; }

        #endregion property

        /// <summary>
        /// The most recently constructed page; every static method that touches the view model goes
        /// through it.
        /// </summary>
        internal static Release Obj;

        /// <summary>
        /// Hides the base member of the same name. Collapsed, unlike Hidden, gives up the panel's
        /// layout space.
        /// </summary>
        public new static void ShowLeftDiskSpaceItem(bool show)
        {
            if (show)
            {
                LeftDiskSpaceItem.Visibility = Visibility.Visible;
            }
            else
            {
                LeftDiskSpaceItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The first bar shows the volume whose name starts with the system drive root, and the
        /// second shows the first other volume flagged IsRequired. Example: for items C:, D:
        /// (required) and E: (required), the first bar is C:, the second is D:, and E: is only
        /// logged.
        /// </summary>
        public static void SetDiskSpaceItems(List<DiskSpaceItem> items)
        {
            var viewModel = (ReleaseViewModel)Release.Obj.DataContext;
            HasDiskSpaceErrors = false;

            // Get the System drive letter
            var systemRootLetter = Path.GetPathRoot(Environment.SystemDirectory);
            
            // remove trailing backslash
            if (systemRootLetter.EndsWith(@"\"))
            {
                systemRootLetter = systemRootLetter.Substring(0, systemRootLetter.Length - 1);   
            }

            
            // Find returns the first match or null; the comparison ignores case, so "c:" also
            // matches.
            var firstItem = items.Find(e => e.Volume.StartsWith(systemRootLetter, StringComparison.CurrentCultureIgnoreCase));

            viewModel.__FirstDiskSpacePathLetter = firstItem.Volume;
            viewModel.__FirstDiskSpaceDescription = firstItem.Description;
            viewModel.__FirstDiskSpaceRequiredWidth = firstItem.RequiredPercentage;
            viewModel.__FirstDiskSpaceUsedWidth = firstItem.UsedPercantge;
                
            // On error the required bar is forced to full width, so the whole bar is drawn in the
            // error colours.
            if (firstItem.Error)
            {
                // Has error
                viewModel.__FirstDiskSpaceRequiredBackground = ReleaseViewModel.ErrorDiskSpaceRequiredBackground;
                viewModel.__FirstDiskSpaceUsedBackground = ReleaseViewModel.ErrorDiskSpaceUsedBackground;
                viewModel.__FirstDiskSpaceRequiredWidth = 100;
                HasDiskSpaceErrors = true;
            }
            else
            {
                viewModel.__FirstDiskSpaceRequiredBackground = ReleaseViewModel.DefaultDiskSpaceRequiredBackground;
                viewModel.__FirstDiskSpaceUsedBackground = ReleaseViewModel.DefaultDiskSpaceUsedBackground;
            }
            
            // Skips the system volume and any volume not flagged IsRequired; only the first
            // qualifying volume is shown.
            var secondItem = items.Find(e => !e.Volume.StartsWith(systemRootLetter, StringComparison.CurrentCultureIgnoreCase) && e.IsRequired);
            
            // When no second volume qualifies the bar is hidden, and its other view-model values
            // keep whatever they held before.
            viewModel.__SecondDiskSpaceVisible = secondItem != null
                ? Visibility.Visible
                : Visibility.Collapsed;
            
            if (secondItem != null)
            {
                // at least one other volume was required
                viewModel.__SecondDiskSpacePathLetter = secondItem.Volume;
                viewModel.__SecondDiskSpaceDescription = secondItem.Description;
                viewModel.__SecondDiskSpaceRequiredWidth = secondItem.RequiredPercentage;
                viewModel.__SecondDiskSpaceUsedWidth = secondItem.UsedPercantge;
                
                if (secondItem.Error)
                {
                    // Has error
                    viewModel.__SecondDiskSpaceRequiredBackground = ReleaseViewModel.ErrorDiskSpaceRequiredBackground;
                    viewModel.__SecondDiskSpaceUsedBackground = ReleaseViewModel.ErrorDiskSpaceUsedBackground;
                    viewModel.__SecondDiskSpaceRequiredWidth = 100;
                    HasDiskSpaceErrors = true;
                }
                else
                {
                    viewModel.__SecondDiskSpaceRequiredBackground = ReleaseViewModel.DefaultDiskSpaceRequiredBackground;
                    viewModel.__SecondDiskSpaceUsedBackground = ReleaseViewModel.DefaultDiskSpaceUsedBackground;
                }
            }
            
            // log all entries
            foreach (var item in items)
            {
                // Every item is traced, including those not shown in either bar.
                Logger.Instance.LogTraceMessage($"Volume: {item.Volume}, total: {item.Total}, used: {item.Used}, required: {item.Required}, remark: '{item.Remark}'.");
            }
        }
        
        /// <summary>
        /// Restores the constructor snapshot into both the connector and the view model; the dirty
        /// flag is left unchanged.
        /// </summary>
        public static void ResetRunImCheckBox()
        {
            DialogConnector.Obj.StartInstallationManager = InitialStartImCheckBoxChecked;
            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = DialogConnector.Obj.StartInstallationManager;
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the checkbox's layout space, so the surrounding elements
        /// do not move.
        /// </summary>
        public static void ShowImCheckBox(bool show)
        {
            Logger.Instance.LogTraceMessage(string.Format("Setting Installation Manager checkbox visibility to: {0}", show));
            if (show)
            {
                ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerVisibility = Visibility.Visible;
            }
            else
            {
                ((ReleaseViewModel)Release.Obj.DataContext).__CbxStartInstallationManagerVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Restores the shutdown choice, then refreshes the start-IM label, because that label
        /// depends on the shutdown box: checked gives the after_Reboot text, unchecked gives the
        /// run-mode text.
        /// </summary>
        public static void ResetCheckboxShutdown()
        {
            DialogConnector.Obj.ShutdownAfterInstallation = InitialShutDownCheckBoxChecked;
            ((ReleaseViewModel) Release.Obj.DataContext).__CbxShutdownChecked = DialogConnector.Obj.ShutdownAfterInstallation;
            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartIMText = ((ReleaseViewModel) Release.Obj.DataContext).__CbxShutdownChecked? Properties.Resources.after_Reboot : startImText;
        }
        
        /// <summary>
        /// Takes the connector value when recorded data applies or the user has touched the box.
        /// Otherwise it picks a default by RunMode: Uninstall and Repair always give unchecked, and
        /// Install and unknown modes give checked only when there is no override and
        /// RunSessionManagerDefault is set.
        /// </summary>
        public static void SetPostInstallCheckboxRunIm()
        {
            if (DialogConnector.Obj.UseRecordedDataRunIm || DirtyFlagStartImCheckBox)
            {
                ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = DialogConnector.Obj.StartInstallationManager;
            }
            else
            {
                // Only the view model's checked state is written in these branches.
                switch (DialogConnector.Obj.RunMode)
                {
                    case InstallStateEnum.Uninstall:
                        if (DialogConnector.Obj.RunSessionManagerDefault)
                        {                           
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        else
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        break;
                    // With no override and RunSessionManagerDefault set, Modify checks the box
                    // when any instance in any product set has an action other than Remove or
                    // None.
                    case InstallStateEnum.Modify:
                        if (DialogConnector.Obj.OverrideInstallationManagerCheckBoxDefault)
                        {
                            ((ReleaseViewModel)Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        else if (DialogConnector.Obj.RunSessionManagerDefault)
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = !DialogConnector.Obj.ProductSets.All(e =>
                                e.DsProductSetInstances.All(i =>
                                    i.UiActionState == InstallationActionStateEnum.RemoveAction || i.UiActionState == InstallationActionStateEnum.NoneAction));
                        }
                        else
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        break;
                    case InstallStateEnum.Repair:
                        if (DialogConnector.Obj.OverrideInstallationManagerCheckBoxDefault)
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        else if (DialogConnector.Obj.RunSessionManagerDefault)
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        else
                        {
                            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        break;
                    default:
                        if (DialogConnector.Obj.OverrideInstallationManagerCheckBoxDefault)
                        {
                            ((ReleaseViewModel)Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        else if (DialogConnector.Obj.RunSessionManagerDefault)
                        {
                            ((ReleaseViewModel)Release.Obj.DataContext).__CbxStartInstallationManagerChecked = true;
                        }
                        else
                        {
                            ((ReleaseViewModel)Release.Obj.DataContext).__CbxStartInstallationManagerChecked = false;
                        }
                        break;
                }
            }
            ((ReleaseViewModel) Release.Obj.DataContext).__CbxStartIMText = ((ReleaseViewModel) Release.Obj.DataContext).__CbxShutdownChecked? Properties.Resources.after_Reboot  : startImText;
        }

        /// <summary>
        /// Looked up by name on each access; the as cast yields null if the element is not a
        /// ModernTab.
        /// </summary>
        protected sealed override ModernTab LeftMainNavigationModernTab => LeftNavigationGrid.FindName("LeftNavigation") as ModernTab;

        public Release()
        {
            Obj = this;

            InitializeComponent();

            // The disk-space panel starts collapsed until ShowLeftDiskSpaceItem reveals it.
            LeftDiskSpace.Visibility = Visibility.Collapsed;

            LeftDiskSpaceItem = LeftDiskSpace;

            // Cleared on every construction so that defaults are computed again for the new page.
            DirtyFlagShutDownCheckBox = false;
            DirtyFlagStartImCheckBox = false;
            // In an exclusive session whose install session is not ready, the page stays disabled
            // until SessionLoaded fires. Each of the two handlers removes both subscriptions when
            // it runs, so only the first outcome is handled.
            if (MasterSetupSession.Instance.IsExclusive && (MasterSetupSession.Instance.InstallSession == null || !MasterSetupSession.Instance.InstallSession.Ready))
            {
                // Once per session
                IsEnabled = false;
                DialogConnector.Obj.SessionLoaded += OnSessionLoaded;
                DialogConnector.Obj.SessionLoadedCancelled += OnSessionLoadedCancelled;
                // SessionLoaded is null only before any load or cancel has completed, so the wait
                // dialog appears just once per process.
                if (SessionLoaded == null)
                {
                    // First time reading, otherwise they have already been read once
                    Logger.Instance.LogInfoMessage(Properties.Resources.Loading_session);

                    // ThreadedOnSessionLoaded and ThreadedOnSessionLoadedCancelled later find this
                    // dialog by its title and close it.
                    var result = DsModernDialog.ShowMessage(Properties.Resources.wait_til_the_installation_data_is_read, Properties.Resources.Loading_session, MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.Cancel)
                    {
                        Logger.Instance.LogInfoMessage(Properties.Resources.Application_shutdown_by_user);
                        // Cancelling the wait ends the application with whatever exit code
                        // App.MsResult currently holds.
                        Application.Current.Shutdown(App.MsResult);
                    }
                }
            }
            else
            {
                // The session is already usable, so loading runs at once on this thread. A later
                // cancel is then treated as a failure after load.
                OnSessionLoaded();
                DialogConnector.Obj.SessionLoadedCancelled += OnSessionLoadedLateCancelled;
            }

            // Runs the handler once with null event args when the tab loads, so the shutdown box's
            // visibility matches the initial selection.
            LeftMainNavigationModernTab.Loaded += (sender, args) => OnSelectedSourceChanged(LeftMainNavigationModernTab, null);
            LeftMainNavigationModernTab.SelectedSourceChanged += OnSelectedSourceChanged;
            // Each visibility change re-arms OnRunModeChanged for the next SessionLoaded.
            IsVisibleChanged += OnIsVisibleChanged;

            DialogConnector.Obj.ContentChanged += OnRunModeChanged;
            // Taken after session handling, so in the immediate branch these reflect the state
            // after OnSessionLoaded.
            InitialShutDownCheckBoxChecked = DialogConnector.Obj.ShutdownAfterInstallation;
            InitialStartImCheckBoxChecked = DialogConnector.Obj.StartInstallationManager;
        }

        /// <summary>
        /// Handles a cancel that arrives after the page has already loaded. Passing true makes
        /// ThreadedOnSessionLoadedCancelled show the error and end the application. The handler
        /// then removes itself, so only one late cancel is handled.
        /// </summary>
        private void OnSessionLoadedLateCancelled(object sender, EventArgs e)
        {
            //The sender and e parameters are currently not required.
            if(Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                ThreadedOnSessionLoadedCancelled(true);
            }
            else
            {
                // Dispatcher.Invoke blocks the calling thread until the UI thread has run the
                // handler, so the unsubscription below happens afterwards.
                Dispatcher.Invoke(()=>
                {
                    ThreadedOnSessionLoadedCancelled(true); 
                });
            }

            DialogConnector.Obj.SessionLoadedCancelled -= OnSessionLoadedLateCancelled;
        }

        /// <summary>
        /// Handles a cancel that arrives before loading. No message or shutdown happens here; the
        /// cancel is only recorded. Both subscriptions are dropped, so a later SessionLoaded cannot
        /// enable the page.
        /// </summary>
        private void OnSessionLoadedCancelled(object sender, EventArgs e)
        {
            //The sender and e parameters are currently not required.
            if(Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                ThreadedOnSessionLoadedCancelled();
            }
            else
            {
                Dispatcher.Invoke(()=>
                {
                    ThreadedOnSessionLoadedCancelled(false); 
                });
            }

            DialogConnector.Obj.SessionLoaded -= OnSessionLoaded;
            DialogConnector.Obj.SessionLoadedCancelled -= OnSessionLoadedCancelled;
        }

        /// <summary>
        /// The optional parameters let the constructor call it directly. Work is marshalled to the
        /// UI thread because DataContext and IsEnabled belong to the dispatcher thread, while the
        /// event may be raised from another thread.
        /// </summary>
        private void OnSessionLoaded(object sender = null, EventArgs eventArgs = null)
        {
            //The sender and eventArgs parameters are currently not required.
            if(Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                ThreadedOnSessionLoaded();
            }
            else
            {
                Dispatcher.Invoke(ThreadedOnSessionLoaded);
            }

            DialogConnector.Obj.SessionLoaded -= OnSessionLoaded;
            DialogConnector.Obj.SessionLoadedCancelled -= OnSessionLoadedCancelled;
        }
        
        private void ThreadedOnSessionLoaded()
        {
            SessionLoaded = true;

            // A fresh view model is created on every load; the static methods that cast
            // DataContext depend on it.
            DataContext = new ReleaseViewModel();

            IsEnabled = true;
            DsModernDialog dialog = DsModernDialog.SearchDialog(Properties.Resources.Loading_session);
            // The null-conditional covers the case where no wait dialog was shown, because
            // SessionLoaded was already non-null when the page was built.
            dialog?.Close();
        }
        
        /// <summary>
        /// This is static so it can be called without a page instance. It records the cancel in
        /// SessionLoaded and StartUpCancelled before closing the wait dialog.
        /// </summary>
        internal static void ThreadedOnSessionLoadedCancelled(bool alreadyLoaded = false)
        {
            // Setting false rather than null stops later page constructions from showing the wait
            // dialog again.
            SessionLoaded = false;
            DialogConnector.Obj.StartUpCancelled = true;
            DsModernDialog dialog = DsModernDialog.SearchDialog(Properties.Resources.Loading_session);
            if (dialog != null)
            {
                // Unlike ThreadedOnSessionLoaded, which closes the dialog without a result, this
                // path sets a false DialogResult before closing.
                dialog.DialogResult = false;
                dialog.Close();
            }

            // Only a late cancel, after the page had already loaded, reports the error with the
            // current log path and exits with RetryRestartCancel.
            if (alreadyLoaded)
            {
                DsModernDialog.ShowMessage(Properties.Resources.OnStartup_Errors_ln, DsBasicInformation.CurrentLogPath, Properties.Resources.torneTec_Master_Setup, MessageBoxButton.OK);
                
                App.MsResult = (int) MasterSetupResult.RetryRestartCancel;
                Application.Current.Shutdown(App.MsResult);
            }
        }

        /// <summary>
        /// Shows the shutdown box only from the Summary page (inclusive) up to the Finish page
        /// (exclusive). Example: for Welcome, Selection, Summary, Progress and Finish at indexes 0
        /// to 4, summaryIndex is 2 and finishIndex is 4, so the box is visible at 2 and 3. Nothing
        /// happens when the sender is not a ModernTab.
        /// </summary>
        protected void OnSelectedSourceChanged(object sender, SourceEventArgs e)
        {
            var menu = sender as ModernTab;

            // get all elements in the navigationconfiguration
            var list = DialogConnector.Obj.NavigationConfiguration.ToList();

            if (menu != null)
            {
                // get the index of the currently selected element
                var tempElement = list.FirstOrDefault(ee => ee.Source == menu.SelectedSource);
                // IndexOf gives -1 when no entry matches the selected source.
                SelectedIndex = list.IndexOf(tempElement);

                // check if the current selectedindex points to a page where the post install page should be visible
                // first, get the index of the summary page in the navigationconfiguration
                var tempSummaryElement = list.FirstOrDefault(ee => ee.Name == "Summary");
                var summaryIndex = list.IndexOf(tempSummaryElement);

                // second, find the finish page
                var tempFinishElement = list.FirstOrDefault(ee => ee.Name == "Finish");
                var finishIndex = list.IndexOf(tempFinishElement);

                // third, find the index of the selection page
                var tempSelectionElement = list.FirstOrDefault(ee => ee.Name == DialogConnector.Obj.SelectionPageTitle);
                var selectionIndex = list.IndexOf(tempSelectionElement);

                // last, compare the current index with the index of summary and finishing page
                if (SelectedIndex < summaryIndex || SelectedIndex >= finishIndex)
                {
                    LeftShutdownCheckbox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    LeftShutdownCheckbox.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// A null IsChecked, the indeterminate state, counts as unchecked. The start-IM label
        /// switches to the reboot text while shutdown is selected.
        /// </summary>
        private void OnCheckShutdown(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox) sender;
            ((ReleaseViewModel) Obj.DataContext).__CbxStartIMText = (checkBox.IsChecked == true) ? Properties.Resources.after_Reboot : startImText;

            DialogConnector.Obj.ShutdownAfterInstallation = checkBox.IsChecked == true;
            DirtyFlagShutDownCheckBox = true;
        }
        
        /// <summary>
        /// Clearing UseRecordedDataRunIm and setting the dirty flag make
        /// SetPostInstallCheckboxRunIm keep the user's choice from now on.
        /// </summary>
        private void OnCheckStartIM(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox) sender;
            DialogConnector.Obj.StartInstallationManager = checkBox.IsChecked == true;
            DialogConnector.Obj.UseRecordedDataRunIm = false;
            DirtyFlagStartImCheckBox = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Removed first, so repeated visibility changes keep a single handler that runs
            // OnRunModeChanged on the next SessionLoaded.
            DialogConnector.Obj.SessionLoaded -= OnRunModeChanged;
            DialogConnector.Obj.SessionLoaded += OnRunModeChanged;
        }


        /// <summary>
        /// The optional parameters let this method serve as the handler for ContentChanged and
        /// SessionLoaded, and be called directly. Unknown run modes use the Install texts.
        /// </summary>
        private void OnRunModeChanged(object sender = null, EventArgs e = null)
        {
            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    shutdownText = Properties.Resources.shutdown_after_Install;
                    startImText = Properties.Resources.after_Install;
                    break;
                                                                                   
                case InstallStateEnum.Modify:
                    shutdownText = Properties.Resources.shutdown_after_Modify;
                    startImText = Properties.Resources.after_Modify;
                    break;
                
                case InstallStateEnum.Repair:
                    shutdownText = Properties.Resources.shutdown_after_Repair;
                    startImText = Properties.Resources.after_Repair;
                    break;
                
                case InstallStateEnum.Uninstall:
                    shutdownText = Properties.Resources.shutdown_after_Uninstall;
                    startImText = Properties.Resources.after_uninstall;
                    break;

                default:
                    shutdownText = Properties.Resources.shutdown_after_Install;
                    startImText = Properties.Resources.after_Install;
                    break;
            }

            ((ReleaseViewModel)this.DataContext).__CbxShutdownText = shutdownText;

            // The start-IM label is replaced only when no load file was given on the command line;
            // otherwise it keeps its current text.
            if (String.IsNullOrEmpty(Core.CommandParameters.MsCmdLineStates.LoadFileName))
            {
                ((ReleaseViewModel)this.DataContext).__CbxStartIMText = startImText;
            }
        }

        /// <summary>
        /// Recomputed each time the tooltip opens, so it always matches the current state; an
        /// indeterminate box gets the "activate" text.
        /// </summary>
        private void CbxShutDownToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var cb = sender as CheckBox;
            if(cb.IsChecked.HasValue)
            {
                if (cb.IsChecked.Value)
                {
                    cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_deactivate;
                }
                else
                {
                    cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_activate;
                }
            }
            else
            {
                cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_activate;
            }
        }

        /// <summary>
        /// Same rule as the shutdown tooltip, applied to the start-IM box.
        /// </summary>
        private void CbxRunImToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb.IsChecked.HasValue)
            {
                if (cb.IsChecked.Value)
                {
                    cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_deactivate;
                }
                else
                {
                    cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_activate;
                }
            }
            else
            {
                cb.ToolTip = Properties.Resources.Cbx_ToolTipOpening_Click_to_activate;
            }
        }
    }
}
