/*
 * Loads an RTF file into the RichTextBox passed as the command parameter, replacing its whole
 * content. If the file is missing or loading fails, the error is logged and a message dialog is
 * shown. On OK, the application result is set and the application shuts down.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <inheritdoc />
    public class ReloadCommand : BaseCommand, ICommand
    {
        internal readonly FileInfo _fileInfo;

        public void Execute(object parameter)
        {
            RichTextBox rtb = (RichTextBox)parameter;

            try
            {
                if (!_fileInfo.Exists)
                {
                    throw new FileNotFoundException(_fileInfo.FullName);
                }

                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (var fs = File.Open(_fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var tr = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                    tr.Load(fs, DataFormats.Rtf);
                }
            }
            catch (Exception)
            {
                // Every exception, not only a missing file, ends up here and uses the
                // file-not-found message.
                Logger.Instance.LogErrorMessage(Resources.File_not_found, _fileInfo.FullName);
                var result = DsModernDialog.ShowMessage(Resources.File_not_found_See_log_file_for_details,
                                             Resources.Error, MessageBoxButton.OK, false);
                if (result == MessageBoxResult.OK)
                {
                    App.MsResult = 4;
                    Application.Current.Shutdown(111);
                }
            }
        }

        public ReloadCommand(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }
    }
}
