using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// define search box leave command
    /// </summary>
    public class SearchBoxEmptyCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Resets the box to its placeholder phrase. SearchBoxStepCommand treats that phrase like
        /// empty text and does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            //get combobox from search box
            var cb = MainWindow.SearchBox.GetChild<ComboBox>();
            //clear selection
            cb.SelectedIndex = -1;
            //reset search content
            cb.Text = String.Format(Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
            //select all DsProductSets
            var searchResult = DialogConnector.Obj.ProductSets.ToList();

            // In uninstall mode, only sets with at least one instance defaulting to Uninstall are
            // candidates for the initial product.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall) {
				//Modify the list so that it only contains DsProductSets that have at least one entry which has UiActionDefaultState = Uninstall
				searchResult = DialogConnector.Obj.ProductSets
					.Where(e => e.DsProductSetInstances
						.Any(i => i.UiActionDefaultState == InstallationActionStateEnum.Uninstall))
					.ToList();
			}

			//set simple type property
			Content.Rls.Product.SearchProductSetDetails = null;
            // -1 in both counters means there is no search result, the same value the empty-result
            // branch of SearchBoxStepCommand sets.
            MainWindow.SearchBoxResultMarked = -1;
            MainWindow.SearchBoxResultTotal = -1;

            //select first product, which means show the product, without selection
            if (searchResult != null && searchResult.Count > 1) {
				((ProductsViewModel)Content.Rls.Product.Obj.DataContext).__SelectProductSetCommand.Execute(searchResult.First().UiName);
			}
			//to disable step buttons because of empty search result
            ((SearchBoxStepCommand)((MainWindowViewModel)MainWindow.Obj.DataContext).__SearchBoxStepCommand).SearchResultCollection = null;
        }

        public SearchBoxEmptyCommand()
        {
        }
    }
}
