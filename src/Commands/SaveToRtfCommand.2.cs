/*
 * Saves the whole content of the RichTextBox passed as parameter as RTF to a file chosen in a save
 * dialog. The dialog suggests TargetName in the user's Documents folder.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class SaveToRtfCommand : BaseCommand, ICommand
    {
        private string TargetName { get; }

        public SaveToRtfCommand(string targetName)
        {
            this.TargetName = targetName;
        }

        //#################################################################
        // Button Methods Implementation
        //#################################################################
        public void Execute(object parameter)
        {
            // The parameter must be a RichTextBox; the cast happens before the dialog opens.
            RichTextBox resultText = (RichTextBox) parameter;
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // A null target name falls back to "torneTec.rtf" in the Documents folder.
            FileInfo file = this.TargetName != null
                 ? new FileInfo(Path.Combine(path, this.TargetName))
                : new FileInfo(Path.Combine(path, "torneTec.rtf"));
            file = file.OpenSaveFileDialog(@"rich text (*.rtf)|*.rtf");
            // No file is written when the dialog returns null.
            if (file != null)
            {
                using (var fs = File.Open(file.FullName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    // The range runs from the document's start to its end, so all content is saved
                    // without touching the control's selection. FileMode.Create empties an
                    // existing file first.
                    var range = new TextRange(resultText.Document.ContentStart, resultText.Document.ContentEnd);
                    range.Save(fs, DataFormats.Rtf);
                    fs.Close();
                }
            }
        }
    }
}
