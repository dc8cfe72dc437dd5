/*
 * Opens the default mail handler by starting a mailto: URI built from the string parameter; a null
 * or non-string parameter gives a bare "mailto:".
 */
using System.Diagnostics;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class MailtoCommand : BaseCommand, ICommand {
        public void Execute(object parameter) {
            var mailAdress = parameter as string;
            Process.Start("mailto:" + mailAdress);
        }
    }
}
