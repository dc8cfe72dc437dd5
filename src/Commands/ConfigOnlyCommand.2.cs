/*
 * Saves the current dialog settings as an unattended master-setup ini file. Nothing happens unless
 * SaveDataToCore succeeds. The save dialog is then preset with the file given on the command line,
 * if there is one, after that file's read-only flag has been cleared. The session writes the
 * chosen file, and the user is told whether the write succeeded or failed.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Core.Helpers;
using torneTec.SetupGen.MasterSetup.Core.Ini;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.GUI.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class ConfigOnlyCommand : BaseCommand, ICommand {
        public void Execute(object parameter) {
            // Document not already saved, save as ...
            FileInfo existing = null;

            // save data to core
            if (DialogConnector.Obj.SaveDataToCore()) {

                // default set-up master ini
                if (!String.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
                    existing = new FileInfo(MsCmdLineStates.LoadFileName);
                // change write protection
                try {
                    // Clearing the read-only flag lets the preselected file be overwritten. Any
                    // error is ignored, so a file that stays protected shows up later as the "not
                    // saved" message.
                    if (existing != null)
                        if (existing.Exists)
                            if (existing.IsReadOnly)
                                existing.IsReadOnly = false;
                }
                catch (Exception) {
                    // ingnore exception
                }

                // The filter offers ini files first and all files second. A null result from the
                // dialog skips both the write and the message.
                existing = DialogTypeExtensions.OpenSaveFileDialog(existing, "ini files (*.ini)|*.ini|All files (*.*)|*.*");
                
                if (existing != null) {
                    if (MasterSetupSession.Instance.WriteMasterSetupUnattendedIniFile(existing.FullName)) 
                        DsModernDialog.ShowMessage(
                            String.Format(Resources.File_saved,
                                existing.Name), Resources.File_successful_saved, MessageBoxButton.OK, false);
                    else
                        DsModernDialog.ShowMessage(String.Format(Resources.File_not_saved),
                            Resources.Fail_to_save_file, MessageBoxButton.OK, false);
                }
            }
        }
    }
}
