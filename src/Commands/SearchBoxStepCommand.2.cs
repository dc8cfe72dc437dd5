/*
 * Moves through the results of a product search. Empty text and the placeholder phrase are
 * ignored. The search is run again when nothing is cached, when "First" is requested or when the
 * text has changed since the last run. When there are hits, the term is added to the drop-down,
 * the position moves to the previous, next or first hit, the marked and total counters are updated
 * and that product set is selected. When there are no hits, a message is shown, the counters are
 * reset, a fallback product set is selected and the typed text is put back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Helpers;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class SearchBoxStepCommand : BaseCommand, ICommand {

        // Save the search action to navigate between elements list
        public DsProductSetCollection SearchResultCollection;
        /// <summary>
        /// Static, so the last searched text is shared by every instance of this command.
        /// </summary>
        public static string LastSearchText;
        public void Execute(object parameter) {

            var combobox = MainWindow.SearchBox.GetChild<ComboBox>();
            if (String.IsNullOrEmpty(combobox.Text) || combobox.Text == string.Format(Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular))
                return;

            if (SearchResultCollection == null || parameter.ToString() == "First" || combobox.Text != LastSearchText) {
                SearchResultCollection = DialogConnector.Obj.GetProductSetDetailsSearchResult(combobox.Text);
                // A new result set always starts at its first hit; for example, "Next" with
                // freshly changed text still selects the first match.
                parameter = "First";
                LastSearchText = combobox.Text;
            }

            if (SearchResultCollection.Count > 0) {
                // Save search string into textbox item list
                if (!combobox.Items.Contains(combobox.Text)) {
                    combobox.Items.Add(combobox.Text);
                }

                
                DsProductSet prodSet;
                // Only "Prev", "Next" and "First" are accepted; any other parameter throws.
                switch (parameter.ToString()) {
                case "Prev":
                    prodSet = SearchResultCollection.GetPrevious();
                    break;
                case "Next":
                    prodSet = SearchResultCollection.GetNext();
                    break;
                case "First":
                    prodSet = SearchResultCollection.GetFirst();
                    break;
                default:
                    throw new Exception("Step command direction not defined. Set \'Prev\' or \'Next\' as CommandParameter!");
                }


                // The marked position is the collection index plus the hit's index within its set;
                // for example, Index 2 and UiSearchIndex 1 give 3.
                MainWindow.SearchBoxResultMarked = (SearchResultCollection.Index + prodSet.UiSearchIndex);
                // The total is the sum of UiSearchCount over all matching product sets.
                MainWindow.SearchBoxResultTotal = SearchResultCollection.Sum(e => e.UiSearchCount);
                Product.SearchProductSetDetails = SearchResultCollection;

                ((ProductsViewModel)Product.Obj.DataContext).__SelectProductSetCommand.Execute(prodSet.UiName);
            }
            else {
                // The typed term is stored here and written back at the end, so the search text
                // stays in the box after the fallback product set is selected.
                String store = combobox.Text;
                DsModernDialog.ShowMessage(String.Format(Resources.SearchBoxStepCommand_Execute_No_search_results_found_at_term___0___, combobox.Text), Resources.SearchBoxStepCommand_Execute_Search_result, MessageBoxButton.OK, false);

                MainWindow.SearchBoxResultMarked = -1;
                MainWindow.SearchBoxResultTotal = -1;
                Product.SearchProductSetDetails = null;

                DsProductSet mod = DialogConnector.Obj.ProductSets.First();
                // In Repair mode outside config-only, the fallback is the first set with a Present
                // instance; First throws InvalidOperationException if no such set exists.
                if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair && !MsCmdLineStates.Configonly) {
                    mod = DialogConnector.Obj.ProductSets.First(e => e.DsProductSetInstances.Any(i => i.UiActionDefaultState == InstallationActionStateEnum.Present));
                }

                ((ProductsViewModel) Product.Obj.DataContext).__SelectProductSetCommand.Execute(mod.UiName);
                combobox.Text = store;
            }
        }
    }
}
