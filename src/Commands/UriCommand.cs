/*
 * Navigates the title menu to a relative Uri when the parameter is a string containing "Pages";
 * anything else is ignored.
 */
using System;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class UriCommand: BaseCommand, ICommand
    {
        public void Execute(object parameter)
        {
            if (parameter is string uriString && uriString.Contains("Pages"))
                MainWindow.TitleMenu.SelectedSource = new Uri(uriString, UriKind.Relative);
        }
    }
}
