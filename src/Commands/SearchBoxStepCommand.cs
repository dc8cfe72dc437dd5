/*
 * Steps through the search results for the text typed into the main window's search box, selecting
 * the matching product set in the product list. A new search runs when there is no cached
 * collection, when the parameter is "First", or when the text differs from the static
 * LastSearchText. Otherwise Prev and Next move within the cached SearchResultCollection. The
 * empty-search command sets that field to null, which forces the next call to search again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// define search box step command
    /// </summary>
    public class SearchBoxStepCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Cached result of the last search, reused by Prev and Next until the search text changes
        /// or the field is reset to null.
        /// </summary>
        public DsProductSetCollection SearchResultCollection;
        public static string LastSearchText; // SearchBoxStepCommand is singelton. If last search pattern is equal current searchpattern then the serach result is equal.

        public void Execute(object parameter)
        {
            var cb = MainWindow.SearchBox.GetChild<ComboBox>();
            // An empty box or the placeholder phrase counts as no search, so nothing happens.
            if ((string.IsNullOrEmpty(cb.Text)) || (cb.Text == String.Format(Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular)))
            {
                return;
            }
            //first do a new search, or get a new result collection, mybe search text changed
            if (SearchResultCollection == null || parameter.ToString() == "First" || cb.Text != LastSearchText)
            {
                //search and get collection
                SearchResultCollection = DialogConnector.Obj.GetProductSetDetailsSearchResult(cb.Text);
                // After a new search the direction is forced to First, so a Prev or Next click on
                // new text starts at the first hit.
                parameter = "First";
                LastSearchText = cb.Text;
            }

            if (SearchResultCollection.Count > 0)
            {
                DsProductSet productSet;
                // Successful search terms are added once to the combo box's drop-down list.
                if (!cb.Items.Contains(cb.Text))
                {
                    cb.Items.Add(cb.Text);
                }
                // The marked number shown afterwards is the collection's Index plus the chosen
                // set's UiSearchIndex, e.g. 2 + 1 = 3. The total is the sum of UiSearchCount over
                // every set in the collection.
                switch (parameter.ToString())
                {
                    case "Prev":
                        productSet = SearchResultCollection.GetPrevious();
                        break;
                    case "Next":
                        productSet = SearchResultCollection.GetNext();
                        break;
                    case "First":
                        productSet = SearchResultCollection.GetFirst();
                        break;
                    default:
                        throw new Exception("Step command direction not defined. Set 'Prev' or 'Next' as CommandParameter!");
                }
                //get instance of current step property (1..n)
                MainWindow.SearchBoxResultMarked = SearchResultCollection.Index + productSet.UiSearchIndex;
                //count result items of every string position
                MainWindow.SearchBoxResultTotal = SearchResultCollection.Sum(e => e.UiSearchCount);
                Content.Rls.Product.SearchProductSetDetails = SearchResultCollection;

                //read product list items
                var products = (ProductsViewModel)Content.Rls.Product.Obj.DataContext;
                //select found product
                products.__SelectProductSetCommand.Execute(productSet.UiName);
            }
            else //show empty search result
            {
                //save text
                var savedText = cb.Text;
                var message = string.Format(Resources.SearchBoxStepCommand_Execute_No_search_results_found_at_term___0___, cb.Text);
                DsModernDialog.ShowMessage(message, Resources.SearchBoxStepCommand_Execute_Search_result, MessageBoxButton.OK, false);

                // With no hits, the counters go back to -1 and the stored result is cleared,
                // matching the state the empty-search command sets.
                MainWindow.SearchBoxResultMarked = -1;
                MainWindow.SearchBoxResultTotal = -1;
                Content.Rls.Product.SearchProductSetDetails = null;

                var productSet = DialogConnector.Obj.ProductSets.First();
                // In uninstall mode, unless only configuring, the first set having an instance
                // whose default action is Uninstall is shown instead; First throws if no set
                // qualifies.
                if (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall && !MsCmdLineStates.Configonly)
                {
                    productSet = DialogConnector.Obj.ProductSets.First(e => e.DsProductSetInstances.Any(i => i.UiActionDefaultState == InstallationActionStateEnum.Uninstall));
                }
                var products = (ProductsViewModel)Content.Rls.Product.Obj.DataContext;
                products.__SelectProductSetCommand.Execute(productSet.UiName);

                //restore text to show search content even if empty search content is received
                cb.Text = savedText;
            }
        }

        public SearchBoxStepCommand()
        {
        }
    }
}
