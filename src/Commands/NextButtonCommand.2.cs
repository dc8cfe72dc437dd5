/*
 * Handles the wizard's forward buttons. A null parameter simply moves to the next page, "Start"
 * moves on and starts the installation, and "Validate" moves on only after validate() accepts the
 * current selection. Any other text is parsed as an InstallStateEnum run mode, which also sets the
 * main window's display mode. Execute runs under a per-instance lock and returns early when the
 * command is not Executable, and CanExecute turns false once the installation has started.
 * validate() checks disk space first, then in Modify mode that something is actually changed, and
 * finally that the selection needs work and has no blocked paths.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Other;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class NextButtonCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Serializes Execute across threads for this instance; the same thread can re-enter
        /// because C# locks are reentrant.
        /// </summary>
        private readonly object _lock = new object();

        public bool CanExecute(object parameter)
        {
            // Once DialogConnector.Obj.InstallationStarted is set, the button is disabled on top
            // of whatever the base class decides.
            return base.CanExecute(parameter) && !DialogConnector.Obj.InstallationStarted;
        }

        public void Execute(object parameter)
        {
            lock (this._lock)
            {
                // This guard sits inside the lock, so an invocation while the command is not
                // executable does nothing.
                if (!Executable) return;

                if (parameter == null)
                {
                    Logger.Instance.LogTraceMessage("User pressed 'Next' button.");
                    PageBase.GotoNextUri();
                }

                // "Validate" is logged as a press of the 'Next' button. Every other text is logged
                // under its own name; for example, "Start" logs "User pressed 'Start' button."
                if (parameter != null)
                {
                    if (parameter.ToString() == "Validate")
                    {
                        Logger.Instance.LogTraceMessage("User pressed 'Next' button.");
                    }
                    else
                    {
                        Logger.Instance.LogTraceMessage("User pressed '" + parameter.ToString() + "' button.");
                    }

                    if (parameter.ToString() == "Start")
                    {
                        // Navigation happens before Start is called, so the next page is already
                        // shown when the installation begins.
                        PageBase.GotoNextUri();
                        DialogConnector.Obj.Start();
                    }
                    else if (parameter.ToString() == "Validate")
                    {
                        // A failed validation returns before navigation, and validate() has
                        // already shown the reason.
                        if (!this.validate()) return;
                        PageBase.GotoNextUri();
                    }
                    else
                    {
                        // Any other text must be the exact name of an InstallStateEnum member,
                        // such as "ModifyRemove". Enum.Parse throws ArgumentException for an
                        // unknown name before RunMode is assigned.
                        DialogConnector.Obj.RunMode =
                            (InstallStateEnum) Enum.Parse(typeof(InstallStateEnum), parameter.ToString());
                        
                        MainWindowViewModel mainWindowViewModel = (MainWindowViewModel)MainWindow.Obj.DataContext;
                        // Maps the run mode to the main window's display mode. RemoveByReinstall
                        // shares the Remove display value, and members without a case leave
                        // __ReleaseMode unchanged.
                        switch (DialogConnector.Obj.RunMode)
                        {
                            case InstallStateEnum.Install:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.Install.ToString();
                                break;
                            case InstallStateEnum.ModifyRemove:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.ModifyRemove.ToString();
                                break;
                            case InstallStateEnum.Modify:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
                                break;
                            case InstallStateEnum.Remove:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.Remove.ToString();
                                break;
                            case InstallStateEnum.RemoveByReinstall:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.Remove.ToString();
                                break;
                            case InstallStateEnum.Reinstall:
                                mainWindowViewModel.__ReleaseMode = InstallModeEnum.Reinstall.ToString();
                                break;
                            default:
                                break;
                        }
                        
                        PageBase.GotoNextUri(true);
                    }
                }

                CanExecute(false);
            }
        }

        /// <summary>
        /// Returns true only when the user may go on. Each false path shows an error dialog first,
        /// so callers need not report anything.
        /// </summary>
        private bool validate()
        {
            // Disk-space errors on the release page block every run mode and are checked before
            // anything else.
            if (Pages.Release.HasDiskSpaceErrors)
            {
                DsModernDialog.ShowMessage(Resources.Not_enough_disk_space_to_proceed, Resources.Error);
                return false;
            }

            // In Modify mode at least one change must be selected; otherwise the user is pointed
            // to uninstall mode. Three cases count as a change. The first is an instance
            // defaulting to Reinstall whose UI state is neither Intalled nor Equals. The second is
            // an instance with any other default whose state is neither None nor Equals. The third
            // is any instance whose default is Dependency.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
            {
                var productSetSelected = false;
                foreach (DsProductSet productSet in DialogConnector.Obj.ProductSets)
                {
                    // check product set reinstall
                    foreach (var psi in productSet.DsProductSetInstances.Where(i =>
                            i.UiActionDefaultState == InstallationActionStateEnum.Reinstall))
                        if (psi.UiActionState != InstallationActionStateEnum.Intalled &&
                            psi.UiActionState != InstallationActionStateEnum.Equals)
                            productSetSelected = true;

                    // check product set remove
                    foreach (var psi in productSet.DsProductSetInstances.Where(i =>
                            i.UiActionDefaultState != InstallationActionStateEnum.Reinstall))
                        if (psi.UiActionState != InstallationActionStateEnum.None && psi.UiActionState != InstallationActionStateEnum.Equals)
                            productSetSelected = true;

                    // check dependecies
                    if (productSet.DsProductSetInstances.Any(i =>
                            i.UiActionDefaultState == InstallationActionStateEnum.Dependency))
                        productSetSelected = true;
                }

                // Config-only command line mode skips this requirement.
                if (!productSetSelected && !MsCmdLineStates.Configonly)
                {
                    DsModernDialog.ShowMessage(string.Format(Resources.use_uninstall_mode, DialogConnector.Obj.ItemNamePlural), Resources.Error);
                    return false;
                }
            }

            // Because && binds tighter than ||, the empty lock message is required only for
            // Dependency instances; Intalled, Update and Remove qualify on their own. Config-only
            // mode passes this check even with nothing selected.
            if (DialogConnector.Obj.ProductSets.Any(i =>
                    i.DsProductSetInstances.Any(e => e.UiActionState == InstallationActionStateEnum.Intalled ||
                                                      e.UiActionState == InstallationActionStateEnum.Update ||
                                                      e.UiActionState == InstallationActionStateEnum.Remove ||
                                                      e.UiActionState == InstallationActionStateEnum.Dependency &&
                                                      string.IsNullOrEmpty(e.Parent.UiProdSetLockMessage)))
                || MsCmdLineStates.Configonly)
            {
                var inValidPaths = DialogConnector.Obj.FindBlockedPathsBySelection(DialogConnector.Obj.ProductSets);
                // FindBlockedPathsBySelection returns groups of blocked directories, and any group
                // at all stops this step.
                if (inValidPaths.Any())
                {
                    // Each group becomes a blank line, the key followed by a colon, then each
                    // directory in single quotes on its own line. For example, key "A" with
                    // directory C:\X gives a newline, "A:", a newline, "'C:\X'" and a final
                    // newline.
                    var sb = new StringBuilder();
                    foreach (var block in inValidPaths)
                    {
                        sb.AppendLine();
                        sb.AppendLine(block.Key + ":");
                        foreach (string dir in block.Value)
                        {
                            sb.AppendLine("'" + dir + "'");
                        }
                    }

                    string text = string.Format(Resources.DirAlreadyExistAndContainData, sb.ToString());
                    // The same text is logged as a warning and shown to the user.
                    Logger.Instance.LogWarningMessage(text);

                    DsModernDialog.ShowMessage(text, Resources.NextButtonCommand_validate_Path_already_exist);
                    return false;
                }

                return true;
            }
            else
            {
                // Reached when no instance needs work. The message is formatted with the run mode
                // and the singular item name.
                DsModernDialog.ShowMessage(string.Format(Resources.x_at_least_one_product_set_to_proceed, DialogConnector.Obj.RunMode, DialogConnector.Obj.ItemNameSingular), Resources.Error);
                return false;
            }
        }
    }
}
