/*
 * Copies an existing file to a location the user picks in a save dialog. The dialog suggests
 * TargetName in the user's Documents folder and filters for .rtf files.
 */
using System;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class SaveCommand : BaseCommand, ICommand
    {
        private string Src { get; }

        private string TargetName { get; }

        public SaveCommand(string src, string targetName)
        {
            this.Src = src;
            this.TargetName = targetName;
        }

        //#################################################################
        // Button Methods Implementation
        //#################################################################
        public void Execute(object parameter)
        {
            // A missing source file ends the command before any dialog opens.
            if (!File.Exists(this.Src))
            {
                return;
            }
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // A null target name falls back to "torneTec.rtf" as the suggested file name.
            FileInfo file = (this.TargetName != null
                ? new FileInfo(Path.Combine(path, this.TargetName))
                : new FileInfo(Path.Combine(path, "torneTec.rtf")));
            file = file.OpenSaveFileDialog(@"rich text (*.rtf)|*.rtf");
            // A null result from the dialog skips the copy. Otherwise the copy overwrites an
            // existing target.
            if (file != null)
            {
                File.Copy(this.Src, file.FullName,true);
            }
        }
    }
}
