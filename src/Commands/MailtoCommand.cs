using System.Diagnostics;
using System.Windows.Input;

using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Starts mailto command.
    /// </summary>
    public class MailtoCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // A parameter that is not a string gives a bare "mailto:", because concatenating null
            // adds nothing.
            var mailAddress = parameter as string;
            // The shell hands the URI to the default mail handler.
            Process.Start("mailto:" + mailAddress);
        }
    }
}
