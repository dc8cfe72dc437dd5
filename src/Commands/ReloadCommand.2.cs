/*
 * Loads an RTF file into the RichTextBox passed as the parameter and replaces the whole document.
 * Any failure is logged as a missing file and shown to the user; if the user confirms, MsResult is
 * set to 4 and the application shuts down with exit code 111.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using torneTec.SetupGen.Helpers;
using torneTec.SetupGen.MasterSetup.GUI.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class ReloadCommand : BaseCommand, ICommand {
        internal readonly FileInfo _fileInfo;

        public ReloadCommand(FileInfo fileInfo) {
            _fileInfo = fileInfo;
        }

        public void Execute(object parameter) {
            // This direct cast sits outside the try, so a parameter of another type throws
            // InvalidCastException instead of reaching the error dialog.
            var rtb = (RichTextBox) parameter;
            try {
                if (!_fileInfo.Exists)
                    throw new FileNotFoundException(_fileInfo.FullName);
                // FileShare.ReadWrite lets the file be read even while another process has it open
                // for writing.
                using (var fs = File.Open(_fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    var textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                    textRange.Load(fs, DataFormats.Rtf);
                }
            }
            catch (Exception) {
                Logger.Instance.LogErrorMessage(Resources.File_not_found, _fileInfo.FullName);
                if (DsModernDialog.ShowMessage(Resources.File_not_found_See_log_file_for_details,
                    Resources.Error, MessageBoxButton.OK, false) == MessageBoxResult.OK) {
                    App.MsResult = 4;
                    Application.Current.Shutdown(111);
                }
            }
        }
    }
}
