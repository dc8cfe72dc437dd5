/*
 * Saves the current dialog settings to an unattended ini file the user picks in a save dialog.
 * Nothing happens unless DialogConnector first commits its data to the core. The file loaded from
 * the command line is offered as the default target.
 */
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Saves the current configuration to an unattended ini file.
    /// </summary>
    public class ConfigOnlyCommand : BaseCommand, ICommand
    {
        #region Methods

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            FileInfo saveFile = null;

            if (DialogConnector.Obj.SaveDataToCore())
            {
                // The file loaded from the command line becomes the suggested target; with no such
                // file, the dialog opens without one.
                if (!string.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
                    saveFile = new FileInfo(MsCmdLineStates.LoadFileName);

                // WORKAROUND (may be (?) a issue of msconfig.dll)
                // if source is set ReadOnly (after loading) the save cmdlet. will failed 
                // is MsCmdLineStates.LoadFileName = locked by load cmdlet and msconfig manager
                try
                {
                    // Clears the read-only flag on the loaded file so it can be overwritten; any
                    // failure here is ignored and saving still goes ahead.
                    if (saveFile != null && saveFile.Exists && saveFile.IsReadOnly)
                    {
                        saveFile.IsReadOnly = false;
                    }
                }
                catch (Exception)
                {
                }

                // OpenSaveFileDialog is an extension method, so it also runs when saveFile is
                // still null.
                saveFile = saveFile.OpenSaveFileDialog("ini files (*.ini)|*.ini|All files (*.*)|*.*");

                // A null result skips writing and shows no message.
                if (saveFile != null)
                {
                    // The write result decides which of the two message boxes is shown.
                    if (MasterSetupSession.Instance.WriteMasterSetupUnattendedIniFile(saveFile.FullName))
                    {
                        DsModernDialog.ShowMessage(
                            string.Format(Resources.File_saved, saveFile.Name),
                            Resources.File_successful_saved, MessageBoxButton.OK, false);
                    }
                    else
                    {
                        DsModernDialog.ShowMessage(
                            string.Format(Resources.File_not_saved),
                            Resources.Fail_to_save_file, MessageBoxButton.OK, false);
                    }
                }
            }
        }

        #endregion Methods
    }
}
