/*
 * Handles every press of a forward-moving button in the setup wizard; the command parameter picks
 * the action. A null parameter only moves to the next page. "Start" logs EULA states and starts
 * installation, and "Validate" checks the selection before moving on. A "#EULA2#" prefix marks the
 * named EULA as accepted. Any other value is parsed as a run mode, which sets the release mode on
 * the main view model and checks startup and maintenance preconditions before navigating. The
 * whole of Execute runs under one lock, so that repeated events cannot run the steps twice at the
 * same time.
 */
using System;
using System.Windows;
using System.Windows.Input;

using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using System.Linq;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Execute next button.
    /// </summary>
    public class NextButtonCommand : BaseCommand, ICommand
    {
        #region Methods

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public new bool CanExecute(object parameter)
        {
            // Hides rather than overrides the base method. Once installation has started the
            // command reports false, so callers that bind through this type cannot go forward
            // again.
            return base.CanExecute(parameter) && !DialogConnector.Obj.InstallationStarted;
        }

        /// <summary>
        /// One lock object per command instance, shared by every call to Execute.
        /// </summary>
        private readonly object lockHandle = new object();

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // Lock whole method (thread safety, multiple events fired)
            lock (lockHandle)
            {
                // Executable comes from the base command; when it is false the press is ignored
                // and nothing is logged or changed.
                if (!Executable)
                {
                    // Single call of next command
                    return;
                }

                // A null parameter navigates without passing the validate flag. It then falls
                // through to the final CanExecute call, because the non-null block below is
                // skipped.
                if (parameter == null)
                {
                    Logger.Instance.LogTraceMessage("User pressed 'Next' button.");
                    PageBase.GotoNextUri(false);
                }

                if (parameter != null)
                {
                    // "Validate" is logged as a plain Next press, and any other parameter is
                    // logged under its own text, for example "User pressed 'Repair' button.".
                    if (parameter.ToString() == "Validate")
                        Logger.Instance.LogTraceMessage("User pressed 'Next' button.");
                    else
                        Logger.Instance.LogTraceMessage(string.Format("User pressed '{0}' button.", parameter)); 

                    //Installation schon gestartet ohne Abfrage nach vorne
                    if (parameter.ToString() == "Start")
                    {
                        // EULA acceptance states are logged for every mode except Uninstall,
                        // before the page changes and installation starts.
                        if(DialogConnector.Obj.RunMode != InstallStateEnum.Uninstall)
                            DialogConnector.Obj.DsReleaseDvdConfig.WriteEulaAcceptanceStatesToLog();

                        PageBase.GotoNextUri(false);
                        DialogConnector.Obj.Start();
                    }
                    else if (parameter.ToString() == "Validate")
                    {
                        // A failed validation has already shown its own error dialog, so the
                        // method returns without navigating.
                        if (!Validate()) return;

                        PageBase.GotoNextUri(false);
                    }
                    else if (parameter.ToString().StartsWith("#EULA2#"))
                    {
                        // The text after the prefix is the unique EULA name; for a parameter such
                        // as "#EULA2#X" the name is "X".
                        var sShortName = parameter.ToString().Substring("#EULA2#".Length);
                        Logger.Instance.LogTraceMessage("User pressed 'Next' button.");
                        Logger.Instance.LogInfoMessage(
                            "User accepted " + sShortName + " by pressing 'Next' button.");
                        // Only the first configuration whose unique name matches is marked
                        // accepted and saved as accepted. If none match, nothing is marked, yet
                        // the page still advances.
                        foreach(var eulaCfg in DialogConnector.Obj.DsEulaConfigurationsDvdConfig)
                        {
                            if(eulaCfg.UniqueEulaName.Equals( sShortName ))
                            {
                                eulaCfg.EulaAccepted = true;
                                eulaCfg.SaveAsAccepted = true;
                                Logger.Instance.LogInfoMessage("EULA acceptance was set to: " + 
                                    eulaCfg.UniqueEulaName + " = " + eulaCfg.EulaAccepted.ToString());
                                break;
                            }
                        }
                        PageBase.GotoNextUri(false);
                    }
                    else
                    {
                        #region ConnectorInfo
                        // A parameter that is not a run mode name only logs a warning, and the
                        // earlier RunMode stays in effect for the switch below.
                        try
                        {
                            DialogConnector.Obj.RunMode =
                                (InstallStateEnum) Enum.Parse(typeof (InstallStateEnum), parameter.ToString());
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.LogWarningMessage(ex.Message);
                        }
                        #endregion

                        // The main window's DataContext must be a MainWindowViewModel, or this
                        // cast throws.
                        var mainviewmodel = (MainWindowViewModel)MainWindow.Obj.DataContext;

                        switch (DialogConnector.Obj.RunMode)
                        {
                            case InstallStateEnum.Install:
                                // A fresh install becomes configuration-only when the DVD config
                                // is an update setup and there is at least one preselected product
                                // set. No preselected set may carry the NotOnMedia reason.
                                if(MasterSetupSession.Instance.InstallSession.DsReleaseDvd.DsReleaseDvDConfig.UpdateSetup == true &&
                                   MasterSetupSession.Instance.PreSelectedProductSets.Count > 0 &&
                                   ! MasterSetupSession.Instance.PreSelectedProductSets.Values.Contains(PreSelectionReason.NotOnMedia))
                                {
                                    mainviewmodel.__ReleaseMode = InstallModeEnum.ConfigurationOnly.ToString();
                                }
                                else
                                {
                                    mainviewmodel.__ReleaseMode = InstallModeEnum.Install.ToString();
                                }
                                break;
                            case InstallStateEnum.Update:
                                mainviewmodel.__ReleaseMode = InstallModeEnum.Update.ToString();
                                break;
                            case InstallStateEnum.Repair:
                                mainviewmodel.__ReleaseMode = InstallModeEnum.Repair.ToString();
                                break;
                            case InstallStateEnum.Uninstall:
                                mainviewmodel.__ReleaseMode = InstallModeEnum.Uninstall.ToString();
                                break;
                            case InstallStateEnum.PrepareUpdate:
                                mainviewmodel.__ReleaseMode = InstallModeEnum.PrepareUpdate.ToString();
                                break;
                            // WriteFilesToLog shares the PrepareUpdate release mode. Modes not
                            // listed here, such as Setup, leave the release mode as it was.
                            case InstallStateEnum.WriteFilesToLog:
                                mainviewmodel.__ReleaseMode = InstallModeEnum.PrepareUpdate.ToString();
                                break;
                        }


                        // A failed startup check stops here without navigating.
                        if (!DialogConnector.Obj.CheckStartupPreconditions())
                        {
                            return;
                        }

                        // Maintenance preconditions apply only to config-only installs, updates
                        // and repairs, and to uninstalls that were given a DVD root on the command
                        // line.
                        if (DialogConnector.Obj.RunMode != InstallStateEnum.Setup &&
                            ((DialogConnector.Obj.RunMode == InstallStateEnum.Install && MsCmdLineStates.Configonly) ||
                             DialogConnector.Obj.RunMode == InstallStateEnum.Update ||
                             DialogConnector.Obj.RunMode == InstallStateEnum.Repair ||
                                (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall &&
                                 !String.IsNullOrEmpty(MsCmdLineStates.Dvdroot))))
                        {
                            if (!DialogConnector.Obj.CheckMaintenancePreconditions())
                            {
                                return;
                            }
                        }

                        // Unlike the other branches, this navigation passes true.
                        PageBase.GotoNextUri(true);
                    }
                }
                CanExecute(false);
            }
        }

        /// <summary>
        /// Validate product set the instances
        /// </summary>
        /// <returns></returns>
        private bool Validate()
        {
            // Disk space errors block progress in every run mode, before any selection check.
            if (Pages.Release.HasDiskSpaceErrors)
            {
                DsModernDialog.ShowMessage(Resources.Not_enough_disk_space_to_proceed, 
                    Resources.Error);

                return false;
            }

            //wenn es kein upd/rep gibt, müssen wir nicht weitersuchen
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Update)
            {
                //prüfe ob ein Instanz im upd/rep liegt, wenn nicht ist eine Abfrage unnötig
                var needreptest = false; //indikator für die Anzeige
                // In Update mode, at least one instance must do something. This means a
                // repair-default instance not set to Update or Reconfigure, any other instance
                // not set to None or Reconfigure, or any instance whose default is a forced
                // uninstall. Otherwise the user is pointed to uninstall mode, unless the
                // config-only switch is set.
                foreach (var prodset in DialogConnector.Obj.ProductSets)
                {
                    // For example, an instance whose default is Repair and whose chosen action is
                    // Update does not set the flag. An instance with a non-Repair default that is
                    // set to Install does set it.
                    foreach (var psInstance in
                        prodset.DsProductSetInstances.Where(
                            i => i.UiActionDefaultState == InstallationActionStateEnum.Repair))
                    {
                        if (psInstance.UiActionState != InstallationActionStateEnum.Update &&
                            psInstance.UiActionState != InstallationActionStateEnum.Reconfigure)
                        {
                            needreptest = true;
                        }
                    }
                    foreach (var psInstance in
                        prodset.DsProductSetInstances.Where(
                            i => i.UiActionDefaultState != InstallationActionStateEnum.Repair))
                    {
                        if (psInstance.UiActionState != InstallationActionStateEnum.None &&
                            psInstance.UiActionState != InstallationActionStateEnum.Reconfigure)
                        {
                            needreptest = true;
                        }
                    }
                    // A forced-uninstall default sets the flag whatever action the user chose for
                    // that instance.
                    if (prodset.DsProductSetInstances.Any(i => i.UiActionDefaultState == InstallationActionStateEnum.UninstallForced))
                    {
                        needreptest = true;
                    }
                }

                // The config-only command line switch lets an Update run with no active instance
                // continue.
                if (!needreptest && !MsCmdLineStates.Configonly)
                {
                    DsModernDialog.ShowMessage(string.Format(Resources.use_uninstall_mode, DialogConnector.Obj.ItemNamePlural),
                        Resources.Error);
                    
                    return false;
                }
            }

            // Yields the parent product set once for each matching instance, so a set may repeat;
            // only the presence of any match is used. A forced uninstall counts only when its set
            // has no lock message.
            var productSetTmp = (from i in DialogConnector.Obj.ProductSets
                                 from instance in i.DsProductSetInstances
                                 where instance.UiActionState == InstallationActionStateEnum.Update || instance.UiActionState == InstallationActionStateEnum.Uninstall
                                 || instance.UiActionState == InstallationActionStateEnum.Install || instance.UiActionState == InstallationActionStateEnum.Reconfigure
                                 || ((instance.UiActionState == InstallationActionStateEnum.UninstallForced) && string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                                 select i);

            // The config-only switch skips the need for an active instance, but the blocked path
            // check still runs.
            if (productSetTmp.Any() || MsCmdLineStates.Configonly)
            {
                // Each group is printed as its key followed by a colon and then its paths in
                // single quotes, with a blank line before every group. Any group stops validation.
                var blockedPaths = DialogConnector.Obj.FindBlockedPathsBySelection(DialogConnector.Obj.ProductSets);

                if (blockedPaths.Any())
                {
                    var paths = new System.Text.StringBuilder();
                    foreach (var pathlist in blockedPaths)
                    {
                        paths.AppendLine();
                        paths.AppendLine(pathlist.Key + ":");
                        foreach (var path in pathlist.Value)
                        {
                            paths.AppendLine("'"+ path + "'");
                        }
                    }
                    var diralreadyexist = String.Format(Resources.DirAlreadyExistAndContainData, paths);
                    Logger.Instance.LogWarningMessage(diralreadyexist);

                    DsModernDialog.ShowMessage(diralreadyexist,
                        Resources.NextButtonCommand_validate_Path_already_exist);
                    return false;
                }

                return true;
            }

            // Reached only when no instance has an active action and config-only is not set; the
            // message includes the run mode and the singular item name.
            DsModernDialog.ShowMessage(String.Format(Resources.x_at_least_one_product_set_to_proceed, DialogConnector.Obj.RunMode,
                DialogConnector.Obj.ItemNameSingular)
                ,Resources.Error);

            return false;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NextButtonCommand"/> class.
        /// </summary>
        public NextButtonCommand()
        {
        }
        #endregion
    }
}
