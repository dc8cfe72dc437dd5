/*
 * Handles a click on one product set entry in the product selection list. It reads the entry's
 * combo box choice, remaps it to the action that fits the run mode and the instance's default
 * state, and records it on the instance. When the choice stands, it mirrors it onto sibling
 * instances of a multi-instance set and pushes Required onto dependency entries, or restores their
 * earlier state on deselection. It then refreshes the disk-space figures. SetDetails marks the
 * clicked entry, shows its details and updates the select-all button. Two prompt answers are held
 * in fields so a question is not repeated for every dependency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Content.Rls;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.ViewModels;
using Resources = torneTec.SetupGen.MasterSetup.Properties.Resources;
using System.Windows;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class SelectProductSetDependencyCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Panel scanned by SetDependencies and SetInstances; each child is cast to ToggleButton,
        /// so any other child type throws InvalidCastException.
        /// </summary>
        private readonly StackPanel _listContainer;
        /// <summary>
        /// Cached answer to the prompt about required products marked for removal. While it is not
        /// None the prompt is not shown again. It is reset only when SetDependencies handles a
        /// dependency for a non-Install click, so a No can carry over into later Install clicks.
        /// </summary>
        private System.Windows.MessageBoxResult mbrStay = System.Windows.MessageBoxResult.None;
        /// <summary>
        /// Answer to the "may not be installed completely" prompt in the current click; a No also
        /// decides whether the select-all button gets re-evaluated.
        /// </summary>
        private System.Windows.MessageBoxResult mbrDisDep = System.Windows.MessageBoxResult.None;


        /// <summary>
        /// Expects the clicked ToggleButton; its Uid identifies the product set instance and its
        /// ComboBox holds the new choice. Any other parameter type makes the explicit cast throw.
        /// </summary>
        public void Execute(object parameter)
        {
            // Every click turns this flag off, even when the choice is then remapped below.
            DialogConnector.Obj.UseRecordedDataProductSetSelection = false;
            // Reset so that only an answer given during this click affects the select-all check
            // further down; mbrStay is deliberately not reset here.
            mbrDisDep = MessageBoxResult.None;
            var toggleButton = (ToggleButton)parameter;
            var comboBox = toggleButton.GetChild<ComboBox>();
            var instance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);
            // Combo box item order must match the enum order, because SelectedIndex is cast
            // directly. actionState only changes in branches that also return.
            var currentAction = (InstallationActionStateEnum)comboBox.SelectedIndex;
            var actionState = currentAction;

            Logger.Instance.LogTraceMessage($"Item selection: '{instance.UiName}' UiActionState before click: '{instance.UiActionState}'");

            // Every branch below that rewrites actionState also moves the combo box and returns.
            // The finally block still records the state, but the instance, dependency and
            // disk-space updates after it are skipped.
            try
            {
                switch (currentAction)
                {
                    // Deselecting an instance already marked for removal turns it into Leave
                    // rather than DoNotInstall.
                    case InstallationActionStateEnum.DoNotInstall:
                        if (instance.UiActionState == InstallationActionStateEnum.Remove)
                        {
                            actionState = InstallationActionStateEnum.Leave;
                            comboBox.SelectedIndex = (int)actionState;
                            return;
                        }
                        break;

                    case InstallationActionStateEnum.Install:
                        // In a Configure run with the configure-only command-line flag, Install
                        // becomes Configure.
                        if (DialogConnector.Obj.RunMode == InstallStateEnum.Configure && MsCmdLineStates.Configonly)
                        {
                            actionState = InstallationActionStateEnum.Configure;
                            comboBox.SelectedIndex = (int)actionState;
                            return;
                        }
                        break;
                }

                // For a default state of Leave, the choice is remapped by run mode. In Modify,
                // Install becomes Leave and DoNotInstall becomes Remove. In Configure, Install
                // becomes Configure and DoNotInstall becomes Leave. Other run modes and choices
                // pass through unchanged.
                if (instance.UiActionDefaultState == InstallationActionStateEnum.Leave)
                {
                    switch (currentAction)
                    {
                        case InstallationActionStateEnum.Install when DialogConnector.Obj.RunMode == InstallStateEnum.Modify:
                            actionState = InstallationActionStateEnum.Leave;
                            comboBox.SelectedIndex = (int)actionState;
                            return;
                        case InstallationActionStateEnum.Install when DialogConnector.Obj.RunMode == InstallStateEnum.Configure:
                            actionState = InstallationActionStateEnum.Configure;
                            comboBox.SelectedIndex = (int)actionState;
                            return;
                        // When uninstalling default product, then force product uninstall. 
                        case InstallationActionStateEnum.DoNotInstall when DialogConnector.Obj.RunMode == InstallStateEnum.Modify:
                            actionState = InstallationActionStateEnum.Remove;
                            comboBox.SelectedIndex = (int)actionState;
                            return;
                        case InstallationActionStateEnum.DoNotInstall when DialogConnector.Obj.RunMode == InstallStateEnum.Configure:
                            actionState = InstallationActionStateEnum.Leave;
                            // The recorded state here is Leave, while the combo box is set to
                            // index 0 rather than to the index of Leave.
                            comboBox.SelectedIndex = 0;
                            return;
                    }
                }
                else
                {
                    // In a Modify run, deselecting an instance whose default state is Remove keeps
                    // it at Remove.
                    if (instance.UiActionDefaultState == InstallationActionStateEnum.Remove && currentAction == InstallationActionStateEnum.DoNotInstall && DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                    {
                        actionState = InstallationActionStateEnum.Remove;
                        comboBox.SelectedIndex = (int)actionState;
                        return;
                    }
                }
            }
            finally
            {
                // Runs on every path, including early returns and exceptions, so the instance
                // always ends up holding the final state and the tooltip and details panel are
                // refreshed.
                instance.UiActionState = actionState;

                Logger.Instance.LogTraceMessage($"Item selection: '{instance.UiName}' UiActionState after click : '{instance.UiActionState}'");

                Product.SetTooltip(toggleButton, actionState);
                SetDetails(toggleButton);
            }

            // When the final state is Required, nothing is propagated to instances or dependencies
            // and disk space is not recalculated.
            if (actionState != InstallationActionStateEnum.Required)
            {
                // MultiInstance is nullable; only an explicit true mirrors the choice onto the
                // other instances.
                if (instance.Parent.MultiInstance != null && instance.Parent.MultiInstance.Value)
                {
                    SetInstances(toggleButton);
                }

                // Since every remapping above returns early, the value passed here is always the
                // user's original choice.
                SetDependencies(toggleButton, actionState);

                // A No to either prompt leaves the select-all button enabled only when its content
                // reads "revert", otherwise disabled. mbrStay may still hold a No from an earlier
                // click.
                if (mbrDisDep == MessageBoxResult.No || mbrStay == MessageBoxResult.No)
                {
                    Logger.Instance.LogTraceMessage("Enable/disable revert button");
                    Product.Obj.BtnSelectAll.IsEnabled =
                        Product.Obj.BtnSelectAll.Content.ToString() == "revert";
                }


                // Configure runs skip the disk-space refresh; otherwise GetDiskSpace is called
                // with null and its result goes to the Release page.
                if (DialogConnector.Obj.RunMode != InstallStateEnum.Configure)
                {
                    var diskspace = DialogConnector.Obj.GetDiskSpace(null);
                    Pages.Release.SetDiskSpaceItems(diskspace);
                }
            }
        }


        /// <summary>
        /// Applies the clicked entry's new state to every entry its product set depends on. Install
        /// forces each dependency to Required, disables it and saves the replaced state in
        /// UiActionHiddenState. DoNotInstall restores that saved state. For example, a dependency
        /// at Leave becomes Required with hidden Leave, then returns to Leave, re-enabled, after a
        /// later DoNotInstall.
        /// </summary>
        private void SetDependencies(ToggleButton toggleButton, InstallationActionStateEnum value)
        {
            if (toggleButton != null)
            {
                var txtContent = toggleButton.FindChild<TextBlock>("TxtContent");
                var comboBox = toggleButton.GetChild<ComboBox>();
                var currentInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);

                for (var k = 0; k < _listContainer.Children.Count; k++)
                {
                    // Set only by a No to the incomplete-install prompt; it ends the loop after
                    // this entry because the clicked product itself has been reverted.
                    bool switchAllClicked = false;

                    var currentChild = (ToggleButton)_listContainer.Children[k];
                    // The first test only checks that some product set has the clicked entry's
                    // text as UiName. The second treats a child as a dependency when any
                    // dependency UiIdent occurs inside its Uid as a substring, not as an exact
                    // match.
                    if (DialogConnector.Obj.ProductSets.Any(e => e.UiName == txtContent.Text) && 
                        DialogConnector.Obj.GetProductSetDependency(currentInstance.Parent.UniqueProductSetName).Any(e => currentChild.Uid.Contains(e.UiIdent)))
                    {
                        var subInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(currentChild.Uid);


                        var comboBoxDependency = currentChild.GetChild<ComboBox>();


                        // Children without a known instance or without a ComboBox are skipped, and
                        // their tooltip is not copied.
                        if (subInstance != null && comboBoxDependency != null)
                        {
                            #region Dependency to Products

                            if (value == InstallationActionStateEnum.Install)
                            {
                                switch ((InstallationActionStateEnum)comboBoxDependency.SelectedIndex)
                                {
                                    // A dependency still at DoNotInstall is forced only when it is
                                    // the first instance of its product set, where CompareTo
                                    // returns 0; later instances stay unchanged.
                                    case InstallationActionStateEnum.DoNotInstall when
                                        subInstance.CompareTo(subInstance.Parent.DsProductSetInstances.First()) == 0:
                                        comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                        subInstance.UiActionState = InstallationActionStateEnum.Required;
                                        // Each forced case keeps the state it replaced in
                                        // UiActionHiddenState, so the DoNotInstall branch below
                                        // can restore it.
                                        subInstance.UiActionHiddenState = InstallationActionStateEnum.DoNotInstall;
                                        comboBoxDependency.IsEnabled = false;
                                        break;
                                    case InstallationActionStateEnum.Install:
                                        comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                        subInstance.UiActionState = InstallationActionStateEnum.Required;
                                        subInstance.UiActionHiddenState = InstallationActionStateEnum.Install;
                                        comboBoxDependency.IsEnabled = false;
                                        break;
                                    case InstallationActionStateEnum.Leave:
                                        comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                        subInstance.UiActionState = InstallationActionStateEnum.Required;
                                        subInstance.UiActionHiddenState = InstallationActionStateEnum.Leave;
                                        comboBoxDependency.IsEnabled = false;
                                        break;
                                    case InstallationActionStateEnum.Required:
                                        // Passing through -1 makes the ComboBox register a real
                                        // selection change although the index ends where it
                                        // started, so selection-change handling runs again.
                                        comboBoxDependency.SelectedIndex = -1;
                                        comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                        break;
                                    case InstallationActionStateEnum.Remove:
                                        // Shown at most once while mbrStay is None; later
                                        // dependencies and later clicks reuse the cached answer.
                                        if (mbrStay == System.Windows.MessageBoxResult.None)
                                        {
                                            mbrStay = DsModernDialog.ShowMessage(
                                                string.Format(Resources.required_products_marked_for_delete_stay_installed,
                                                DialogConnector.Obj.ItemNameSingular.ToLower()),
                                                Resources.Confirm_to_proceed, MessageBoxButton.YesNo);
                                        }

                                        // Only a No converts the removal into Required with Remove
                                        // saved as hidden state; a Yes leaves the dependency as it
                                        // is.
                                        if (mbrStay == System.Windows.MessageBoxResult.No)
                                        {
                                            comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                            subInstance.UiActionState = InstallationActionStateEnum.Required;
                                            subInstance.UiActionHiddenState = InstallationActionStateEnum.Remove;
                                            comboBoxDependency.IsEnabled = false;
                                        }
                                      

                                        break;
                                    case InstallationActionStateEnum.ProductIncomplete:
                                    case InstallationActionStateEnum.Suggested:
                                        // If the clicked entry's combo box is at DoNotInstall,
                                        // this dependency is left alone. Otherwise the user is
                                        // asked again for each such dependency, since this answer
                                        // is not cached.
                                        if (comboBox.SelectedIndex == (int)InstallationActionStateEnum.DoNotInstall)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            mbrDisDep = DsModernDialog.ShowMessage(
                                                $"{string.Format(Resources.May_not_be_installed_completely, DialogConnector.Obj.ItemNameSingular.ToLower(), subInstance.UiName, currentInstance.UiName)}",
                                                Resources.Decide_to_proceed, MessageBoxButton.YesNo);
                                        }

                                        // A No reverts the clicked product itself to DoNotInstall
                                        // and stops the loop; a Yes leaves both entries as they
                                        // are.
                                        if (mbrDisDep == System.Windows.MessageBoxResult.No)
                                        {
                                            comboBox.SelectedIndex = (int)InstallationActionStateEnum.DoNotInstall;
                                            currentInstance.UiActionState = InstallationActionStateEnum.DoNotInstall;
                                            currentInstance.UiActionHiddenState = InstallationActionStateEnum.DoNotInstall;
                                            switchAllClicked = true;
                                        }

                                        break;
                                }
                            }

                            else
                            {
                                // Any value other than Install first re-applies Required to a
                                // dependency already showing it, using the same -1 step.
                                if (comboBoxDependency.SelectedIndex == (int)InstallationActionStateEnum.Required)
                                {
                                    comboBoxDependency.SelectedIndex = -1;
                                    comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Required;
                                }

                                var hasProductSetDependency =
                                    DialogConnector.Obj.HasProductSetDependencyInstall(subInstance.Parent.UniqueProductSetName);

                                // Only DoNotInstall restores the dependency, and only when
                                // HasProductSetDependencyInstall is false for its product set.
                                // Remove, Leave or Configure choices leave a forced dependency
                                // Required and disabled.
                                if (!hasProductSetDependency && value == InstallationActionStateEnum.DoNotInstall)
                                {
                                    // change comboBox to what it has been before a switch to DoNotInstall was performed
                                    if (comboBoxDependency.SelectedIndex == (int)InstallationActionStateEnum.Required)
                                    {
                                        // With a load file given outside unattended mode, the
                                        // saved state is overwritten, so the dependency falls back
                                        // to DoNotInstall instead of its earlier state.
                                        if (!string.IsNullOrEmpty(MsCmdLineStates.LoadFileName) && !MsCmdLineStates.Unattended)
                                        {
                                            subInstance.UiActionHiddenState = InstallationActionStateEnum.DoNotInstall;
                                        }

                                        // A saved Install is restored and cleared. Any other saved
                                        // state is restored but kept. With nothing saved, the
                                        // dependency stays Required.
                                        if (subInstance.UiActionHiddenState == InstallationActionStateEnum.Install)
                                        {
                                            comboBoxDependency.SelectedIndex = (int)InstallationActionStateEnum.Install;
                                            subInstance.UiActionState = InstallationActionStateEnum.Install;
                                            subInstance.UiActionHiddenState = null;
                                        }
                                        else
                                        {
                                            if (subInstance.UiActionHiddenState != null)
                                            {
                                                comboBoxDependency.SelectedIndex = (int)subInstance.UiActionHiddenState;
                                                subInstance.UiActionState = (InstallationActionStateEnum)subInstance.UiActionHiddenState;
                                            }
                                        }
                                    }

                                    // Re-enabled unless the combo box holds one of the two locked
                                    // states.
                                    if (comboBoxDependency.SelectedIndex != (int)InstallationActionStateEnum.LockedManufacturer && comboBoxDependency.SelectedIndex != (int)InstallationActionStateEnum.Lockeddisabled)
                                    {
                                        comboBoxDependency.IsEnabled = true;
                                    }
                                }

                                // Reset for each dependency handled here, so the next Install
                                // click shows the stay-installed prompt again.
                                mbrStay = System.Windows.MessageBoxResult.None;
                            }
                            #endregion

                            // Copies the dependency entry's current tooltip onto its instance in
                            // both branches.
                            subInstance.UiToolTip = currentChild.ToolTip;
                        }
                    }

                    if (switchAllClicked)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Propagates the master entry's choice to related entries by comparing their Uid strings
        /// in three separate ways.
        /// </summary>
        private void SetInstances(ToggleButton btnMaster)
        {
            var comboBoxMaster = btnMaster.GetChild<ComboBox>();
            for (var i = 0; i < _listContainer.Children.Count; i++)
            {
                var childToggleButton = (ToggleButton)_listContainer.Children[i];
                var comboBoxSub = childToggleButton.GetChild<ComboBox>();

                // Entries whose Uids are equal once every underscore is removed get the master's
                // index; the master matches itself and is unchanged.
                if (btnMaster.Uid.Replace("_", string.Empty) == childToggleButton.Uid.Replace("_", string.Empty))
                {
                    comboBoxSub.SelectedIndex = comboBoxMaster.SelectedIndex;

                }

                // For a master containing "__" set to Remove, a child matches when its Uid minus
                // the last character equals the master's Uid minus the first. For example, master
                // "__ab" gives "_ab", which matches child "_abc".
                if (btnMaster.Uid.Contains("__") && comboBoxMaster.SelectedIndex == (int)InstallationActionStateEnum.Remove)
                {
                    string masterUidPart = btnMaster.Uid.Substring(1, btnMaster.Uid.Length - 1);
                    string childUidPart = childToggleButton.Uid.Substring(0, childToggleButton.Uid.Length - 1);

                    if (masterUidPart == childUidPart)
                    {
                        // The two checks run in sequence, but DoNotInstall set by the first is not
                        // Leave, so a child changes at most once.
                        if (comboBoxSub.SelectedIndex == (int)InstallationActionStateEnum.Install)
                        {
                            comboBoxSub.SelectedIndex = (int)InstallationActionStateEnum.DoNotInstall;
                        }
                        if (comboBoxSub.SelectedIndex == (int)InstallationActionStateEnum.Leave)
                        {
                            comboBoxSub.SelectedIndex = (int)InstallationActionStateEnum.Remove;
                        }
                    }
                }
                // For a master without "__" set to Install, the trimming is mirrored. Only
                // children whose Uid contains "__" and that are not Required switch to Install.
                if (!btnMaster.Uid.Contains("__") && comboBoxMaster.SelectedIndex == (int)InstallationActionStateEnum.Install)
                {
                    string masterUidPart = btnMaster.Uid.Substring(0, btnMaster.Uid.Length - 1);
                    string childUidPart = childToggleButton.Uid.Substring(1, childToggleButton.Uid.Length - 1);

                    if (childToggleButton.Uid.Contains("__") && masterUidPart == childUidPart && comboBoxSub.SelectedIndex != (int)InstallationActionStateEnum.Required)
                    {
                        comboBoxSub.SelectedIndex = (int)InstallationActionStateEnum.Install;
                    }
                }
            }
        }


        /// <summary>
        /// Works on Product.Obj.ProductSetContainer, not _listContainer, and being static it needs
        /// no command instance. It unchecks every entry, checks the given one or the first, shows
        /// its product set details, then updates the select-all button from the enabled combo
        /// boxes.
        /// </summary>
        public static void SetDetails(ToggleButton toggleButton = null)
        {
            if (Product.Obj.ProductSetContainer.Children.Count < 1)
            {
                return;
            }

            if (toggleButton == null)
            {
                toggleButton =
                    (ToggleButton)Product.Obj.ProductSetContainer.Children[0];
            }

            var enabledComboBoxes = new List<ComboBox>();

            foreach (var toggle in Product.Obj.ProductSetContainer.Children)
            {
                var tb = (ToggleButton)toggle;
                tb.IsChecked = false;

                var combobox = tb.GetChild<ComboBox>();
                if (combobox != null && combobox.IsEnabled)
                {
                    enabledComboBoxes.Add(combobox);
                }
            }

            toggleButton.IsChecked = true;
            var instance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);
            Product.SetProductSetDetails(instance.Parent, null);
            var pvm = (ProductsViewModel)Product.Obj.DataContext;

            // With every combo box disabled, the select-all button is left as it is.
            if (!enabledComboBoxes.Any())
            {
                return;
            }

            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:

                    // In an Install run, all enabled boxes at -1 or all at 0 offer select-all, and
                    // all at 1 offer select-none. Any mix, such as indexes 1, 1 and 0, leaves the
                    // button's text, tooltip and enabled state unchanged.
                    if (enabledComboBoxes.All(e => e.SelectedIndex == -1))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectAll, SelectAllProductSetsCommand.SelectAllTooltip);
                        return;
                    }

                    if (enabledComboBoxes.All(e => e.SelectedIndex == 1))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectNone, SelectAllProductSetsCommand.SelectNoneTooltip);
                        return;
                    }

                    if (enabledComboBoxes.All(e => e.SelectedIndex == 0))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectAll, SelectAllProductSetsCommand.SelectAllTooltip);
                        return;
                    }

                    return;

                case InstallStateEnum.Configure:

                    // Configure runs follow the same rules, with index 5 in place of 1.
                    if (enabledComboBoxes.All(e => e.SelectedIndex == -1))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectAll, SelectAllProductSetsCommand.SelectAllTooltip);
                        return;
                    }

                    if (enabledComboBoxes.All(e => e.SelectedIndex == 5))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectNone, SelectAllProductSetsCommand.SelectNoneTooltip);
                        return;
                    }

                    if (enabledComboBoxes.All(e => e.SelectedIndex == 0))
                    {
                        SetSelectAllButton(pvm, SelectAllProductSetsCommand.SelectAll, SelectAllProductSetsCommand.SelectAllTooltip);
                        return;
                    }

                    return;

                default:
                    // Activate switch all button!
                    Product.Obj.BtnSelectAll.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Writes the link text and tooltip into the view model and enables the button.
        /// </summary>
        private static void SetSelectAllButton(ProductsViewModel pvm, string buttonText, string tooltip)
        {
            pvm.__ProductSelectAllLink = buttonText;
            pvm.__ProductSelectAllTooltip = tooltip;

            Product.Obj.BtnSelectAll.IsEnabled = true;
        }

        /// <summary>
        /// This container is the only list that SetDependencies and SetInstances scan.
        /// </summary>
        public SelectProductSetDependencyCommand(StackPanel listContainer)
        {
            _listContainer = listContainer;
        }
        
    }
}
