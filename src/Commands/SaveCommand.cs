using System;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// define save svm releasenote command
    /// </summary>
    public class SaveCommand : BaseCommand, ICommand
    {
        string Src { get; }
        string TargetName { get; }

        public SaveCommand(string src, string targetName)
        {
            Src = src;
            TargetName = targetName;
        }

        /// <summary>
        /// Does nothing when the source file is missing. Otherwise the source file is copied
        /// unchanged, so the RTF text is not rebuilt.
        /// </summary>
        public void Execute(object parameter)
        {
            if (!File.Exists(Src))
            {
                return;
            }
            string path;
            var documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (TargetName != null)
            {
                path = Path.Combine(documentsFolder, TargetName);
            }
            else
            {
                // Without a target name, the suggested file is torneTec.rtf in the user's
                // Documents folder.
                path = Path.Combine(documentsFolder, "torneTec.rtf");
            }
            //get initialized fileinfo for default dialog path
            var fi = new FileInfo(path);
            //return fileinfo if already exist, otherwise open save dialog
            fi = fi.OpenSaveFileDialog("rich text (*.rtf)|*.rtf");

            if (fi != null)
            {
                // Only a non-null result is written. An existing target is overwritten.
                File.Copy(Src, fi.FullName, true);
            }
        }
    }
}
