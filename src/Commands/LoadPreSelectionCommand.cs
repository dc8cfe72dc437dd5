/*
 * Lets the user pick one or more preselection XML files and applies the product set names read
 * from them to the rows of a list of toggle buttons. Execute gathers names and per-file reasons
 * from every chosen file and shows one message if there is any reason or no names at all.
 * Otherwise it passes the de-duplicated names to SelectPs. SelectPs walks each toggle button in
 * the container and looks up its instance by the button's Uid. For each instance whose product set
 * is named, it changes the row's action combo box according to the current run mode. It then
 * reports product sets that are not on the media or are locked in a single dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Content.Rls;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Helper.PreSelection;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Loads prefavourite file.
    /// </summary>
    public class LoadPreSelectionCommand : BaseCommand, ICommand
    {
        #region Properties

        /// <summary>
        /// Panel whose children are all expected to be toggle buttons, one per product set
        /// instance, each holding an action combo box; set once by the constructor and read by
        /// SelectPs.
        /// </summary>
        private readonly StackPanel _listContainer;
        #endregion

        #region Methods

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // The user's personal documents folder is where the file dialog starts; it is wrapped
            // in a FileInfo only because the dialog helper is an extension on that type.
            var dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var productSetNames = new List<string>();
            var fileInfo = new FileInfo(dirPath);

            // A null result leaves everything unchanged and shows no message.
            var filenames = fileInfo.OpenFileDialogMultiselect("PreConfiguration file (*.xml)|*.xml");
            if (filenames != null)
            {
                var reasons = new List<string>();
                var reason = string.Empty;
                foreach (var filename in filenames)
                {
                    Logger.Instance.LogTraceMessage("Loading: <" + filename + ">");
                    // Names from all chosen files are appended to one list, so the same product
                    // set listed in two files appears twice here and is only reduced later by
                    // Distinct.
                    productSetNames.AddRange(PreSelectionXml.GetProductSetNamesFromVeProFile(filename, DialogConnector.Obj.ReleaseMappingName, ref reason));
                    // A non-empty reason from the parser is kept for the summary message, and an
                    // empty one is ignored.
                    if( !string.IsNullOrEmpty( reason ) )
                    {
                        reasons.Add( reason ?? "" );
                    }
                }
                // Any collected reason discards the whole preselection, even if other files
                // produced usable names, and the reasons are joined with blank lines between them.
                if( reasons.Count > 0 )
                {
                    var sb = new System.Text.StringBuilder();
                    sb.AppendLine( "No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected." );
                    sb.AppendLine( "Reason:" );
                    sb.AppendLine();
                    sb.AppendLine( string.Join( "\n\n", reasons.ToArray() ) );
                    sb.AppendLine();
                    sb.AppendLine( "Preselection was discarded!" );
                    Logger.Instance.LogWarningMessage( sb.ToString() );
                    DsModernDialog.ShowMessageScrollable( sb.ToString(), "Preselection");
                }
                else if (productSetNames.Count == 0)
                {
                    Logger.Instance.LogTraceMessage("No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected.");
                    DsModernDialog.ShowMessage("No " + DialogConnector.Obj.ItemNamePlural.ToLower() + " found in preselection file(s) that can be selected.", 
                        "Preselection");
                }
                else
                {
                    // Duplicates are removed first, so if two files both name set "A", SelectPs
                    // receives "A" only once.
                    SelectPs( productSetNames.Distinct().ToList() );
                }
            }
        }

        /// <summary>
        /// Product Setupwahl nach Vorladen
        /// </summary>
        /// <param name="psNames">The ps names.</param>
        internal void SelectPs(List<string> psNames)
        {
            var lockedInstances = new List<DsProductSetInstance>();

            var psPresent = false;
            // With no load button, SelectPs does nothing and shows no message. The button is
            // disabled here while the rows are changed and is enabled again at the end of this
            // block.
            if(Product.Obj.BtnLoad != null)
            {
                Product.Obj.BtnLoad.IsEnabled = false;
                var notOnMediaList = new List<string>();
                for (var i = 0; i < _listContainer.Children.Count; i++)
                {
                    // The cast throws if any child of the container is not a ToggleButton. The
                    // button's Tag is overwritten with the text of its current content on every
                    // run.
                    var toggleButton = (ToggleButton)_listContainer.Children[i];
                    toggleButton.Tag = toggleButton.Content.ToString();
                    var actionCombo = toggleButton.GetChild<ComboBox>();
                    // The button's Uid is the key that links the UI row to its product set
                    // instance and its parent product set.
                    var instance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);

                    // Only rows whose parent's unique name appears in the preselection are
                    // touched, and all other rows keep their current action.
                    if (psNames.Contains(instance.Parent.UniqueProductSetName))
                    {
                        psPresent = true;
                        if (instance.Parent.NotOnMedia)
                        {
                            Logger.Instance.LogInfoMessage("The " + DialogConnector.Obj.ItemNameSingular.ToLower() + " with UiName <" + instance.Parent.UiName +
                                                            "> (UniqueName: " + instance.Parent.UniqueProductSetName +
                                                            ") can not be selected by preselection file and must be installed from other media.");

                            Logger.Instance.LogInfoMessage("After installing all " + DialogConnector.Obj.ItemNamePlural.ToLower() + " from this media, start maintenance setup with next media.");

                            // A set with several instances is listed once in the later message,
                            // because its UiName is added only if it is not already there.
                            if (!notOnMediaList.Contains(instance.Parent.UiName)) notOnMediaList.Add(instance.Parent.UiName);
                        }

                        // Rows whose combo is at index 6 or 7, or whose parent has a lock message,
                        // keep their action unchanged. Among these, only an instance that is on
                        // the media with index 6 is reported as locked; a not-on-media row is
                        // reported only in the not-on-media list.
                        if (actionCombo.SelectedIndex == 6 || actionCombo.SelectedIndex == 7 || !string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                        {
                            if (instance.Parent.NotOnMedia == false && actionCombo.SelectedIndex == 6)
                            {
                                lockedInstances.Add(instance);
                            }
                        }
                        else
                        {
                            // The new action depends on the run mode. In Install mode the combo
                            // becomes index 1, and in Repair mode index 5, unless it is already at
                            // index 3, which is left alone. Any other mode except Update resets it
                            // to index 0. For example, in Install mode a row at index 0 with no
                            // lock message moves to index 1.
                            switch (DialogConnector.Obj.RunMode)
                            {
                                case InstallStateEnum.Install:
                                    if (actionCombo.SelectedIndex == 3)
                                        break;

                                    actionCombo.SelectedIndex = 1;
                                    break;
                                case InstallStateEnum.Repair:
                                    if (actionCombo.SelectedIndex == 3)
                                        break;

                                    actionCombo.SelectedIndex = 5;
                                    break;
                                case InstallStateEnum.Update:
                                    // In Update mode the row returns to the instance's default
                                    // action state, so the combo's item order must match the
                                    // numeric values of that enum.
                                    actionCombo.SelectedIndex = (int)instance.UiActionDefaultState;
                                    break;
                                default:
                                    actionCombo.SelectedIndex = 0;
                                    break;
                            }
                        }
                    }
                }

                var errortext = string.Empty;

                // When nothing matched, lockedInstances is also empty, so this is the only dialog shown.
                if (psPresent == false)
                {
                    Logger.Instance.LogInfoMessage("No matching " + DialogConnector.Obj.ItemNamePlural.ToLower() + " in preselection file(s)");
                    DsModernDialog.ShowMessage("No matching " + DialogConnector.Obj.ItemNamePlural.ToLower() + " in preselection file(s)", "Preselection");
                }
                else if (notOnMediaList.Count > 0)
                {
                    var strBuilder = new System.Text.StringBuilder();
                    strBuilder.AppendLine("The following " + DialogConnector.Obj.ItemNamePlural.ToLower() + " can not be selected by preselection file because they are not on current installation media:");
                    foreach (var notOnMedia in notOnMediaList)
                        strBuilder.AppendLine(notOnMedia);
                    strBuilder.AppendLine();
                    strBuilder.AppendLine("After installing all " + DialogConnector.Obj.ItemNamePlural.ToLower() + " from this media, start maintenance setup with next media.");
                    strBuilder.AppendLine();

                    errortext = strBuilder.ToString();
                }

                // Lines for locked instances are appended after any not-on-media text. Both parts
                // then end up in one scrollable dialog rather than two.
                if (lockedInstances.Count > 0)
                {
                    var strBuilder = new System.Text.StringBuilder();
                    foreach (var product in lockedInstances)
                    {
                        strBuilder.AppendLine(string.Format(Resources.LoadPreSelectionCommand_SelectPs_, DialogConnector.Obj.ItemNameSingular.ToLower(), product.Parent.UiName, product.Parent.UniqueProductSetName, product.Parent.UiProdSetLockMessage));
                    }
                    strBuilder.AppendLine();
                    errortext += strBuilder.ToString();
                }

                // The log-file hint is added only when there is something to report, so a clean
                // run shows no dialog at all.
                if (!string.IsNullOrEmpty(errortext))
                {
                    errortext = errortext + "\n" + Resources.LoadPreSelectionCommand_SelectPs_See_log_files_for_details_;
                    Logger.Instance.LogInfoMessage(errortext);
                    DsModernDialog.ShowMessageScrollable(errortext,
                                                "Preselection");
                }

                // Re-enabled only on this path; SelectPs never disabled the button when it was
                // null.
                Product.Obj.BtnLoad.IsEnabled = true;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadPreSelectionCommand"/> class.
        /// </summary>
        public LoadPreSelectionCommand(StackPanel listcontainer)
        {
            // The container is kept by reference, so SelectPs always sees the rows that are
            // present at the time it runs.
            _listContainer = listcontainer;
        }
        #endregion
    }
}
