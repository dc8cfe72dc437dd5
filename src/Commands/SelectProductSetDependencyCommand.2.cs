/*
 * Handles a user's change to the action combo box of one product-set button in a list. It turns
 * the chosen item text into an InstallationActionStateEnum and first applies run-mode and
 * default-state overrides; each override only moves the combo box and returns. Otherwise it stores
 * the state on the product-set instance, updates the button tooltip and cascades the change. The
 * cascade goes to sibling instances, to dependent product sets and their combo boxes, to the
 * details pane and select-all link, and to the disk-space figures. The two MessageBoxResult fields
 * carry dialog answers between calls, so one command object remembers whether the user has already
 * been asked.
 */
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Pages;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;
using System.Windows.Controls.Primitives;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    public class SelectProductSetDependencyCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Panel whose ToggleButton children are scanned by SetDependencies and SetInstances; each
        /// child is expected to contain a ComboBox.
        /// </summary>
        private readonly StackPanel _listContainer;
        /// <summary>
        /// Answer to the "stay installed" question. While it is None, the question is shown again;
        /// once answered, the answer is reused for later dependencies until SetDependencies resets
        /// it on a non-Selected change.
        /// </summary>
        private MessageBoxResult mbrStay;
        /// <summary>
        /// Last answer to the "may not be installed completely" warning; it keeps its value across
        /// calls and is read in Execute to decide the select-all button state.
        /// </summary>
        private MessageBoxResult mbrDisDep;

        public SelectProductSetDependencyCommand(StackPanel listcontainer)
        {
            _listContainer = listcontainer;
        }

        public void Execute(object parameter)
        {
            //! #4928/#4975
            DialogConnector.Obj.UseRecordedDataProductSetSelection = false;

            var btnSender = (ToggleButton)parameter;
            // The combo box inside the clicked button holds the action the user just picked.
            var cmbBoX = btnSender?.GetChild<ComboBox>();
            // The selected item's content is a UI element whose TextBlock carries the display
            // text, such as "Update Derived Install"; that text, not the index, is what gets
            // mapped to the enum.
            var text = ((UIElement)((ComboBoxItem)cmbBoX.SelectedItem).Content).GetChild<TextBlock>().Text;
            // The button's Uid is the key that links the UI row to its product-set instance data.
            var productSetInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(btnSender.Uid);

            Logger.Instance.LogTraceMessage(
                $"Item selection: '{productSetInstance.UiName}' UiActionState before click: '{productSetInstance.UiActionState}'");

            // The override blocks below only move the combo box and return early, so UiActionState
            // is not written in this call for those cases.
            var idx = SelectedItemToEnum(text);
            // An installed set cannot simply be set to Nothing; the selection is pushed to
            // UpdateDerivedInstall instead.
            if (productSetInstance.UiActionState == InstallationActionStateEnum.Installed &&
                idx == InstallationActionStateEnum.Nothing)
            {
                idx = InstallationActionStateEnum.UpdateDerivedInstall;
                cmbBoX.SelectedIndex = (int)idx;
                Logger.Instance.LogTraceMessage(
                    $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                return;
            }

            // In a configuration-only uninstall, selecting a set is turned into the deactivated
            // update state.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.UnInstall &&
                MsCmdLineStates.Configonly &&
                idx == InstallationActionStateEnum.Selected)
            {
                idx = InstallationActionStateEnum.UpdateDerivedInstallDeactivated;
                cmbBoX.SelectedIndex = (int)idx;
                Logger.Instance.LogTraceMessage(
                    $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                return;
            }

            // Sets whose default is UpdateDerivedInstall get mode-specific replacements: Selected
            // becomes UpdateDerivedInstall in Modify mode or UpdateDerivedInstallDeactivated in
            // UnInstall mode. Nothing becomes Installed in Modify mode.
            if (productSetInstance.UiActionDefaultState == InstallationActionStateEnum.UpdateDerivedInstall)
            {
                if (idx == InstallationActionStateEnum.Selected)
                {
                    if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                    {
                        idx = InstallationActionStateEnum.UpdateDerivedInstall;
                        cmbBoX.SelectedIndex = (int)idx;
                        Logger.Instance.LogTraceMessage(
                            $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                        return;
                    }

                    if (DialogConnector.Obj.RunMode == InstallStateEnum.UnInstall)
                    {
                        idx = InstallationActionStateEnum.UpdateDerivedInstallDeactivated;
                        cmbBoX.SelectedIndex = (int)idx;
                        Logger.Instance.LogTraceMessage(
                            $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                        return;
                    }
                }

                if (idx == InstallationActionStateEnum.Nothing &&
                    DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                {
                    idx = InstallationActionStateEnum.Installed;
                    cmbBoX.SelectedIndex = (int)idx;
                    Logger.Instance.LogTraceMessage(
                        $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                    return;
                }
            }
            else
            {
                // For a set installed by default, choosing Nothing during Modify is turned back
                // into Installed.
                if (productSetInstance.UiActionDefaultState == InstallationActionStateEnum.Installed
                    && DialogConnector.Obj.RunMode == InstallStateEnum.Modify &&
                    idx == InstallationActionStateEnum.Nothing)
                {
                    idx = InstallationActionStateEnum.Installed;
                    cmbBoX.SelectedIndex = (int)idx;
                    Logger.Instance.LogTraceMessage(
                        $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");
                    return;
                }
            }

            // Only reached when no override applied; from here on the new state is committed and
            // propagated.
            productSetInstance.UiActionState = idx;
            Logger.Instance.LogTraceMessage(
                $"Item selection: '{productSetInstance.UiName}' UiActionState after click : '{idx}'");

            Product.SetTooltip(btnSender, idx, null);

            // A NotAvailable choice skips the cascade, the select-all update and the disk-space
            // refresh.
            if (idx != InstallationActionStateEnum.NotAvailable)
            {
                // Multi-instance sets first copy the selection to matching instance buttons.
                if (productSetInstance.Parent.MultiInstance == true) SetInstances(btnSender);

                SetDependencies(btnSender, idx);
                SetDetails(btnSender);

                // If the user declined either dependency dialog, the select-all button stays
                // enabled only when its caption is "revert".
                if (mbrDisDep == MessageBoxResult.No || mbrStay == MessageBoxResult.No)
                {
                    Product.Obj.BtnSelectAll.IsEnabled = Product.Obj.BtnSelectAll.Content.ToString() == "revert";
                }

                // Disk-space figures are recomputed for every mode except uninstall.
                if (DialogConfiguration.DialogConnector.Obj.RunMode != InstallStateEnum.UnInstall)
                {
                    Release.SetDiskSpaceItems(DialogConfiguration.DialogConnector.Obj.GetDiskSpace());
                }
            }
        }

        /// <summary>
        /// Walks every button in the list and adjusts those whose Uid contains a UiIdent from the
        /// clicked set's dependency list. On Selected, each dependency is locked as NotAvailable
        /// and its previous state is kept in UiActionHiddenState. On any other value, the hidden
        /// state is restored when nothing else needs the dependency. A declined warning can undo
        /// the clicked selection and stop the walk.
        /// </summary>
        private void SetDependencies(ToggleButton toggleButton, InstallationActionStateEnum value)
        {
            if (toggleButton == null) return;
            // The button's "TxtContent" text is matched against product-set UiNames as part of the
            // dependency condition.
            var txtContent = toggleButton.FindChild<TextBlock>("TxtContent");
            var cmbBoX = toggleButton.GetChild<ComboBox>();
            var productSetInstance =
                DialogConfiguration.DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);
            for (var i = 0; i < _listContainer.Children.Count; i++)
            {
                // Set when the user declines the incomplete-install warning, so the loop stops
                // after the current button.
                var mustToExit = false;
                var btn = (ToggleButton)_listContainer.Children[i];
                // Both conditions must hold: the text must name a known product set, and this list
                // button must belong to one of the parent set's dependencies.
                if (DialogConnector.Obj.ProductSets.Any(e => e.UiName == txtContent.Text)
                    && DialogConnector.Obj.GetProductSetDependency(productSetInstance.Parent.UniqueProductSetName)
                        .Any(e => btn.Uid.Contains(e.UiIdent)))
                {
                    var nProductSetInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(btn.Uid);
                    if (nProductSetInstance != null)
                    {
                        var nCmbBoX = btn.GetChild<ComboBox>();
                        if (nCmbBoX != null)
                        {
                            // The dependency's current combo index is read as an enum, which
                            // relies on the combo items being in enum order.
                            if (value == InstallationActionStateEnum.Selected)
                            {
                                switch ((InstallationActionStateEnum)nCmbBoX.SelectedIndex)
                                {
                                    case InstallationActionStateEnum.Nothing:
                                        // A dependency at Nothing is locked only when it is the
                                        // first instance of its parent; other instances at Nothing
                                        // are left untouched.
                                        if (nProductSetInstance.CompareTo(nProductSetInstance.Parent.DsProductSetInstances
                                                .First()) == 0)
                                        {
                                            nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                            nProductSetInstance.UiActionState =
                                                InstallationActionStateEnum.NotAvailable;
                                            // The hidden state records what to restore when the
                                            // dependency is no longer required.
                                            nProductSetInstance.UiActionHiddenState =
                                                InstallationActionStateEnum.Nothing;
                                            nCmbBoX.IsEnabled = false;
                                        }

                                        break;

                                    case InstallationActionStateEnum.Selected:
                                        nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                        nProductSetInstance.UiActionState =
                                            InstallationActionStateEnum.NotAvailable;
                                        nProductSetInstance.UiActionHiddenState =
                                            InstallationActionStateEnum.Selected;
                                        nCmbBoX.IsEnabled = false;
                                        break;

                                    case InstallationActionStateEnum.UpdateDerivedInstall:
                                        nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                        nProductSetInstance.UiActionState =
                                            InstallationActionStateEnum.NotAvailable;
                                        nProductSetInstance.UiActionHiddenState =
                                            InstallationActionStateEnum.UpdateDerivedInstall;
                                        nCmbBoX.IsEnabled = false;
                                        break;

                                    // Setting -1 and then NotAvailable again forces a real
                                    // selection change on a combo box that already shows
                                    // NotAvailable.
                                    case InstallationActionStateEnum.NotAvailable:
                                        nCmbBoX.SelectedIndex = -1;
                                        nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                        break;

                                    case InstallationActionStateEnum.Installed:
                                        // The question is asked only while mbrStay is None, so one
                                        // answer covers all installed dependencies until it is
                                        // reset.
                                        if (mbrStay == MessageBoxResult.None)
                                            mbrStay = DsModernDialog.ShowMessage(
                                                string.Format(Resources.required_products_marked_for_delete_stay_installed,
                                                    DialogConnector.Obj.ItemNameSingular.ToLower()),
                                                Resources.Confirm_to_proceed, MessageBoxButton.YesNo);

                                        // Answering No locks the installed dependency and
                                        // remembers Installed as its hidden state; Yes leaves it
                                        // as it is.
                                        if (mbrStay == MessageBoxResult.No)
                                        {
                                            nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                            nProductSetInstance.UiActionState =
                                                InstallationActionStateEnum.NotAvailable;
                                            nProductSetInstance.UiActionHiddenState =
                                                InstallationActionStateEnum.Installed;
                                            nCmbBoX.IsEnabled = false;
                                        }

                                        break;
                                    case InstallationActionStateEnum.Missing:
                                    case InstallationActionStateEnum.UpdateDerivedInstallActivated:
                                    {
                                        // The warning is only shown when the clicked set's own
                                        // combo box is not at Nothing.
                                        if (cmbBoX.SelectedIndex != (int)InstallationActionStateEnum.Nothing)
                                        {
                                            mbrDisDep = DsModernDialog.ShowMessage(
                                                string.Format(Resources.May_not_be_installed_completely,
                                                    DialogConnector.Obj.ItemNameSingular.ToLower(),
                                                    nProductSetInstance.UiName, productSetInstance.UiName),
                                                Resources.Decide_to_proceed,
                                                MessageBoxButton.YesNo);

                                            // Declining reverts the clicked set, not the
                                            // dependency, to Nothing and ends the loop.
                                            if (mbrDisDep == MessageBoxResult.No)
                                            {
                                                cmbBoX.SelectedIndex = (int)InstallationActionStateEnum.Nothing;
                                                productSetInstance.UiActionState =
                                                    InstallationActionStateEnum.Nothing;
                                                productSetInstance.UiActionHiddenState =
                                                    InstallationActionStateEnum.Nothing;
                                                mustToExit = true;
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Same forced reselection as in the Selected branch, applied
                                // before any restore.
                                if (nCmbBoX.SelectedIndex == (int)InstallationActionStateEnum.NotAvailable)
                                {
                                    nCmbBoX.SelectedIndex = -1;
                                    nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.NotAvailable;
                                }

                                // Restoring only happens when the choice was Nothing and no other
                                // selected set still requires this dependency.
                                if (!DialogConnector.Obj.HasProductSetDependencyInstall(nProductSetInstance
                                        .Parent.UniqueProductSetName) &&
                                    value == InstallationActionStateEnum.Nothing)
                                {
                                    if (nCmbBoX.SelectedIndex == (int)InstallationActionStateEnum.NotAvailable)
                                    {
                                        // With a load file in an interactive run, the remembered
                                        // state is discarded, so the dependency is restored as
                                        // Nothing.
                                        if (
                                            !string.IsNullOrEmpty(MsCmdLineStates.LoadFileName) &&
                                            !MsCmdLineStates.Unattended)
                                        {
                                            nProductSetInstance.UiActionHiddenState =
                                                InstallationActionStateEnum.Nothing;
                                        }

                                        // A remembered Selected is restored and then cleared to
                                        // null. Other remembered values are restored but kept in
                                        // the hidden state.
                                        if (nProductSetInstance.UiActionHiddenState ==
                                            InstallationActionStateEnum.Selected)
                                        {
                                            nCmbBoX.SelectedIndex = (int)InstallationActionStateEnum.Selected;
                                            nProductSetInstance.UiActionState =
                                                InstallationActionStateEnum.Selected;
                                            nProductSetInstance.UiActionHiddenState = null;
                                        }
                                        else if (nProductSetInstance.UiActionHiddenState.HasValue)
                                        {
                                            nCmbBoX.SelectedIndex =
                                                (int)nProductSetInstance.UiActionHiddenState.Value;
                                            nProductSetInstance.UiActionState =
                                                nProductSetInstance.UiActionHiddenState.Value;
                                        }
                                    }

                                    // Missing and UpdateDerivedInstallActivated entries stay
                                    // disabled; every other dependency becomes editable again.
                                    if (nCmbBoX.SelectedIndex !=
                                        (int)InstallationActionStateEnum.UpdateDerivedInstallActivated &&
                                        nCmbBoX.SelectedIndex !=
                                        (int)InstallationActionStateEnum.Missing)
                                    {
                                        nCmbBoX.IsEnabled = true;
                                    }
                                }

                                // Any non-Selected change resets the cached answer, so the next
                                // Selected change asks the stay-installed question again.
                                mbrStay = MessageBoxResult.None;
                            }

                            // The dependency instance copies the tooltip currently shown on its
                            // button.
                            nProductSetInstance.UiToolTip = btn.ToolTip;
                        }
                    }
                }

                if (mustToExit)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Propagates the master button's combo index to related instance buttons by comparing
        /// Uids. Example trace: master "x__B" drops its first character to give "__B", and button
        /// "__By" drops its last character to give "__B", so they match in the second rule.
        /// </summary>
        private void SetInstances(ToggleButton btnMaster)
        {
            var cmbBoxMster = btnMaster.GetChild<ComboBox>();
            for (var i = 0; i < _listContainer.Children.Count; i++)
            {
                var btn = (ToggleButton)_listContainer.Children[i];
                var cmbBoX = btn.GetChild<ComboBox>();
                // Uids that are equal once all underscores are removed are treated as the same
                // set, and the master's index is copied to that button.
                if (btnMaster.Uid.Replace("_", string.Empty) == btn.Uid.Replace("_", string.Empty))
                {
                    cmbBoX.SelectedIndex = cmbBoxMster.SelectedIndex;
                }

                // When an instance whose Uid contains "__" is marked Installed, the matching
                // button drops Selected to Nothing and UpdateDerivedInstall to Installed.
                if (btnMaster.Uid.Contains("__") && cmbBoxMster.SelectedIndex == (int)InstallationActionStateEnum.Installed)
                {
                    var uid = btnMaster.Uid.Substring(1, btnMaster.Uid.Length - 1);
                    var btnUid = btn.Uid.Substring(0, btn.Uid.Length - 1);

                    if (uid == btnUid)
                    {
                        if (cmbBoX.SelectedIndex == (int)InstallationActionStateEnum.Selected)
                            cmbBoX.SelectedIndex = (int)InstallationActionStateEnum.Nothing;
                        if (cmbBoX.SelectedIndex == (int)InstallationActionStateEnum.UpdateDerivedInstall)
                            cmbBoX.SelectedIndex = (int)InstallationActionStateEnum.Installed;
                    }
                }

                // When a master without "__" is Selected, matching "__" buttons become Selected
                // unless they are NotAvailable.
                if (!btnMaster.Uid.Contains("__") &&
                    cmbBoxMster.SelectedIndex == (int)InstallationActionStateEnum.Selected)
                {
                    var uid = btnMaster.Uid.Substring(0, btnMaster.Uid.Length - 1);
                    var btnUid = btn.Uid.Substring(1, btn.Uid.Length - 1);

                    if (btn.Uid.Contains("__") && uid == btnUid)
                    {
                        if (cmbBoX.SelectedIndex != (int)InstallationActionStateEnum.NotAvailable)
                            cmbBoX.SelectedIndex = (int)InstallationActionStateEnum.Selected;
                    }
                }
            }
        }

        /// <summary>
        /// Static, and works on Product.Obj.ProductSetContainer rather than this command's list. It
        /// checks only the given button, or the first one when none is passed, and shows details
        /// for that button's parent set. It then sets the select-all link text and tooltip from the
        /// collected combo states. An empty container returns at once.
        /// </summary>
        public static void SetDetails(ToggleButton toggleButton = null)
        {
            if (Product.Obj.ProductSetContainer.Children.Count < 1) return;
            if (toggleButton == null)
                toggleButton = (ToggleButton)Product.Obj.ProductSetContainer.Children[0];

            var cbList = new System.Collections.Generic.List<ComboBox>();

            foreach (ToggleButton btn in Product.Obj.ProductSetContainer.Children)
            {
                btn.IsChecked = false;
                var cmbBoX = btn.GetChild<ComboBox>();
                // Combo boxes at Missing, UpdateDerivedInstallActivated or NotAvailable are left
                // out, so the select-all decision only considers editable rows.
                if (cmbBoX is { SelectedIndex: not (int)InstallationActionStateEnum.Missing and not (int)InstallationActionStateEnum.UpdateDerivedInstallActivated and not (int)InstallationActionStateEnum.NotAvailable })
                {
                    cbList.Add(cmbBoX);
                }
            }

            toggleButton.IsChecked = true;

            var productSetInstance =
                DialogConfiguration.DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);

            Product.SetProductSetDetails(productSetInstance.Parent);

            ProductsViewModel o = (ProductsViewModel)Product.Obj.DataContext;

            // In Install and UnInstall modes the first matching rule wins and returns. If no rule
            // matches, the button's enabled state is left unchanged. Any other mode just enables
            // it.
            switch (DialogConfiguration.DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    if (cbList.Count > 0)
                    {
                        // Every collected combo box with no selection (-1) counts as "nothing
                        // chosen", so the link offers "all".
                        if (cbList.All(e => e.SelectedIndex == -1))
                        {
                            o.__ProductSelectAllLink = "all";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Select_all_products,
                                                DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    if (cbList.Count > 0)
                    {
                        if (cbList.All(e => e.SelectedIndex == (int)InstallationActionStateEnum.Selected))
                        {
                            o.__ProductSelectAllLink = "none";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Deselect_all_products,
                                                DialogConfiguration.DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    if (cbList.Count > 0)
                    {
                        if (cbList.All(e => e.SelectedIndex == (int)InstallationActionStateEnum.Nothing))
                        {
                            o.__ProductSelectAllLink = "all";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Select_all_products,
                                                DialogConfiguration.DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    break;

                case InstallStateEnum.UnInstall:
                    if (cbList.Count > 0)
                    {
                        if (cbList.All(e => e.SelectedIndex == -1))
                        {
                            o.__ProductSelectAllLink = "all";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Select_all_products,
                                                DialogConfiguration.DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    if (cbList.Count > 0)
                    {
                        // In uninstall mode, "everything selected" means every row is at
                        // UpdateDerivedInstallDeactivated, so the link offers "none".
                        if (cbList.All(e =>
                                e.SelectedIndex == (int)InstallationActionStateEnum.UpdateDerivedInstallDeactivated))
                        {
                            o.__ProductSelectAllLink = "none";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Deselect_all_products,
                                                DialogConfiguration.DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    if (cbList.Count > 0)
                    {
                        if (cbList.All(e => e.SelectedIndex == (int)InstallationActionStateEnum.Nothing))
                        {
                            o.__ProductSelectAllLink = "all";
                            o.__ProductSelectAllTooltip = string.Format(
                                                Resources.
                                                Select_all_products,
                                                DialogConfiguration.DialogConnector.Obj.ItemNamePlural.ToLower());
                            Product.Obj.BtnSelectAll.IsEnabled = true;
                            return;
                        }
                    }

                    break;
                default:
                    Product.Obj.BtnSelectAll.IsEnabled = true;
                    break;
            }


        }

        /// <summary>
        /// Maps display text to the enum by lowercasing it, title-casing it with the current
        /// culture and removing spaces. For example, "update derived install" becomes
        /// "UpdateDerivedInstall". Enum.Parse throws if the result names no member.
        /// </summary>
        private static InstallationActionStateEnum SelectedItemToEnum(string value)
        {
            var selectedValue = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
            return (InstallationActionStateEnum)System.Enum.Parse(typeof(InstallationActionStateEnum),
                selectedValue.Replace(" ", string.Empty));
        }
    }
}
