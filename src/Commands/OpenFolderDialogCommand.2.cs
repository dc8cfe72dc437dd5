/*
 * Lets the user browse for a folder and exposes the choice through the bindable, privately set
 * Path property. Path changes only when the dialog reports success.
 */
using System;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class OpenFolderDialogCommand : BaseCommand, ICommand
    {
        private string _path;

        public string Path
        {
            get => _path;
            private set
            {
                if (_path == value) return;
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        //#################################################################
        // Button Methods Implementation
        //#################################################################

        /// <summary>
        /// Open and browse a directory select dialog.
        /// </summary>
        /// <param name="parameter">directory to pre-select</param>
        public void Execute(object parameter)
        {
            // The start folder comes from the parameter if it is a string, otherwise from the
            // global installation path, otherwise from the root of the system folder. For a system
            // folder of C:\Windows\System32, that root is "C:\".
            string preSelectDir = parameter as string;
            if (preSelectDir == null)
            {
                preSelectDir = DialogConnector.Obj.GlobalInstallationPath; 
            }
            if (preSelectDir == null)
            {
                preSelectDir = System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            }

            // Path is left unchanged when OpenFolderDialog returns false.
            if (new DirectoryInfo(preSelectDir).OpenFolderDialog(out var dir, true))
            {
                Path = dir;
            }
        }
    }
}
