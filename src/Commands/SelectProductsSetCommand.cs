/*
 * Marks one product set row in the list as the selected one. Every toggle button is unchecked and
 * its inner button hidden. The row whose content equals the wanted value is then checked, shows
 * its inner button and has its Uid stored as the selected product set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Defines select product sets command
    /// </summary>
    public class SelectProductsSetCommand : BaseCommand, ICommand
    {
        private readonly StackPanel listContainer;

        public void Execute(object parameter)
        {
            //reset all selected properties
            foreach (ToggleButton item in listContainer.Children)
            {
                item.IsChecked = false;
            }
            var toggle = parameter as ToggleButton;

            // A ToggleButton parameter is matched by its Tag; any other parameter, such as a
            // product name, is matched by its string form.
            var value = toggle?.Tag.ToString() ?? parameter.ToString();

            //set selected properties
            for (var i = 0; i < listContainer.Children.Count; i++)
            {
                var child = (ToggleButton)listContainer.Children[i];

                var button = child.GetChild<Button>();
                if (button != null && button.Visibility == Visibility.Visible)
                {
                    button.Visibility = Visibility.Hidden;
                }

                // If several rows share the same content, all are checked and the last one's Uid
                // is kept.
                if (child.Content.ToString() == value)
                {
                    child.IsChecked = true;

                    Content.Rls.Product.SelectedProductSetUid = child.Uid;

                    if (button != null && button.Visibility == Visibility.Hidden)
                    {
                        button.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        public SelectProductsSetCommand(StackPanel productListContainer)
        {
            listContainer = productListContainer;
        }
    }
}
