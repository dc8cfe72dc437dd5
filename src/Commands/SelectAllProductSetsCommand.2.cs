/*
 * Applies the select-all button's action to every product-set toggle button in the container.
 * While it runs, the button is disabled and the begin and end of the pass are written to the trace
 * log. Each button's combo box index is set according to the run mode, except for locked product
 * sets and combo boxes at index 6 or 7. Afterwards the currently selected product set is selected
 * again through SelectProductsSetCommand, and the button is enabled again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.GUI.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Commands.Base;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class SelectAllProductSetsCommand : BaseCommand, ICommand {
        /// <summary>
        /// Holds the panel whose children are the product-set toggle buttons; it is set once by the
        /// constructor.
        /// </summary>
        readonly StackPanel _listContainer;
        public void Execute(object parameter) {

            if (Product.Obj.BtnSelectAll != null) {
                // Disabling the button at the start also means the condition below holds for every
                // run mode during this pass.
                Product.Obj.BtnSelectAll.IsEnabled = false;
                string sstore = Product.Obj.BtnSelectAll.Content.ToString();

                torneTec.SetupGen.Logging.Logger.Instance.LogTraceMessage("---------------------- Item selection: Begin User click '"+sstore+"' ----------------------");

                for (int i = 0; i < _listContainer.Children.Count; i++) {
                    var tButton = (ToggleButton)_listContainer.Children[i];
                    // Stores the button's current content text in its Tag.
                    tButton.Tag = tButton.Content.ToString();

                    var combobox = tButton.GetChild<ComboBox>();
                    var instance = DialogConfiguration.DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(tButton.Uid);

                    // Product sets with a lock message, and combo boxes at index 6 or 7, keep
                    // their current selection.
                    if (combobox.SelectedIndex == 6 || combobox.SelectedIndex == 7 ||
                        !String.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage)) continue;

                    if (!Product.Obj.BtnSelectAll.IsEnabled ||
                        DialogConfiguration.DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                    {
                        switch (DialogConnector.Obj.RunMode) {
                        case InstallStateEnum.Install:
                            // The button content "all" selects index 1 for every entry except
                            // those at index 3; any other content resets the index to 0.
                            if (Product.Obj.BtnSelectAll.Content.ToString() == "all") {
                                if (combobox.SelectedIndex == 3) continue;

                                combobox.SelectedIndex = 1;
                            }
                            else {
                                combobox.SelectedIndex = 0;
                            }
                            break;
                        case InstallStateEnum.Repair:
                            if (Product.Obj.BtnSelectAll.Content.ToString() == "all") {
                                if (combobox.SelectedIndex == 3) continue;

                                // In Repair mode "all" selects index 5 instead, again leaving
                                // entries at index 3 unchanged.
                                combobox.SelectedIndex = 5;
                            }
                            else {
                                combobox.SelectedIndex = 0;
                            }
                            break;
                        case InstallStateEnum.Modify:
                            // Modify restores each instance's default action state. The enum value
                            // is used directly as the combo box index, so the item order must
                            // match the enum order.
                            combobox.SelectedIndex = (int)instance.UiActionDefaultState;
                            break;
                        default:
                            combobox.SelectedIndex = 0;
                            break;
                        }
                    }
                }

                // set first element
                var cmd = new SelectProductsSetCommand(_listContainer);

                // Uid matching uses Contains, so the first button whose Uid includes the selected
                // product set Uid is selected again, and the loop then stops.
                foreach (var button in _listContainer.Children) {
                    var toggleButton = (ToggleButton)button;
                    if (toggleButton.Uid.Contains(Product.SelectedProductSetUid)) {
                        cmd.Execute(toggleButton);
                        break;
                    }
                }
                torneTec.SetupGen.Logging.Logger.Instance.LogTraceMessage("---------------------- Item selection: End User click '" + sstore + "' ----------------------");

                Product.Obj.BtnSelectAll.IsEnabled = true;
            }
        }

        public SelectAllProductSetsCommand(StackPanel listcontainer) {
            _listContainer = listcontainer;
        }
    }
}
