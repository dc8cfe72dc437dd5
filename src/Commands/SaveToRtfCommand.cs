using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// define save as rtf command
    /// </summary>
    public class SaveToRtfCommand : BaseCommand, ICommand
    {
        string TargetName { get; }

        public SaveToRtfCommand(string targetName)
        {
            TargetName = targetName;
        }

        public void Execute(object parameter)
        {
            //FileInfo document path
            FileInfo fileInfo;
            // The parameter must be the RichTextBox to save; any other type throws.
            RichTextBox richTextBox = (RichTextBox)parameter;
            var documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Without a target name, the suggested file is torneTec.rtf in the user's Documents
            // folder.
            var path = TargetName != null ?  Path.Combine(documentsFolder, TargetName) : Path.Combine(documentsFolder, "torneTec.rtf");
            //get initialized fileinfo for default dialog path
            fileInfo = new FileInfo(path);
            //return fileinfo if already exist, otherwise open save dialog
            fileInfo = fileInfo.OpenSaveFileDialog("rich text (*.rtf)|*.rtf");

            if (fileInfo != null)
            {
                // FileMode.Create truncates an existing file, so the saved document fully replaces
                // its content.
                using (FileStream fs = File.Open(fileInfo.FullName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    var tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    // Saves the whole document as RTF, the same format ReloadCommand loads.
                    tr.Save(fs, DataFormats.Rtf);
                    fs.Close();
                }
            }
        }
    }
}
