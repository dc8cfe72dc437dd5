/*
 * Applies the select-all or select-none button of the product list to every product row, then
 * re-selects the current product set. The button's caption at click time decides the action, and
 * each row's action combo box gets an index that depends on the run mode. The button stays
 * disabled during the pass and is re-enabled at the end. Trace log lines mark the start and end of
 * the click.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// define select all product sets command
    /// </summary>
    public class SelectAllProductSetsCommand : BaseCommand, ICommand
    {
        private readonly StackPanel _listContainer;
        /// <summary>
        /// The tooltips are built once, when the class is first used, from the plural item name in
        /// lower case.
        /// </summary>
        public static readonly string SelectAllTooltip = String.Format(Resources.Select_all_products, DialogConnector.Obj.ItemNamePlural.ToLower());
        public static readonly string SelectNoneTooltip = String.Format(Resources.Deselect_all_products, DialogConnector.Obj.ItemNamePlural.ToLower());
        public static string SelectAll => Resources.BtnAll;
        public static string SelectNone => Resources.BtnNone;

        public void Execute(object parameter)
        {
            if (Content.Rls.Product.Obj.BtnSelectAll != null)
            {
                //set button to false, to eliminate multiple clicking
                Content.Rls.Product.Obj.BtnSelectAll.IsEnabled = false;
                // The caption is read before the loop; compared with SelectAll it chooses between
                // selecting and clearing.
                var content = Content.Rls.Product.Obj.BtnSelectAll.Content.ToString();
                //log current user click to file
                Logger.Instance.LogTraceMessage("---------------------- Item selection: Begin User click '" + content + "' ----------------------" );

                for (var i = 0; i < _listContainer.Children.Count; i++)
                {
                    var child = (ToggleButton)_listContainer.Children[i];
                    // Copying the caption into Tag lets SelectProductsSetCommand identify the row
                    // when the button is passed to it below.
                    child.Tag = child.Content.ToString();
                    var actionCombo = child.GetChild<ComboBox>();
                    var instance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(child.Uid);
                    // Rows with a disabled combo, or whose product set has a lock message, keep
                    // their current action.
                    if (actionCombo.IsEnabled && string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        // The button was disabled at the start, so this test passes unless it is
                        // re-enabled during the loop; Repair mode passes either way.
                        if (!Content.Rls.Product.Obj.BtnSelectAll.IsEnabled || DialogConnector.Obj.RunMode == InstallStateEnum.Repair)
                        {
                            switch (DialogConnector.Obj.RunMode)
                            {
                                case InstallStateEnum.Install:
                                    // Install mode: Select all sets combo index 1, otherwise index
                                    // 0.
                                    if (content == SelectAll)
                                    {
                                        actionCombo.SelectedIndex = 1;
                                    }
                                    else
                                    {
                                        actionCombo.SelectedIndex = 0;
                                    }
                                    break;

                                case InstallStateEnum.Uninstall:
                                    if (content == SelectAll)
                                    {
                                        // Uninstall mode uses index 5 for Select all and index 0
                                        // otherwise.
                                        actionCombo.SelectedIndex = 5;
                                    }
                                    else
                                    {
                                        actionCombo.SelectedIndex = 0;
                                    }
                                    break;

                                case InstallStateEnum.Repair:
                                    // Repair ignores the caption and uses the numeric value of the
                                    // instance's default action, so that enum must follow the
                                    // combo's item order.
                                    actionCombo.SelectedIndex = (int)instance.UiActionDefaultState;
                                    break;

                                default:
                                    actionCombo.SelectedIndex = 0;
                                    break;
                            }
                        }
                    }
                }

                //disable product selection result handler while deselect all products
                var selectCommand = new SelectProductsSetCommand(_listContainer);
                foreach (ToggleButton toggleButton in _listContainer.Children)
                {
                    // Uid.Contains does a substring match and stops at the first matching row; an
                    // empty stored uid matches the first row.
                    if (toggleButton.Uid.Contains(Content.Rls.Product.SelectedProductSetUid))
                    {
                        selectCommand.Execute(toggleButton);
                        break;
                    }
                }
                //log current user click to file
                Logger.Instance.LogTraceMessage("---------------------- Item selection: End User click '" + content + "' ----------------------");
                //set button to true, again
                Content.Rls.Product.Obj.BtnSelectAll.IsEnabled = true;
            }
        }

        public SelectAllProductSetsCommand(StackPanel listcontainer)
        {
            _listContainer = listcontainer;
        }
    }
}
