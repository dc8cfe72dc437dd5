/*
 * Marks one product-set button as the current selection. It unchecks every button in the list and
 * matches each button's Content against the parameter's Tag, or the parameter itself. It checks
 * the matching button, records its Uid in Product.SelectedProductSetUid and shows its child
 * Button, while hiding that child Button on all the others.
 */
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Content.Release;
using System.Windows.Controls.Primitives;
namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class SelectProductsSetCommand : BaseCommand, ICommand
    {
        private readonly StackPanel _listContainer;

        public SelectProductsSetCommand(StackPanel listcontainer)
        {
            _listContainer = listcontainer;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            foreach (var child in _listContainer.Children)
            {
                ((ToggleButton)child).IsChecked = false;
            }

            // A ToggleButton parameter supplies its Tag; any other parameter is used through
            // ToString.
            var text = parameter is ToggleButton btn
                ? btn.Tag.ToString()
                : parameter.ToString();

            for (var i = 0; i < _listContainer.Children.Count; i++)
            {

                var nestedBtn = (ToggleButton)_listContainer.Children[i];
                var completeCtrl = nestedBtn.GetChild<Button>();
                if (completeCtrl != null)
                {
                    // Only a Visible child is hidden, so a Collapsed one keeps its state.
                    if (completeCtrl.Visibility == Visibility.Visible)
                        completeCtrl.Visibility = Visibility.Hidden;
                }

                // If several buttons have the same content, all are checked and the Uid of the
                // last one is kept.
                if (nestedBtn.Content.ToString() == text)
                {
                    nestedBtn.IsChecked = true;
                    Product.SelectedProductSetUid = nestedBtn.Uid;

                    if (completeCtrl != null)
                        if (completeCtrl.Visibility == Visibility.Hidden)
                            completeCtrl.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
