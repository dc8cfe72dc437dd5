/*
 * Lets the user pick one or more preselection XML files and applies the product set names they
 * list to the toggle buttons in a panel, by changing each matching button's combo box selection.
 * Execute gathers names and per-file reason texts through PreSelectionXml. If any file gives a
 * reason, the whole preselection is discarded; if no names are found, a message is shown.
 * Otherwise the distinct names go to SelectPs, which walks the panel, updates the combo selections
 * for the current run mode and reports what could not be applied in one dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Helper.PreSelection;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Load Preselected ProductSets
    /// </summary>
    public class LoadPreSelectionCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Every child of this panel is cast to ToggleButton and expected to contain a ComboBox,
        /// with no type check, so other kinds of children would make SelectPs throw.
        /// </summary>
        private readonly StackPanel _listContainer;

        /// <summary>
        /// Creates the command for the given list container
        /// </summary>
        /// <param name="listcontainer">Panel holding the product set toggle buttons</param>
        public LoadPreSelectionCommand(StackPanel listcontainer)
        {
            _listContainer = listcontainer;
        }

        /// <inheritdoc/>
        public void Execute(object parameter)
        {
            // The file dialog starts in the user's documents folder.
            var currentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var psNames = new List<string>();

            // A null result skips all loading, so the panel is left unchanged.
            var preselectionFile = new FileInfo(currentDirectory).OpenFileDialogMultiselect("PreConfiguration file (*.xml)|*.xml");
            if (preselectionFile != null)
            {
                var psps = new List<string>();
                // Passed by ref to each file's read; when it comes back non-empty, it is kept as a
                // reason that file could not be used.
                string psp = string.Empty;
                foreach (var psf in preselectionFile)
                {
                    Logger.Instance.LogTraceMessage($"Loading: <{psf}>");
                    psNames.AddRange(PreSelectionXml.GetProductSetNamesFromVeProFile(psf,DialogConnector.Obj.ReleaseMappingName, ref psp));
                    if (!string.IsNullOrEmpty(psp))
                    {
                        psps.Add(psp ?? "");
                    }
                }
                // One reason from any file discards the names from every file, including files
                // that loaded without a reason.
                if (psps.Count > 0)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected.");
                    sb.AppendLine("Reason:");
                    sb.AppendLine();
                    sb.AppendLine(string.Join("\n\n",psps.ToArray()));
                    sb.AppendLine();
                    sb.AppendLine("Preselection was discarded!");
                    Logger.Instance.LogWarningMessage(sb.ToString());
                    DsModernDialog.ShowMessageScrollable(sb.ToString(), "Preselection", MessageBoxButton.OK);
                    return;
                }
                else if(psNames.Count == 0)
                {
                    Logger.Instance.LogTraceMessage("No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected.");
                    DsModernDialog.ShowMessage("No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected.", "Preselection", MessageBoxButton.OK, false);
                    return;
                }
                // Duplicates across files are dropped; for example, files listing "A","B" and "A"
                // give ["A","B"].
                var psNamesUnique = psNames.Distinct().ToList();
                SelectPs(psNamesUnique);
            }
        }

        internal void SelectPs(List<string> psNames)
        {
            var psList = new List<DsProductSetInstance>();
            var psNamesFound = false;
            // When BtnLoad is null, nothing is selected and no message is shown.
            if (Content.Release.Product.Obj.BtnLoad != null)
            {
                Content.Release.Product.Obj.BtnLoad.IsEnabled = false; //prevent recursive calls
                var psNamesNotOnMedia = new List<string>();

                for (var i = 0; i < _listContainer.Children.Count; i++)
                {
                    var _toogleButton = (ToggleButton)_listContainer.Children[i];
                    // Tag is overwritten with the button's content text for every child, whether
                    // it matches or not.
                    _toogleButton.Tag = _toogleButton.Content.ToString();
                    var _combo = _toogleButton.GetChild<ComboBox>();
                    // The instance is found by the button's Uid, and its Parent's unique name is
                    // what gets compared with the preselection names.
                    var productSetInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(_toogleButton.Uid);
                    if (psNames.Contains(productSetInstance.Parent.UniqueProductSetName))
                    {
                        psNamesFound = true;
                        // Sets that are not on media still count as found and still go through the
                        // selection step below; their UiName is recorded once for the final
                        // message.
                        if (productSetInstance.Parent.NotOnMedia)
                        {
                            Logger.Instance.LogInfoMessage("The " + DialogConnector.Obj.ItemNameSingular.ToLower() + " with UiName <" + productSetInstance.Parent.UiName + "> (UniqueName: " + productSetInstance.Parent.UniqueProductSetName + ") can not be selected by preselection file and must be installed from other media.");
                            Logger.Instance.LogInfoMessage("After installing all " + DialogConnector.Obj.ItemNamePlural.ToLower() + " from this media, start maintenance setup with next media.");
                            if (!psNamesNotOnMedia.Contains(productSetInstance.Parent.UiName))
                            {
                                psNamesNotOnMedia.Add(productSetInstance.Parent.UiName);
                            }
                        }

                        // Combos already at index 6 or 7, or sets with a lock message, keep their
                        // current selection. Only those at index 6 that are on media are collected
                        // in psList for the lock report.
                        if (_combo.SelectedIndex == 6 || _combo.SelectedIndex == 7 || !string.IsNullOrEmpty(productSetInstance.Parent.UiProdSetLockMessage))
                        {
                            if (!productSetInstance.Parent.NotOnMedia && _combo.SelectedIndex == 6)
                            {
                                psList.Add(productSetInstance);
                            }
                            continue;
                        }
                        else
                        {
                            // Install sets index 1 and Maintenance sets index 5, unless the combo
                            // is already at 3. Update uses UiActionDefaultState as the index, and
                            // any other mode sets 0. For example, in Maintenance a combo at index
                            // 2 becomes 5, while one at 3 stays at 3.
                            switch (DialogConnector.Obj.RunMode)
                            {
                                case InstallStateEnum.Install:
                                    if (_combo.SelectedIndex == 3)
                                    {
                                        continue;
                                    }
                                    // Setting SelectedIndex raises the combo's SelectionChanged
                                    // event, so a command attached through
                                    // SelectionChangedBehaviour runs for each change unless its
                                    // IsDisabled flag is set.
                                    _combo.SelectedIndex = 1;
                                    break;
                                case InstallStateEnum.Maintenance:
                                    if (_combo.SelectedIndex == 3)
                                    {
                                        continue;
                                    }
                                    _combo.SelectedIndex = 5;
                                    break;
                                case InstallStateEnum.Update:
                                    _combo.SelectedIndex = (int)productSetInstance.UiActionDefaultState;
                                    break;
                                default:
                                    _combo.SelectedIndex = 0;
                                    break;
                            }
                        }
                    }
                }

                // Collects the not-on-media and locked-set sections. When nothing matched, psList
                // is also empty, so only the no-match dialog appears.
                var message = string.Empty;
                if (!psNamesFound)
                {
                    Logger.Instance.LogInfoMessage("No matching " + DialogConnector.Obj.ItemNamePlural.ToLower() + " in preselection file(s)");
                    DsModernDialog.ShowMessage("No matching " + DialogConnector.Obj.ItemNamePlural.ToLower() + " in preselection file(s)", "Preselection", MessageBoxButton.OK, false);
                }
                else if (psNamesNotOnMedia.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("The following " + DialogConnector.Obj.ItemNamePlural.ToLower() + " can not be selected by preselection file because they are not on current installation media:");
                    foreach (string str in psNamesNotOnMedia)
                    {
                        sb.AppendLine(str);
                    }
                    sb.AppendLine();
                    sb.AppendLine("After installing all " + DialogConnector.Obj.ItemNamePlural.ToLower() + " from this media, start maintenance setup with next media.");
                    sb.AppendLine();
                    message = sb.ToString();
                }
                if (psList.Count > 0)
                {
                    var sbinner = new StringBuilder();
                    foreach (var ps in psList)
                    {
                        // The resource format is filled with the item name, UiName, unique name
                        // and lock message, in that order.
                        sbinner.AppendLine(string.Format(Resources.LoadPreSelectionCommand_SelectPs_, DialogConnector.Obj.ItemNameSingular.ToLower(), ps.Parent.UiName, ps.Parent.UniqueProductSetName, ps.Parent.UiProdSetLockMessage));
                    }
                    sbinner.AppendLine();
                    message += sbinner.ToString();
                }
                // A single scrollable dialog, ending with a pointer to the log files, is shown
                // only when at least one section has text.
                if (string.IsNullOrEmpty(message) == false)
                {
                    message = message + "\n" + Resources.LoadPreSelectionCommand_SelectPs_See_log_files_for_details_;
                    Logger.Instance.LogInfoMessage(message);
                    DsModernDialog.ShowMessageScrollable(message, "Preselection", MessageBoxButton.OK);
                }

                // Re-enabled only after the loop and the reporting have completed.
                Content.Release.Product.Obj.BtnLoad.IsEnabled = true;
            }
        }
    }
}
