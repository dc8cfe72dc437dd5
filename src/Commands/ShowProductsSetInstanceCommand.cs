/*
 * Shows or hides the WrapPanel inside the clicked ToggleButton. Visible becomes Collapsed, which
 * frees its layout space, and any other visibility becomes Visible. Non-ToggleButton parameters
 * and buttons without a panel are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class ShowProductsSetInstanceCommand : BaseCommand, ICommand
    {
        public void Execute(object parameter)
        {
            if (parameter is ToggleButton toggleButton)
            {
                var wrapPanel = toggleButton.GetChild<WrapPanel>();
                if (wrapPanel != null) wrapPanel.Visibility = wrapPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
