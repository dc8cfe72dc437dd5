/*
 * Opens the global settings detail dialog and checks the typed global installation path inside
 * that dialog. Each rejected path puts its reason into DsModernDialog.BtnMessage and is logged as
 * a warning. On OK, the accepted path goes through DialogConnector and is then pushed to the
 * product list, the path page and the disk-space display.
 */
using torneTec.SetupGen.MasterSetup.Dialogs;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.ViewModels;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using torneTec.SetupGen.MasterSetup.Helper.FileSystem;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// This command defines what happens if the 
    /// user want to change the global installation path
    /// </summary>
    public class DiskSpaceDetailCommand : BaseCommand, ICommand
    {
        private string path;
        /// <summary>
        /// Notifies listeners only when the value actually changes, so setting the same path twice
        /// raises a single notification.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                if (path == value)
                {
                    return;
                }
                path = value;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            DiskSpaceDetail detail = new DiskSpaceDetail();
            Logger.Instance.LogTraceMessage("User opens the 'configuration details dialog' to configure the global installation path");
            // Only the exact string "true" selects the short item list; any other value, including
            // "True", shows the long list.
            if (parameter.ToString() == "true")
            {
                ((DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsShortVisible = Visibility.Visible;
                ((DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsLongVisible = Visibility.Collapsed;
            }
            else
            {
                ((DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsShortVisible = Visibility.Collapsed;
                ((DiskSpaceDetailViewModel)detail.DataContext).__DiskSpaceItemsLongVisible = Visibility.Visible;
            }

            //models need a validation - for loading config files or you edit files on your side -
            DialogConfiguration.DataTypeAttributes.IsValidGlobalInstallPath globalPathValidation;
            // Assigned inside the validation delegate and captured by it, so it holds the last
            // path that was checked.
            string currentPath;

            // DefaultButton is a static setting on DsModernDialog, so it is set before every show;
            // Button1 is the first button, which is OK in this OKCancel layout.
            DsModernDialog.DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;

            MessageBoxResult result = DsModernDialog.ShowMessage(detail, Properties.Resources.Details_of_Global_Settings, MessageBoxButton.OKCancel,
            // validation
            delegate
            {
                // The path is read again from the view model and transformed on every validation,
                // so later edits in the dialog are checked as well.
                currentPath = PathTransform.GetTransformedPath(((DiskSpaceDetailViewModel)detail.DataContext).__GlobalInstallationPath);

                // the path cannot be a reparse point
                if (PathTransform.GetIsReparsePoint(currentPath))
                {
                    DsModernDialog.BtnMessage.Content = Resources.DiskSpaceDetailCommand_Execute_Folder_is_a_reparse_point_;
                    DsModernDialog.BtnMessage.Visibility = System.Windows.Visibility.Visible;
                    Logger.Instance.LogWarningMessage("Invalid Path: '" + currentPath + "': " + Resources.DiskSpaceDetailCommand_Execute_Folder_is_a_reparse_point_);
                    return false;
                }

                globalPathValidation = new DialogConfiguration.DataTypeAttributes.IsValidGlobalInstallPath();
                // path must exist
                if (globalPathValidation.IsValid(currentPath))
                {
                    // we need write access to this folder
                    if (!ReadWriteAccess.CheckWriteAccess(currentPath))
                    {
                        DsModernDialog.BtnMessage.Content = Resources.DiskSpaceDetailCommand_Execute_No_write_access_to_this_folder_;
                        DsModernDialog.BtnMessage.Visibility = System.Windows.Visibility.Visible;
                        Logger.Instance.LogWarningMessage("Invalid Path: '" + currentPath + "': " + Resources.DiskSpaceDetailCommand_Execute_No_write_access_to_this_folder_);
                        return false;
                    }
                    // the path must not be part of another installation
                    else if (OtherInstallations.FindDSInstallationInPath(currentPath))
                    {
                        DsModernDialog.BtnMessage.Content = Resources.DiskSpaceDetailCommand_Execute_Path_is_part_of_another_torneTec_installation_;
                        DsModernDialog.BtnMessage.Visibility = System.Windows.Visibility.Visible;
                        Logger.Instance.LogWarningMessage("Invalid Path: '" + currentPath + "': " + Resources.DiskSpaceDetailCommand_Execute_Path_is_part_of_another_torneTec_installation_);
                        return false;
                    }
                    // All checks passed; this is the only path that accepts the value.
                    return true;
                }
                else
                {
                    DsModernDialog.BtnMessage.Content = globalPathValidation.ErrorMessage;
                    DsModernDialog.BtnMessage.Visibility = System.Windows.Visibility.Visible;
                    Logger.Instance.LogWarningMessage("Invalid Path: '" + currentPath + "': " + globalPathValidation.ErrorMessage);
                    return false;
                }
            });

            if (result == MessageBoxResult.OK)
            {
                // The path is transformed again the same way the validation did, and its letter
                // case is then taken from the folders on disk.
                Path = PathTransform.GetTransformedPath(((DiskSpaceDetailViewModel)detail.DataContext).__GlobalInstallationPath);
                Path = FoldersCaseSensitive.GetPathCaseSensitive(Path);

                DialogConnector.Obj.GlobalInstallationPath = Path;
                // The product list is rebuilt only when the core accepts the new target directory;
                // the path page and disk space below are updated either way.
                if (DialogConnector.Obj.PromoteNewTargetDirToCore(Path))
                {
                    // update string in path text box
                    Content.Rls.Product.SetProductSetList();
                }
                // The path page's view model is updated only if that page has been created.
                if (Content.Rls.Path.Obj != null)
                {
                    ((PathViewModel)Content.Rls.Path.Obj.DataContext).__GlobalInstallationPath = Path;
                }

                // Disk space is recalculated for the new path and passed to the release page so
                // the display matches the selection.
                var list = DialogConnector.Obj.GetDiskSpace();
                // finally update the disk space information to show the selection in the UI
                Pages.Release.SetDiskSpaceItems(list);
            }
        }
    }
}
