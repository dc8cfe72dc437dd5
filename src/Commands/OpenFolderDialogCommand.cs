/*
 * Opens a folder picker that starts at a path taken from the command parameter, the global
 * installation path or the system drive root. It stores the chosen folder in Path, which raises a
 * change notification.
 */
using System.IO;
using System.Windows.Input;

using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Open folder dialog.
    /// </summary>
    public class OpenFolderDialogCommand : BaseCommand, ICommand
    {
        #region Properties

        private string _path;
        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path
        {
            get => _path;
            private set
            {
                // Setting the same value again raises no notification.
                if (_path == value)
                {
                    return;
                }

                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            var currentPath =  parameter as string;

            // Fallback order: a string parameter, then the global installation path, then the root
            // of the system folder's drive (for example "C:\" when the system folder is
            // "C:\Windows\system32").
            if (currentPath == null)
                currentPath = DialogConnector.Obj.GlobalInstallationPath;

            if (currentPath == null)
                currentPath = System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System));

            var dirInfo = new DirectoryInfo(currentPath);

            // Path changes only when the dialog helper reports success; its out value overwrites
            // currentPath either way.
            if (dirInfo.OpenFolderDialog(out currentPath, true))
            {
                Path = currentPath;
            }
        }
        #endregion
    }
}
