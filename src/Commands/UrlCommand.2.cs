/*
 * Hands the parameter's text unchanged to Process.Start; a null parameter or empty text does
 * nothing.
 */
using System.Diagnostics;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class UrlCommand : BaseCommand, ICommand
    {
        //#################################################################
        // Button Methods Implementation
        //#################################################################
        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                var param = parameter.ToString();
                if (!string.IsNullOrEmpty(param))
                {
                    Process.Start(param);
                }
            }
        }
    }
}
