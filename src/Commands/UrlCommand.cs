/*
 * Hands the parameter's string form to Process.Start. A null parameter, or one whose ToString is
 * null or empty, starts nothing.
 */
using System.Diagnostics;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class UrlCommand : BaseCommand, ICommand
    {
        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                string url = parameter.ToString();
                if (!string.IsNullOrEmpty(url))
                {
                    Process.Start(url);
                }
            }
        }
    }
}
