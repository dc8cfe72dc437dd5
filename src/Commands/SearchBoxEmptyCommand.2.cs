/*
 * Resets the product search. It clears the combo box selection, puts back the placeholder phrase
 * and sets both result counters to -1. When more than one candidate product set exists, it selects
 * the first one. Finally it sets the step command's SearchResultCollection to null, so the next
 * step command starts a new search.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.GUI.Base;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Commands {
    public class SearchBoxEmptyCommand : BaseCommand, ICommand {
        public void Execute(object parameter) {
            var combobox = MainWindow.SearchBox.GetChild<ComboBox>();
            combobox.SelectedIndex = -1;
            combobox.Text = String.Format(Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);

            var moduleCollection = DialogConnector.Obj.ProductSets.ToList();

            // In Repair mode the candidates are only those product sets that have at least one
            // instance whose default action state is Present.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair) {
                moduleCollection = DialogConnector.Obj.ProductSets.Where(
                    e =>
                        e.DsProductSetInstances.Any(
                            i => i.UiActionDefaultState == InstallationActionStateEnum.Present)).ToList();
            }

            // Reset selected element index
            Product.SearchProductSetDetails = null;
            // -1 in both counters marks "no active search result" for the search box display.
            MainWindow.SearchBoxResultMarked = -1;
            MainWindow.SearchBoxResultTotal = -1;

            if (moduleCollection != null) {
                // With exactly one candidate, or none, no product set is selected here.
                if (moduleCollection.Count > 1) {
                    ((ProductsViewModel)Product.Obj.DataContext).__SelectProductSetCommand.Execute(moduleCollection.First().UiName);
                }
            }

            // Reset search result object
            ((SearchBoxStepCommand)((MainWindowViewModel) MainWindow.Obj.DataContext).__SearchBoxStepCommand).SearchResultCollection = null;
        }
    }
}
