/*
 * Toggles the WrapPanel inside the clicked product-set button between Visible and Collapsed; any
 * other parameter type is ignored.
 */
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Class ShowProductsSetInstanceCommand.
    /// </summary>
    public class ShowProductsSetInstanceCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            var btnSender = parameter as ToggleButton;
            if (btnSender == null) return;
            WrapPanel wrapPanel = btnSender.GetChild<WrapPanel>();

            if (wrapPanel != null)
                wrapPanel.Visibility = wrapPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
