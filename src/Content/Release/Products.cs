/*
 * Builds and drives the product set selection page of the setup dialog. The page has a column of
 * toggle buttons, one per product set plus indented buttons for single instances, and a detail
 * pane for the selected set. SetProductSetList rebuilds the buttons from
 * DialogConnector.Obj.ProductSets according to run mode and command-line states.
 * SetProductListButton ties each button's embedded combo box to the instance's UiActionState once
 * the button is loaded. Assigning SelectedProductSetUid fills the ProductsViewModel detail
 * properties through SetProductSetDetails, which can highlight the current search term, and
 * scrolls the list. The static members reach the page through the shared _obj, so a Product must
 * exist first; several of them return early when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Commands.Behaviour;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.ViewModels;


namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Products.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class Product : ContentBase, IContent
    {
#region Fields
        /// <summary>
        /// Set by the constructor to the most recently created page; every static method reads the
        /// page's controls and view model through it.
        /// </summary>
        private static Product _obj;
        /// <summary>
        /// Holds the last value assigned through SelectedProductSetUid; it stays null until the
        /// first assignment, and until then the getter falls back to the first button.
        /// </summary>
        private static string _selectedProductSetUid;
#endregion

#region Properties
        /// <summary>
        /// The current instance.
        /// </summary>
        internal static Product Obj => _obj;

        /// <summary>
        /// Property for the currently selected productset.
        /// </summary>
        internal static string SelectedProductSetUid
        {
            get
            {
                // Without a stored selection, the Uid of the first button in the container is
                // returned, or an empty string when the list is empty; _obj must already be set.
                if (_selectedProductSetUid == null)
                    return _obj.ProductSetContainer.Children.Count > 0
                        ? _obj.ProductSetContainer.Children[0].Uid
                        : string.Empty;
                return _selectedProductSetUid;
            }
            set
            {
                // The UI ident resolves to an instance, and its Parent is the product set whose
                // details and list position are shown.
                var productSet = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(value).Parent;
                SetProductSetDetails(productSet, value);
                ScrollToProductSet(productSet);
                // Stored only after SetProductSetDetails has run, because that method compares the
                // new Uid with this old value to decide whether the detail pane scrolls back to
                // the top.
                _selectedProductSetUid = value;
            }
        }

        /// <summary>
        /// Stores all product set details which should be highlighted by Ctrl + F.
        /// </summary>
        internal static DsProductSetCollection SearchProductSetDetails { get; set; }

        /// <summary>
        /// Property which toggles if all productsets are selected by default
        /// </summary>
        internal static bool ProductSetsSelectAllByDefault { private get; set; }
#endregion

#region Constructors
        /// <summary>
        /// Initializes the view and the viewmodel.
        /// </summary>
        public Product()
        {
            InitializeComponent();
            // _obj is assigned before the view model is created, so static helpers that run from
            // here on find the page.
            _obj = this;
            DataContext = new ProductsViewModel(ref ProductSetContainer);
            // After each splitter drag the column widths are checked again so the detail column
            // keeps a minimum share of the width.
            ProductSetGridSplitter.DragCompleted += OnProductSetGridSplitterResizeDragCompleted;
        }
#endregion

#region Public and Internal Methods
        /// <summary>
        /// Sets the details of the currently selected productset.
        /// </summary>
        /// <param name="set">The productset object, normally sent from the tooltip action.</param>
        internal static void SetProductSetDetails(DsProductSet set, string toSelectProductSetUid = null)
        {
            // With no page or no view model yet there is nothing to fill, so the call is ignored.
            if (_obj?.DataContext == null)
            {
                return;
            }

            var detailSet = set;

            // When the search result collection holds an entry with the same UniqueProductSetName,
            // that entry is shown instead of the passed set, so its search data such as
            // UiSearchIndex drives the highlighting.
            if (SearchProductSetDetails != null && SearchProductSetDetails.Any(e => e.UniqueProductSetName == set.UniqueProductSetName))
            {
                detailSet = SearchProductSetDetails.FirstOrDefault(e => e.UniqueProductSetName == set.UniqueProductSetName);
            }

            // A null set with no search match leaves the detail pane unchanged.
            if (detailSet == null)
            {
                return;
            }

            // UiSelected is cleared on the shown set before it is copied, so __DetailSelected is
            // false after every call.
            detailSet.UiSelected = false;
            var viewModel = (ProductsViewModel) _obj.DataContext;
            viewModel.__DetailSelected = detailSet.UiSelected;
            viewModel.__DetailName = detailSet.UiName;
            viewModel.__ItemText = DialogConnector.Obj.ItemNameSingular;
            viewModel.__DetailProductImage = detailSet.UiImagePath;

            // A lock message takes precedence over a warning message. In both cases the generic
            // installation guide hint is the detail text unless the set provides its own details.
            if (!string.IsNullOrEmpty(detailSet.UiProdSetLockMessage))
            {
                viewModel.__DetailProductSetRestrictionsVisible = Visibility.Visible;
                viewModel.__DetailProductSetRestrictionsFirstComment = detailSet.UiProdSetLockMessage;

                viewModel.__DetailProductSetRestrictionsDetails = Properties.Resources.Please_get_a_look_at_the_installation_guide;

                if (!string.IsNullOrEmpty(detailSet.UiProdSetLockMessageDetails))
                {
                    viewModel.__DetailProductSetRestrictionsDetails = detailSet.UiProdSetLockMessageDetails;
                }
            }
            else if (!string.IsNullOrEmpty(detailSet.UiProdSetWarnMessage))
            {
                viewModel.__DetailProductSetRestrictionsVisible = Visibility.Visible;
                viewModel.__DetailProductSetRestrictionsFirstComment = detailSet.UiProdSetWarnMessage;
                viewModel.__DetailProductSetRestrictionsDetails = Properties.Resources.Please_get_a_look_at_the_installation_guide;

                if (!string.IsNullOrEmpty(detailSet.UiProdSetWarnMessageDetails))
                {
                    viewModel.__DetailProductSetRestrictionsDetails = detailSet.UiProdSetWarnMessageDetails;
                }
            }
            else
            {
                // With neither message present, the restriction box is emptied and collapsed.
                viewModel.__DetailProductSetRestrictionsFirstComment = string.Empty;
                viewModel.__DetailProductSetRestrictionsDetails = string.Empty;
                viewModel.__DetailProductSetRestrictionsVisible = Visibility.Collapsed;
            }

            // Dependencies come back per instance, so the parents' UiName values are deduplicated;
            // two instances of the same set yield one name. The dependency title and text are
            // visible only when at least one name remains.
            var dependencyList = DialogConnector.Obj.GetProductSetDependency(detailSet.UniqueProductSetName)
                .Select(e => e.Parent.UiName)
                .Distinct();

            if (dependencyList.Any())
            {
                viewModel.__DetailProductDependencyList = detailSet.GetProductDependencyList(dependencyList);
                _obj.DetailProductDependencyTitle.Visibility = Visibility.Visible;
                _obj.BBCodeProductDependenciesText.Visibility = Visibility.Visible;
            }
            else
            {
                viewModel.__DetailProductDependencyList = string.Empty;
                _obj.DetailProductDependencyTitle.Visibility = Visibility.Collapsed;
                _obj.BBCodeProductDependenciesText.Visibility = Visibility.Collapsed;
            }

            // The search term and option are read from the main window's search box, and the
            // result collection from its step command; together they decide below whether
            // highlighted or plain texts are shown.
            var searchTerm = MainWindow.SearchBox.GetChild<TextBox>();
            var searchOption = MainWindow.SearchBox.GetChild<ComboBox>();
            var searchResults = ((SearchBoxStepCommand)((MainWindowViewModel)MainWindow.Obj.DataContext).__SearchBoxStepCommand).SearchResultCollection;

            var searchTexts = new[] { detailSet.UiProdSetDescription, detailSet.GetProductList(), viewModel.__DetailProductDependencyList };
            // Description, product list and dependency list are checked together. A false result
            // means the term cannot be used for highlighting, so a message naming the search
            // option text is shown and the plain branch below runs.
            var searchResult = searchTexts.TryHighlightSearchTerm(searchTerm.Text);

            if (searchResult == false)
            {
                DsModernDialog.ShowMessage(string.Format(Properties.Resources.Error_using_non_literal_character, searchOption.Text), Properties.Resources.SearchBoxStepCommand_Execute_Search_result, MessageBoxButton.OK, false);
            }

            // Highlighting happens only when the term is usable and non-empty, is not the
            // placeholder phrase, the search box is visible, results exist and the option combo
            // box holds the term as an item. Otherwise the plain texts are shown and the search
            // state is reset.
            if (searchResult && !string.IsNullOrEmpty(searchTerm.Text) && searchResults != null && searchTerm.Text != string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular) && MainWindow.SearchBox.Visibility== Visibility.Visible && searchOption.Items.Contains(searchTerm.Text))
            {
                if(string.IsNullOrEmpty(detailSet.GetProductList()))
                {
                    viewModel.__DetailProductListVisible = Visibility.Collapsed;
                }
                else
                {
                    viewModel.__DetailProductListVisible = Visibility.Visible;
                }

                // UiSearchIndex and whether this set is the selected search result are passed so
                // the helper can mark the current hit; the returned array follows the order of
                // searchTexts.
                var highlightedResult = searchTexts.HighlightSearchTerm(searchTerm.Text, detailSet.UiSearchIndex, searchResults.IsSelected(detailSet));
                if (highlightedResult.Length > 1)
                {
                    viewModel.__DetailProductDescription = highlightedResult[0];
                    viewModel.__DetailProductList = highlightedResult[1];
                    viewModel.__DetailProductDependencyList = highlightedResult[2];
                }

                // Finds the first Run inside a Span whose decorations include an underline, which
                // is taken as the marked hit. y becomes the TextBlock's offset within its visual
                // parent plus the Y of the Run's first character inside that TextBlock.
                Run highlRun = null;
                double y = 0;

                foreach (var textBlock in _obj.ProductSetDetailScrollViewer.GetAllChilds<TextBlock>())
                {
                    foreach (var inline in textBlock.Inlines)
                    {
                        if (inline is Span span)
                        {
                            foreach (var spanElem in span.Inlines)
                            {
                                if (spanElem is Run run)
                                {
                                    if (run.TextDecorations != null)
                                    {
                                        if (run.TextDecorations.Any(e => e.Location == TextDecorationLocation.Underline))
                                        {
                                            highlRun = run;
                                            y = VisualTreeHelper.GetOffset(textBlock).Y;
                                            var rect = highlRun.ContentStart.GetCharacterRect(LogicalDirection.Backward);
                                            y += rect.Y;
                                            // Leaves only the innermost loop; the two highlRun
                                            // checks below end the inline and TextBlock loops as
                                            // well.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (highlRun != null)
                        {
                            break;
                        }
                    }
                    if (highlRun != null)
                    {
                        break;
                    }
                }

                // With a hit, the Run is coloured, the detail pane scrolls to its vertical
                // position, and the product list scrolls to the set; without a hit the detail pane
                // returns to the top.
                if (highlRun != null)
                {
                    _obj.ProductSetDetailScrollViewer.ScrollToBottom();
                    highlRun.Background = Brushes.DarkOrange;
                    highlRun.Foreground = Brushes.White;
                    _obj.ProductSetDetailScrollViewer.ScrollToVerticalOffset(y);
                    ScrollToProductSet(detailSet);
                }
                else
                {
                    _obj.ProductSetDetailScrollViewer.ScrollToTop();
                }
            }
            else
            {
                // Plain branch: unhighlighted texts are shown, the product list section hides when
                // the set has no products, and the search box text goes back to the placeholder
                // phrase.
                var productList = detailSet.GetProductList();
                if (string.IsNullOrEmpty(productList))
                {
                    viewModel.__DetailProductListVisible = Visibility.Collapsed;
                }
                else
                {
                    viewModel.__DetailProductListVisible = Visibility.Visible;
                }

                viewModel.__DetailProductList = productList;
                viewModel.__DetailProductDescription = detailSet.UiProdSetDescription;
                searchTerm.Text = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
                // Setting both counters to -1 marks that no search result is current.
                MainWindow.SearchBoxResultMarked = -1;
                MainWindow.SearchBoxResultTotal = -1;

                // Only a real change of selection, compared case-insensitively with the
                // still-stored previous Uid, resets the detail scroll position. Selecting the same
                // set again, or a call without a Uid, keeps it.
                if (!string.IsNullOrEmpty(toSelectProductSetUid)
                    && !toSelectProductSetUid.Equals(_selectedProductSetUid, StringComparison.OrdinalIgnoreCase))
                {
                    _obj.ProductSetDetailScrollViewer.ScrollToTop();
                }
            }
        }

        /// <summary>
        /// Scrolls to the selected productset.
        /// </summary>
        /// <param name="set">The productset to scroll to.</param>
        internal static void ScrollToProductSet(DsProductSet set)
        {
            // Buttons are matched by their Content text against set.UiName, so the first button in
            // container order with that label is taken and the loop stops there.
            for (var i = 0; i < _obj.ProductSetContainer.Children.Count; i++)
            {
                // The cast holds because SetProductSetList adds only ToggleButtons to this
                // container.
                var button = (ToggleButton)_obj.ProductSetContainer.Children[i];

                if (button.Content.ToString() != set.UiName) continue;
                // Top-left corner of the button in the scroll viewer's coordinates, that is,
                // relative to the visible viewport.
                var position = button.TransformToVisual(_obj.ProductSetContainerScrollViewer).Transform(new Point(0, 0));

                // Scrolls only when the button is cut off above the viewport, or its bottom edge
                // plus bottom margin passes the viewport height; a fully visible button leaves the
                // list where it is.
                if (position.Y < 0 || position.Y + button.ActualHeight + button.Margin.Bottom > _obj.ProductSetContainerScrollViewer.ActualHeight)
                {
                    // The position was measured relative to the viewport, so the target is the
                    // current scroll offset plus the position.
                    var offset = _obj.ProductSetContainerScrollViewer.VerticalOffset + position.Y;
                    // For example, a VerticalOffset of 120 and a position.Y of -40 give 80, which
                    // puts the button's top at the viewport's top edge.
                    _obj.ProductSetContainerScrollViewer.ScrollToTop();
                    _obj.ProductSetContainerScrollViewer.ScrollToVerticalOffset(offset);
                }

                break;
            }
        }

        /// <summary>
        /// Sets the productset list into the content container.
        /// </summary>
        internal static void SetProductSetList()
        {
            // Without a page there is no container to fill.
            if (_obj == null)
            {
                return;
            }

            // The list is rebuilt from scratch on each call, so the existing buttons and their
            // handlers are dropped.
            _obj.ProductSetContainer.Children.Clear();
            var productSets =
                DialogConnector.Obj.ProductSets.ToList();

            // In Maintenance mode, unless Configonly is set, only sets with at least one instance
            // whose default action state is Deinstall are listed.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance && !MsCmdLineStates.Configonly)
            {
                productSets = DialogConnector.Obj.ProductSets
                    .Where(ee => ee.DsProductSetInstances
                        .Any(ff => ff.UiActionDefaultState == InstallationActionStateEnum.Deinstall)).ToList();
            }

            foreach (var productSet in productSets)
            {
                // Run modes other than Install, Modify and Maintenance produce no buttons at all.
                if (DialogConnector.Obj.RunMode != InstallStateEnum.Install
                    && DialogConnector.Obj.RunMode != InstallStateEnum.Modify
                    && DialogConnector.Obj.RunMode != InstallStateEnum.Maintenance)
                {
                    continue;
                }

                // Applies the same default-state rule as the filter above, set by set.
                if (DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance && !MsCmdLineStates.Configonly
                    && productSet.DsProductSetInstances
                        .Any(e => e.UiActionDefaultState == InstallationActionStateEnum.Deinstall) == false)
                {
                    continue;
                }

                // The first instance stands for the product set button; sets without instances get
                // no button.
                var instance = productSet.DsProductSetInstances.FirstOrDefault();
                if (instance == null)
                {
                    continue;
                }

                // instanceButton becomes true once any instance button is made for this set. It is
                // then passed as hideSelectionCheckBox, so the set's own combo box is hidden and
                // choices are made on the instance buttons.
                var instanceButton = false;
                List<ToggleButton> buttons = new List<ToggleButton>();

                // Instance buttons are built only for sets whose MultiInstance is true; null and
                // false both skip this block.
                if (productSet.MultiInstance != null && (bool)(productSet.MultiInstance == true))
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    var repairableInstancesCount =
                        productSet.DsProductSetInstances.Count(e => e.UiActionDefaultState == InstallationActionStateEnum.Deinstall);

                    // repairableInstancesCount counts instances whose default state is Deinstall.
                    // In Modify mode without the Multiinstance state, an instance in state
                    // Deinstall gets its own button when it is not instance "1" or more than one
                    // instance counts, and Configonly is off. Instance "1" alone gets no button.
                    if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                    {
                        foreach (var item in productSet.DsProductSetInstances)
                        {
                            if (!MsCmdLineStates.Multiinstance && (item.InstanceId != "1" || repairableInstancesCount > 1))
                            {
                                if (item.UiActionState != InstallationActionStateEnum.Deinstall
                                    || MsCmdLineStates.Configonly)
                                {
                                    continue;
                                }

                                instanceButton = true;
                                buttons.Add(SetProductListButton(productSet.DsProductSetInstances, item, instanceButton, false));
                                continue;
                            }

                            if (!MsCmdLineStates.Multiinstance) continue;

                            // With Multiinstance and without Configonly, instances in Deinstall or
                            // Uninstalling get buttons.
                            if (!MsCmdLineStates.Configonly
                                && (item.UiActionState == InstallationActionStateEnum.Deinstall
                                    || item.UiActionState == InstallationActionStateEnum.Uninstalling))
                            {
                                instanceButton = true;
                                buttons.Add(SetProductListButton(productSet.DsProductSetInstances, item, instanceButton, false));
                                continue;
                            }

                            // Otherwise only the first instance in neither state gets a button.
                            // For example, instances 1 and 2 in Deinstall and 3 and 4 in NoState
                            // yield buttons for 1, 2 and 3.
                            DsProductSetInstance firstInstance = productSet.DsProductSetInstances.FirstOrDefault(e =>
                                e.UiActionState != InstallationActionStateEnum.Deinstall
                                && e.UiActionState != InstallationActionStateEnum.Uninstalling);
                            if (firstInstance == null || item.InstanceId != firstInstance.InstanceId)
                            {
                                continue;
                            }

                            instanceButton = true;
                            buttons.Add(SetProductListButton(productSet.DsProductSetInstances, item, instanceButton, false));
                        }
                    }

                    // Maintenance mode considers only instances in Deinstall or Modifying, and
                    // none under Configonly. Without Multiinstance the same instance "1" and count
                    // rule as in Modify applies; with it, every such instance gets a button.
                    if (DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance)
                    {
                        foreach (var item in productSet.DsProductSetInstances)
                        {
                            if (item.UiActionState != InstallationActionStateEnum.Deinstall
                                && item.UiActionState != InstallationActionStateEnum.Modifying)
                            {
                                continue;
                            }

                            if (MsCmdLineStates.Configonly)
                            {
                                continue;
                            }

                            if (!MsCmdLineStates.Multiinstance
                                && (item.InstanceId != "1"
                                    || repairableInstancesCount > 1))
                            {
                                instanceButton = true;
                                buttons.Add(SetProductListButton(productSet.DsProductSetInstances, item, instanceButton, false));
                                continue;
                            }

                            if (!MsCmdLineStates.Multiinstance) continue;
                            instanceButton = true;
                            buttons.Add(SetProductListButton(productSet.DsProductSetInstances, item, instanceButton, false));
                        }
                    }
                }

                // The instance list of the first listed set is passed. Inside
                // SetProductListButton, only the first set's button therefore lacks the top
                // margin, starts checked and is shown in the detail pane. Each set button precedes
                // its instance buttons in the container.
                var button = SetProductListButton(productSets.First().DsProductSetInstances, instance, false, instanceButton);
                _obj.ProductSetContainer.Children.Add(button);

                foreach (var b in buttons)
                {
                    _obj.ProductSetContainer.Children.Add(b);
                }
            }

            // Automation ids follow container order, so the third button gets
            // "Products.BtnProductSet2". The combo box exists only once the button's template is
            // applied, so its id, the button id plus ".Cbx", is set in Loaded.
            for (int i = 0; i < _obj.ProductSetContainer.Children.Count; i++)
            {
                ToggleButton button = (ToggleButton)_obj.ProductSetContainer.Children[i];
                AutomationProperties.SetAutomationId(button, "Products.BtnProductSet" + i);

                button.Loaded += (sender, args) =>
                {
                    ComboBox combobox = button.GetChild<ComboBox>();
                    string parentAutomationId = AutomationProperties.GetAutomationId(button);
                    AutomationProperties.SetAutomationId(combobox, parentAutomationId + ".Cbx");
                };
            }
        }

        /// <summary>
        /// Creates a new toggle button for the given list.
        /// </summary>
        /// <param name="instance">The productset instance object.</param>
        /// <param name="instanceButton">If this a instance button or a productset button.</param>
        /// <param name="hideSelectionCheckBox">Hides selection combobox (if exists).</param>
        /// <returns>A toggle button with the provided productset.</returns>
        private static ToggleButton SetProductListButton(IEnumerable<DsProductSetInstance> instances, DsProductSetInstance instance, bool instanceButton, bool hideSelectionCheckBox)
        {
            var button = new ToggleButton();

            // Every button except the one for the first entry of instances gets a 5-unit top gap;
            // instance buttons override this margin further below.
            if (instances.First().UiIdent != instance.UiIdent)
            {
                button.Margin = new Thickness(0, 5, 0, 0);
            }

            // The template from this style supplies the ComboBox, its "Arrow" path, its
            // "PART_Popup" and the "DisabledTooltip" border looked up below.
            button.Style = Application.Current.Resources["TBtnProductSetSmall"] as Style;

            button.Loaded += (sender, args) =>
            {
                // IsDisabled stays true while this handler sets SelectedIndex in code and is
                // cleared again at its end.
                SelectionChangedBehaviour.IsDisabled = true;
                ComboBox comboBox = button.GetChild<ComboBox>();
                comboBox.FindChild<System.Windows.Shapes.Path>("Arrow").Fill = Brushes.Transparent;//Arrow
                if (hideSelectionCheckBox)
                {
                    // Hidden rather than Collapsed keeps the combo box's space in the layout.
                    comboBox.Visibility = Visibility.Hidden;
                }

                // Combo items are addressed by the numeric enum value, so their order must match
                // InstallationActionStateEnum. Under Configonly in Install mode, Deinstall
                // instances show as Install; in Maintenance they show as NoState; everything else
                // shows its own state.
                if (MsCmdLineStates.Configonly && DialogConnector.Obj.RunMode == InstallStateEnum.Install && instance.UiActionState == InstallationActionStateEnum.Deinstall)
                {
                    comboBox.SelectedIndex = (int)InstallationActionStateEnum.Install;
                }
                else if (DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance &&
                         instance.UiActionState == InstallationActionStateEnum.Deinstall)
                {
                    comboBox.SelectedIndex = (int)InstallationActionStateEnum.NoState;
                }
                else
                {
                    comboBox.SelectedIndex = (int)instance.UiActionState;
                }

                // Select-all mode forces the instance to Preinstalled, shows Blocked when the set
                // carries a lock message, and disables the combo box.
                if (ProductSetsSelectAllByDefault)
                {
                    instance.UiActionState = InstallationActionStateEnum.Preinstalled;

                    if (!string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        var disabledTooltip = button.FindChild<Border>("DisabledTooltip");
                        disabledTooltip.Visibility = Visibility.Visible;
                        disabledTooltip.ToolTip = instance.Parent.UiProdSetLockMessage;
                    }
                    comboBox.SelectedIndex = (int)InstallationActionStateEnum.Preinstalled;
                    if (!string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        comboBox.SelectedIndex = (int)InstallationActionStateEnum.Blocked;
                    }
                    comboBox.IsEnabled = false;
                }

                // Repair instances cannot be changed from this combo box.
                if (instance.UiActionState == InstallationActionStateEnum.Repair)
                {
                    comboBox.IsEnabled = false;
                }

                // Blocked instances and sets with a lock message always end disabled. Outside
                // Maintenance a Preinstalled or Deinstall instance becomes Preinstalled, in
                // Maintenance it becomes Blocked, and any other state becomes Blocked.
                if (instance.UiActionState == InstallationActionStateEnum.Blocked || !string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                {
                    if (!string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        var disabledTooltip = button.FindChild<Border>("DisabledTooltip");
                        disabledTooltip.Visibility = Visibility.Visible;
                        disabledTooltip.ToolTip = instance.Parent.UiProdSetLockMessage;
                    }

                    if (instance.UiActionState == InstallationActionStateEnum.Preinstalled || instance.UiActionState == InstallationActionStateEnum.Deinstall)
                    {
                        if (DialogConnector.Obj.RunMode != InstallStateEnum.Maintenance)
                        {
                            instance.UiActionState = InstallationActionStateEnum.Preinstalled;
                            comboBox.IsEnabled = false;
                            comboBox.SelectedIndex = (int)InstallationActionStateEnum.Preinstalled;
                        }
                        else
                        {
                            instance.UiActionState = InstallationActionStateEnum.Blocked;
                            comboBox.IsEnabled = false;
                            comboBox.SelectedIndex = (int)InstallationActionStateEnum.Blocked;
                        }
                    }
                    else
                    {
                        instance.UiActionState = InstallationActionStateEnum.Blocked;
                        comboBox.IsEnabled = false;
                        comboBox.SelectedIndex = (int)InstallationActionStateEnum.Blocked;
                    }
                }
                else if (!string.IsNullOrEmpty(instance.Parent.UiProdSetWarnMessage))
                {
                    // A warning only shows the tooltip border; the combo box stays usable.
                    var disabledTooltip = button.FindChild<Border>("DisabledTooltip");
                    disabledTooltip.Visibility = Visibility.Visible;
                    disabledTooltip.ToolTip = instance.Parent.UiProdSetWarnMessage;
                }

                // The lock message is preferred over the warning for the Blocked tooltip.
                SetTooltip(button, instance.UiActionState, !string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage)
                    ? instance.Parent.UiProdSetLockMessage
                    : instance.Parent.UiProdSetWarnMessage);

                // A zero-sized popup means the drop-down never shows. Opening it only triggers
                // OnContentComboOnDropDownOpened, which toggles the value.
                var popup = comboBox.FindChild<Popup>("PART_Popup");

                popup.Width = 0;
                popup.Height = 0;

                // Removing before adding keeps a single handler when Loaded fires again for the
                // same button. Wheel and key presses are swallowed so the value changes only by
                // mouse click.
                comboBox.DropDownOpened -= OnContentComboOnDropDownOpened;
                comboBox.DropDownOpened += OnContentComboOnDropDownOpened;
                comboBox.PreviewMouseWheel += (o, eventArgs) => eventArgs.Handled = true;
                comboBox.PreviewKeyDown += (o, eventArgs) => eventArgs.Handled = true;

                SelectionChangedBehaviour.IsDisabled = false;

            };

            if (instanceButton)
            {
                // Instance buttons are indented by 20, start unchecked, and use the instance's own
                // ident and name as Uid and label.
                button.Margin = new Thickness(20, 5, 0, 0);
                button.IsChecked = false;
                button.Uid = instance.UiIdent;
                button.Content = instance.UiName;
                button.ToolTip = instance.UiToolTip;
                return button;
            }

            // Set buttons use the instance ident prefixed with an underscore as Uid and the set's
            // name as label.
            button.Uid = $@"_{instance.UiIdent}";
            button.Content = instance.Parent.UiName;
            button.ToolTip = instance.UiToolTip;
            var psUniqueName = instances.First().Parent.UniqueProductSetName;

            // Only the button of the set that owns the first entry of instances starts checked,
            // and its details are loaded right away.
            if (instance.Parent.UniqueProductSetName == psUniqueName)
            {
                button.IsChecked = true;
                SetProductSetDetails(instance.Parent);
            }

            return button;
        }

        /// <summary>
        /// Opens the combo box dropdown with onclick.
        /// </summary>
        private static void OnContentComboOnDropDownOpened(object o, EventArgs eventArgs)
        {
            // Opening with the mouse over the box toggles the value: any index above 0 becomes the
            // NoState index, and index 0 becomes the Install index. The drop-down is closed in
            // every case, so opening it without the mouse over changes nothing.
            if (o is ComboBox combobox)
            {
                if (combobox.IsMouseOver)
                {
                    combobox.SelectedIndex = combobox.SelectedIndex > 0 ? (int)InstallationActionStateEnum.NoState : (int)InstallationActionStateEnum.Install;
                }

                combobox.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Set's the tooltip of for the given enum on the selected productset.
        /// </summary>
        /// <param name="toggleButton">The toggle button object with the combo box.</param>
        /// <param name="value">The enum value of the combo box.</param>
        /// <param name="message">The message for the lock.</param>
        internal static void SetTooltip(ToggleButton toggleButton, InstallationActionStateEnum value, string message = null)
        {
            // The combo box is looked up inside the button's template, so the button must already
            // be loaded.
            ComboBox comboBox = toggleButton.GetChild<ComboBox>();
            switch (value)
            {
                case InstallationActionStateEnum.Uninstalling:
                    comboBox.ToolTip = string.Format(Properties.Resources.Click_to_prevent_deinstall, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;
                case InstallationActionStateEnum.Repair:
                    // For Repair, the instance is found by the button's Uid. Every product set
                    // that lists its set in ProductSetDependencies and has an instance in state
                    // Install is named in the tooltip, one per line, so two such sets give two
                    // lines. With no such set, the tooltip gives the hint to deselect the main
                    // set.
                    var depChildInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);

                    var parentProductSet = DialogConnector.Obj.ProductSets.Where(
                        e => e.ProductSetDependencies.Contains(depChildInstance.Parent.UniqueProductSetName) &&
                        e.DsProductSetInstances.Any(f => f.UiActionState == InstallationActionStateEnum.Install));
                    if (!parentProductSet.Any())
                    {
                        comboBox.ToolTip = string.Format(Properties.Resources.Click_the_main_product_set_to_deselect, DialogConnector.Obj.ItemNameSingular.ToLower());
                    }
                    else
                    {
                        comboBox.ToolTip = string.Empty;
                        foreach (var productSet in parentProductSet)
                        {
                            comboBox.ToolTip = comboBox.ToolTip?.ToString() + string.Format(Properties.Resources.Clear_X_to_deselect_this_product_set, productSet.UiName, DialogConnector.Obj.ItemNameSingular.ToLower());
                            if (!productSet.Equals(parentProductSet.Last()))
                            {
                                comboBox.ToolTip = comboBox.ToolTip?.ToString() + Environment.NewLine;
                            }
                        }
                    }

                    break;
                case InstallationActionStateEnum.Blocked:
                    // An empty message leaves the existing tooltip in place.
                    if (!string.IsNullOrEmpty(message))
                    {
                        comboBox.ToolTip = message;
                    }
                    break;
                case InstallationActionStateEnum.Preinstalled:
                    // For Preinstalled with several product sets, Maintenance mode says the set
                    // has to be repaired and other modes that it could not be modified. With a
                    // single set, the tooltip says the selection cannot change.
                    if (DialogConnector.Obj.ProductSets.Count() > 1)
                    {
                        comboBox.ToolTip = DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance
                            ? Properties.Resources.Has_to_be_repaired
                            : Properties.Resources.Could_not_be_modified;
                    }
                    else
                    {
                        comboBox.ToolTip = Properties.Resources.Product_SetTooltip_Selection_can_not_be_changed_;
                    }
                    break;
                case InstallationActionStateEnum.Install:
                    comboBox.ToolTip = string.Format(Properties.Resources.Click_to_cancel_the_installation, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;
                case InstallationActionStateEnum.Deinstall:
                    // Deinstall and NoState both read as repair in Maintenance mode; outside it
                    // they offer deinstall and install.
                    comboBox.ToolTip = DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance
                        ? string.Format(Properties.Resources.Click_to_repair, DialogConnector.Obj.ItemNameSingular.ToLower()
                            )
                        : string.Format(Properties.Resources.Click_to_deinstall, DialogConnector.Obj.ItemNameSingular.ToLower()
                        );
                    break;
                case InstallationActionStateEnum.NoState:
                    comboBox.ToolTip =
                        DialogConnector.Obj.RunMode == InstallStateEnum.Maintenance
                            ? string.Format(Properties.Resources.Click_to_repair, DialogConnector.Obj.ItemNameSingular.ToLower()
                            )
                            : string.Format(Properties.Resources.Click_to_install, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;
                case InstallationActionStateEnum.Modifying:
                    comboBox.ToolTip = string.Format(Properties.Resources.Click_to_cancel_the_repair, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;
                // Any state without its own case gets the error tooltip.
                default:
                    comboBox.ToolTip = Properties.Resources.Tooltip_Error;
                    break;
            }
        }

        /// <summary>
        /// Event to ensure the product listing keeps a min size of the product detail.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        internal static void OnProductSetGridSplitterResizeDragCompleted(object sender, EventArgs e)
        {
            // Before the page exists there are no columns to check.
            if (_obj == null)
            {
                return;
            }

            // Column 0 may be at most the root width minus half of column 1's width plus 5. For
            // example, column 1 at 300 and a root at 1000 give an offset of 155, so column 0 is
            // cut back to 845 when it is wider.
            int offset = (int)Math.Floor(_obj.ProductGrid.ColumnDefinitions[1].ActualWidth / 2) + 5;
            if (_obj.ProductGrid.ColumnDefinitions[0].ActualWidth
                > _obj.ContentRoot.ActualWidth - offset)
            {
                _obj.ProductGrid.ColumnDefinitions[0].Width =
                    new GridLength(_obj.ContentRoot.ActualWidth - offset);
            }
        }
#endregion

#region IContent Methods

        /// <summary>
        /// Called when the the fragment is navigated from and about to be transitionalized out. The content may cancel the navigation using the NavigatingCancelEventArgs.Cancel property or the args.NavigateAwayCancellationToken cancellation token, for example to display an unsaved changes prompt.
        /// </summary>
        /// <param name="e">The navigation event args.</param>
        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Without a loaded file the post-install checkbox is set; then every instance's final
            // UiActionState is written to the trace log.
            if (string.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
            {
                Pages.Release.SetPostInstallCheckboxRunIm();
            }

            Logger.Instance.LogTraceMessage("Leaving selection dialog page. Selection status:");
            foreach (var productSet in DialogConnector.Obj.ProductSets)
            {
                foreach (var ps in productSet.DsProductSetInstances)
                {
                    Logger.Instance.LogTraceMessage($"UniqueProductSetName: {productSet.UniqueProductSetName} {ps.InstanceId}: UiActionState: '{ps.UiActionState}'");
                }
            }
        }

        /// <summary>
        /// Called when the fragment is navigated from. The content control has already been transitioned out.
        /// </summary>
        /// <param name="e">The navigation event args.</param>
        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Leaving the page empties the search through its command and hides the disk space
            // item and the search box, which OnNavigatedTo shows again.
            base.OnNavigatedFrom(e);
            ((MainWindowViewModel)MainWindow.Obj.DataContext).__SearchBoxEmptyCommand.Execute(null);
            Pages.Release.ShowLeftDiskSpaceItem(false);
            MainWindow.SearchBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called when the fragment is navigated to. The content control has already been transitioned in.
        /// </summary>
        /// <param name="e">The navigation event args.</param>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The global installation path is promoted before the disk space is read below.
            DialogConnector.Obj.PromoteNewTargetDirToCore(DialogConnector.Obj.GlobalInstallationPath);

            // The list is rebuilt only after the welcome dialog was left, and the flag is then
            // cleared so later returns to this page keep the existing buttons.
            if (DialogConnector.Obj.WelcomeDialogLeft)
            {
                SetProductSetList();
                DialogConnector.Obj.WelcomeDialogLeft = false;

            }

            Pages.Release.SetDiskSpaceItems(DialogConnector.Obj.GetDiskSpace());
            Pages.Release.ShowLeftDiskSpaceItem();
            // ContextIdle priority defers the initial selection until the dispatcher has finished
            // higher-priority work such as layout of the rebuilt list.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(OnContextIdle));
            MainWindow.SearchBox.Visibility = Visibility.Visible;
        }
        
        private void OnContextIdle()
        {
            DsProductSet productSet;
            // Outside Maintenance the first product set is selected. In Maintenance it is the
            // first set with an instance in state Deinstall and no lock message, or else the first
            // such set even when it is locked.
            if (DialogConnector.Obj.RunMode != InstallStateEnum.Maintenance)
            {
                productSet =
                    DialogConnector.Obj.ProductSets.FirstOrDefault();
            }
            else
            {
                productSet =
                    DialogConnector.Obj.ProductSets.Where(ee => ee.DsProductSetInstances
                        .Any(ff => ff.UiActionState == InstallationActionStateEnum.Deinstall))
                        .Where(e => string.IsNullOrEmpty(e.UiProdSetLockMessage)).FirstOrDefault() ?? DialogConnector.Obj.ProductSets
                        .Where(ee => ee.DsProductSetInstances
                        .Any(ff => ff.UiActionState == InstallationActionStateEnum.Deinstall))
                        .FirstOrDefault();
            }
            // With no matching set the selection is left as it is; the title refresh and the
            // collapsing of the error expander happen either way.
            if (productSet != null)
            {
                // sets focus on first item 
                ((ProductsViewModel)Obj.DataContext).__SelectProductSetCommand.Execute(productSet.UiName);
            }

            ((ProductsViewModel)_obj.DataContext).SetProductsTitle();
            ((ProductsViewModel)_obj.DataContext).__PsErrorExpanded = false;
        }
#endregion

    }
}
