using torneTec.SetupGen.MasterSetup.Commands.Base;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Starts an external file specified by parameter string.
    /// </summary>
    public class FileCommand : BaseCommand, ICommand
    {

        /// <summary>
        /// Opens the file given as parameter with its associated application.
        /// </summary>
        /// <param name="parameter">Path of the file to open.</param>
        public void Execute(object parameter)
        {
            string doc = parameter as string;

            // The previous compatibility setting is kept so it can be restored after the start.
            string bak = Environment.GetEnvironmentVariable("__COMPAT_LAYER");
            // Errors such as a missing file association are swallowed without feedback. Only a
            // non-blank old value is written back.
            try
            {
                if (!String.IsNullOrEmpty(doc))
                {
                    // Child processes inherit this environment, so __COMPAT_LAYER is emptied
                    // before the start, even when the file does not exist.
                    FileInfo file = new FileInfo(doc);
                    // workaround (clear old compatible setting to start the viewer)
                    //https://learn.microsoft.com/de-de/troubleshoot/windows-client/setup-upgrade-and-drivers/using-the-compatibility-layer-environment-variable
                    Environment.SetEnvironmentVariable("__COMPAT_LAYER", "");
                    if (file.Exists)
                    {
                        // work-around: issue in .NET Core 3 and .net core 5(preview) and newer
                        // https://github.com/dotnet/corefx/issues/42658
                        ProcessStartInfo psi = new ProcessStartInfo(file.FullName);
                        // Needed to open a document through its file association. The default is
                        // false on .NET Core.
                        psi.UseShellExecute = true;
                        Process.Start(psi);
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                // restore the previous compatibility setting
                if (!string.IsNullOrWhiteSpace(bak))
                    Environment.SetEnvironmentVariable("__COMPAT_LAYER", bak);
            }
        }
    }
}
