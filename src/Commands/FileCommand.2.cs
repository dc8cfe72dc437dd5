/*
 * Opens the file named by the string parameter with its shell-associated program. Before starting
 * it, the command clears __COMPAT_LAYER so the child process does not inherit this process's
 * compatibility layer setting, and in finally it restores the old value only if that value was not
 * blank. A missing file, a non-string parameter or a start failure does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class FileCommand : BaseCommand, ICommand {
        public void Execute(object parameter) {
            var filename = parameter as string;
            string compattemp = Environment.GetEnvironmentVariable("__COMPAT_LAYER");
            try {
                if (!string.IsNullOrEmpty(filename)) {
                    var fileInfo = new FileInfo(filename);
                    // It is cleared before Process.Start because a started process inherits the
                    // current environment block.
                    Environment.SetEnvironmentVariable("__COMPAT_LAYER", "");
                    if (fileInfo.Exists) {
                        var pi = new ProcessStartInfo(fileInfo.FullName) {UseShellExecute = true};
                        Process.Start(pi);
                    }
                }
            }
            catch (Exception ) {
                // ignore exceptions    
            }
            finally {
                if (!string.IsNullOrWhiteSpace(compattemp))
                    Environment.SetEnvironmentVariable("__COMPAT_LAYER", compattemp);
            }
        }
    }
}
