/*
 * Opens the global-settings dialog where the user picks the global installation path, checks the
 * typed path inside a callback handed to DsModernDialog.ShowMessage, and applies it only when the
 * dialog returns OK. Both the callback and the apply step pass the view model's raw path through
 * PathTransform.GetTransformedPath, so the value that was checked is the value that gets stored.
 * On OK the path goes to the bindable Path property, to DialogConnector.Obj, and to the path
 * page's view model if that page exists. The release page's disk-space list is then rebuilt.
 */
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.Helpers;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes;
using torneTec.SetupGen.MasterSetup.Dialogs;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.FileSystem;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class DiskSpaceDetailCommand : BaseCommand, ICommand
    {
        private string _path;

        /// <summary>
        /// Bindable path. The setter raises PropertyChanged only when the value really changes, so
        /// assigning the same string twice notifies bindings once.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                if (_path == value) return;
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        //#################################################################
        // Button Methods Implementation
        //#################################################################
        public void Execute(object parameter)
        {
            var detail = new DiskSpaceDetail();
            Logger.Instance.LogTraceMessage(
                "User opens the 'configuration details dialog' to configure the global installation path");

            // The parameter chooses which disk-space list the dialog shows. The text "true" shows
            // the short list and hides the long one; any other text shows the long list and hides
            // the short one.
            if (parameter.ToString() == "true")
            {
                ((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsShortVisible =
                    Visibility.Visible;
                ((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsLongVisible =
                    Visibility.Collapsed;
            }
            else
            {
                ((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsShortVisible =
                    Visibility.Collapsed;
                ((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsLongVisible =
                    Visibility.Visible;
            }

            // The first button is made the default before the dialog opens.
            DsModernDialog.DefaultButton = MessageBoxDefaultButton.Button1;
            if (DsModernDialog.ShowMessage(detail,
                    Properties.Resources.Details_of_Global_Settings,
                    MessageBoxButton.OKCancel,
                    () =>
                {
                    // The checks run in a fixed order and stop at the first failure: reparse
                    // point, the general path rules, write access, then another installation in
                    // the path. Each failure writes its message into BtnMessage, makes it visible,
                    // logs a warning and returns false. True comes back only when every check
                    // passes.
                    string tempPath = PathTransform.GetTransformedPath(((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__GlobalInstallationPath);
                    // Reparse points are rejected before IsValidGlobalInstallPath runs. Such a
                    // folder therefore gets its own message even if it would pass the general
                    // rules.
                    if (PathTransform.GetIsReparsePoint(tempPath))
                    {
                        DsModernDialog.BtnMessage.Content =
                            Resources.DiskSpaceDetailCommand_Execute_Folder_is_a_reparse_point_;
                        DsModernDialog.BtnMessage.Visibility = Visibility.Visible;
                        Logger.Instance.LogWarningMessage("Invalid Path: '" + tempPath + "': " +
                                                          Resources.DiskSpaceDetailCommand_Execute_Folder_is_a_reparse_point_);
                        return false;
                    }

                    var validate = new IsValidGlobalInstallPath();
                    if (validate.IsValid(tempPath))
                    {
                        if (!ReadWriteAccess.CheckWriteAccess(tempPath))
                        {
                            DsModernDialog.BtnMessage.Content =
                                Resources.DiskSpaceDetailCommand_Execute_No_write_access_to_this_folder_;
                            DsModernDialog.BtnMessage.Visibility = Visibility.Visible;
                            Logger.Instance.LogWarningMessage("Invalid Path: '" + tempPath + "': " +
                                                              Resources
                                                                  .DiskSpaceDetailCommand_Execute_No_write_access_to_this_folder_);
                            return false;
                        }

                        if (OtherInstallations.FindDSInstallationInPath(tempPath))
                        {
                            DsModernDialog.BtnMessage.Content =
                                Resources.DiskSpaceDetailCommand_Execute_Path_is_part_of_another_torneTec_installation_;
                            DsModernDialog.BtnMessage.Visibility = Visibility.Visible;
                            Logger.Instance.LogWarningMessage("Invalid Path: '" + tempPath + "': " +
                                                              Resources
                                                                  .DiskSpaceDetailCommand_Execute_Path_is_part_of_another_torneTec_installation_);
                            return false;
                        }

                        return true;
                    }
                    else
                    {
                        // The validator supplies its own error text, so the message shown here
                        // depends on which rule IsValidGlobalInstallPath rejected.
                        DsModernDialog.BtnMessage.Content = validate.ErrorMessage;
                        DsModernDialog.BtnMessage.Visibility = Visibility.Visible;
                        Logger.Instance.LogWarningMessage("Invalid Path: '" + tempPath + "': " +
                                                          validate.ErrorMessage);
                        return false;
                    }
                }) == MessageBoxResult.OK)
            {
                // The path is transformed again because tempPath exists only inside the callback.
                // Using the same transform keeps the stored value equal to the one that was
                // validated.
                Path = PathTransform.GetTransformedPath(((ViewModels.DiskSpaceDetailViewModel)detail.DataContext).__GlobalInstallationPath);
                DialogConnector.Obj.GlobalInstallationPath = Path;
                // The product set list is rebuilt only when PromoteNewTargetDirToCore reports
                // true.
                if (DialogConnector.Obj.PromoteNewTargetDirToCore(Path))
                {
                    Content.Release.Product.SetProductSetList();
                }

                // The path page may not exist yet. When Obj is null there is no view model to keep
                // in step.
                if (Content.Release.Path.Obj != null)
                {
                    ((ViewModels.PathViewModel)Content.Release.Path.Obj.DataContext).__GlobalInstallationPath = Path;
                }

                // Disk space is recalculated and pushed to the release page, passing null as
                // GetDiskSpace's argument.
                Pages.Release.SetDiskSpaceItems(
                    DialogConnector.Obj.GetDiskSpace(null));
            }
        }
    }
}
