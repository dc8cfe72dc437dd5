/*
 * Navigates the title menu to a relative URI given as a string parameter.
 */
using torneTec.SetupGen.MasterSetup.Commands.Base;
using System;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class UriCommand : BaseCommand, ICommand
    {
        public void Execute(object parameter)
        {
            string param = parameter as string;
            if (param != null)
            {
                // Only strings containing "Pages" are used as relative page URIs; other values are
                // ignored.
                if (param.Contains("Pages"))
                {
                    MainWindow.TitleMenu.SelectedSource = new Uri(param, UriKind.Relative);
                }
            }
        }
    }
}
