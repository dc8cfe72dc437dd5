/*
 * Drives the product-set selection page of the setup dialog. A single page instance stored in a
 * static field backs every static member, so the constructor must run before them.
 * SetProductSetList fills the set list with one toggle button per product set, plus indented
 * buttons for individual instances. SetProductListButton builds each button and, once its template
 * loads, sets the embedded combo box's state, lock or warning tooltip and click behaviour.
 * SetProductSetDetails fills the ProductsViewModel detail pane, including restriction text,
 * dependencies and search-term highlighting with scrolling to the first match. The navigation
 * handlers rebuild the list when needed, show the search box and disk-space item, and queue
 * OnContextIdle to select a default set.
 */
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Commands.Behaviour;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Entities;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    /// <summary>
    /// Interaction logic for Products.xaml
    /// </summary>
    public partial class Product : ContentBase, IContent
    {
        /// <summary>
        /// Holds the page the constructor last set; every static member reaches controls and the
        /// view model through it. Only some methods check it for null first.
        /// </summary>
        private static Product _obj;

        /// <summary>
        /// obj to the current class instance.
        /// </summary>
        internal static Product Obj
        {
            get
            {
                return _obj;
            }
        }

        // ReSharper disable once InconsistentNaming
        private static string _selectedProductSetUid;

        // ReSharper disable once MemberCanBePrivate.Global
        internal static string SelectedProductSetUid
        {
            // With nothing selected yet, falls back to the Uid of the first button in the
            // container, or an empty string if there are none. SetProductSetList adds each set
            // button before its instance buttons, so this fallback is a set button's "_"-prefixed
            // Uid. The getter reads _obj without a null check.
            get
            {
                if (_selectedProductSetUid == null)
                {
                    if (_obj.ProductSetContainer.Children.Count > 0)
                    {
                        return _obj.ProductSetContainer.Children[0].Uid;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return _selectedProductSetUid;
                }
            }
            // Resolves the UI ident to an instance and uses its parent set to refresh details and
            // scroll the list. The field is assigned last because SetProductSetDetails compares
            // the requested Uid with the previous value to decide whether to scroll the detail
            // pane to the top. If the field were assigned first, the two would always match.
            set
            {
                DsProductSet setBasis = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(value).Parent;
                SetProductSetDetails(setBasis, value);
                ScrollToProductSet(setBasis);
                _selectedProductSetUid = value;
            }
        }

        /// <summary>
        /// When set, a set in this collection with the same UniqueProductSetName replaces the one
        /// passed to SetProductSetDetails.
        /// </summary>
        internal static DsProductSetCollection SearchProductSetDetails { get; set; }

        /// <summary>
        /// Write-only from outside. When true, every button's Loaded handler locks its instance and
        /// disables its combo box.
        /// </summary>
        internal static bool ProductSetsSelectAllByDefault { private get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Product()
        {
            InitializeComponent();
            // Assigned before the view model is created, so static members called during
            // construction can reach this page.
            _obj = this;

            // The view model receives the container by reference. SetProductSetList later fills
            // that container with toggle buttons.
            DataContext = new ProductsViewModel(ref ProductSetContainer);
            // Caps the left column after each splitter drag; see
            // OnProductSetGridSplitterResizeDragCompleted.
            ProductSetGridSplitter.DragCompleted += OnProductSetGridSplitterResizeDragCompleted;
        }

        /// <summary>
        /// Fills the detail pane for one set and applies search highlighting. The optional Uid only
        /// matters on the non-highlight path, where it decides whether to scroll to the top.
        /// Returns without effect until the page and its view model exist.
        /// </summary>
        internal static void SetProductSetDetails(DsProductSet set, string toSelectProductSetUid = null)
        {
            if (_obj?.DataContext == null)
            {
                return;
            }

            DsProductSet localSet = set;
            // The search collection's copy of a set takes priority, matched by
            // UniqueProductSetName.
            if (SearchProductSetDetails != null && SearchProductSetDetails.Any(e => e.UniqueProductSetName == set.UniqueProductSetName))
            {
                localSet = SearchProductSetDetails.FirstOrDefault(e => e.UniqueProductSetName == set.UniqueProductSetName);
            }

            if (localSet == null)
            {
                return;
            }

            // deselect product sets set detail bindings
            localSet.UiSelected = false;

            // The DataContext is always the ProductsViewModel created in the constructor.
            ProductsViewModel productsViewModel = (ProductsViewModel)_obj.DataContext;
            productsViewModel.__DetailSelected = localSet.UiSelected;
            productsViewModel.__DetailName = localSet.UiName;
            productsViewModel.__ItemText = DialogConnector.Obj.ItemNameSingular;
            productsViewModel.__DetailProductImage = localSet.UiImagePath;

            // A lock message takes precedence over a warning message. Each uses its own details
            // text when present, otherwise the generic installation-guide text.
            if (!string.IsNullOrEmpty(localSet.UiProdSetLockMessage))
            {
                productsViewModel.__DetailProductSetRestrictionsVisible = Visibility.Visible;
                productsViewModel.__DetailProductSetRestrictionsFirstComment = localSet.UiProdSetLockMessage;
                productsViewModel.__DetailProductSetRestrictionsDetails = Properties.Resources.Please_get_a_look_at_the_installation_guide;
                if (!string.IsNullOrEmpty(localSet.UiProdSetLockMessageDetails))
                {
                    productsViewModel.__DetailProductSetRestrictionsDetails = localSet.UiProdSetLockMessageDetails;
                }
            }
            else if (!string.IsNullOrEmpty(localSet.UiProdSetWarnMessage))
            {
                productsViewModel.__DetailProductSetRestrictionsVisible = Visibility.Visible;
                productsViewModel.__DetailProductSetRestrictionsFirstComment = localSet.UiProdSetWarnMessage;
                productsViewModel.__DetailProductSetRestrictionsDetails = Properties.Resources.Please_get_a_look_at_the_installation_guide;
                if (!string.IsNullOrEmpty(localSet.UiProdSetWarnMessageDetails))
                {
                    productsViewModel.__DetailProductSetRestrictionsDetails = localSet.UiProdSetWarnMessageDetails;
                }
            }
            else
            {
                // With neither message, the restriction area is collapsed and its texts are
                // cleared.
                productsViewModel.__DetailProductSetRestrictionsFirstComment = string.Empty;
                productsViewModel.__DetailProductSetRestrictionsDetails = string.Empty;
                productsViewModel.__DetailProductSetRestrictionsVisible = Visibility.Collapsed;
            }

            // DependencyList content
            List<string> productSetDependency = (from e in DialogConnector.Obj.GetProductSetDependency(localSet.UniqueProductSetName) select e.Parent.UiName).Distinct().ToList();
            // The dependency list is built from the distinct UiNames of parent sets returned for
            // this set. Its title and text are shown only when that list has entries.
            if (productSetDependency.Any())
            {
                productsViewModel.__DetailProductDependencyList = localSet.GetProductDependencyList(productSetDependency);
                _obj.DetailProductDependencyTitle.Visibility = Visibility.Visible;
                _obj.BBCodeProductDependenciesText.Visibility = Visibility.Visible;
            }
            else
            {
                productsViewModel.__DetailProductDependencyList = string.Empty;
                _obj.DetailProductDependencyTitle.Visibility = Visibility.Collapsed;
                _obj.BBCodeProductDependenciesText.Visibility = Visibility.Collapsed;
            }

            // Highlight Region
            TextBox searchBoxTextBox = MainWindow.SearchBox.GetChild<TextBox>();
            ComboBox searchBoxComboBox = MainWindow.SearchBox.GetChild<ComboBox>();
            // The command's SearchResultCollection is used below to tell whether this set is the
            // selected search hit.
            SearchBoxStepCommand searchBoxCommand = (SearchBoxStepCommand)((MainWindowViewModel)MainWindow.Obj.DataContext).__SearchBoxStepCommand;

            DsProductSetCollection searchResultCollection = searchBoxCommand.SearchResultCollection;
            // The texts are kept in a fixed order: description, product list, dependency list.
            // Results are read back by index in that same order.
            string[] searchableTexts = { localSet.UiProdSetDescription, localSet.GetProductList(), productsViewModel.__DetailProductDependencyList };
            // When the term is rejected, a message with the combo box text is shown. Because the
            // result is part of the condition below, the plain, unhighlighted branch then runs.
            bool result = searchableTexts.TryHighlightSearchTerm(searchBoxTextBox.Text);
            if (!result)
            {
                DsModernDialog.ShowMessage(string.Format(Properties.Resources.Error_using_non_literal_character, searchBoxComboBox.Text), Properties.Resources.SearchBoxStepCommand_Execute_Search_result, MessageBoxButton.OK);
            }

            // Highlighting runs only when all of these hold: the term is accepted and non-empty; a
            // result collection exists; the text is not the placeholder phrase; the search box is
            // visible; and the combo box items contain the text. Otherwise the plain texts are
            // restored.
            if (result && !string.IsNullOrEmpty(searchBoxTextBox.Text) && searchResultCollection != null &&
                searchBoxTextBox.Text != string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular) &&
                MainWindow.SearchBox.Visibility == Visibility.Visible && searchBoxComboBox.Items.Contains(searchBoxTextBox.Text))
            {
                productsViewModel.__DetailProductListVisible = string.IsNullOrEmpty(localSet.GetProductList()) ? Visibility.Collapsed : Visibility.Visible;

                // get the element highlight state for List and Description
                searchableTexts = searchableTexts.HighlightSearchTerm(searchBoxTextBox.Text,
                    localSet.UiSearchIndex,
                    searchResultCollection.IsSelected(localSet));
                // Copies the highlighted texts back into the description, product list and
                // dependency properties.
                if (searchableTexts.Length > 1)
                {
                    productsViewModel.__DetailProductDescription = searchableTexts[0];
                    productsViewModel.__DetailProductList = searchableTexts[1];
                    productsViewModel.__DetailProductDependencyList = searchableTexts[2];
                }

                // Finds the first Run with an underline decoration nested in a Span inside any
                // TextBlock of the detail viewer. Runs that sit directly in a TextBlock are not
                // examined. The target offset is the TextBlock's Y offset plus the Y of the run's
                // first character rectangle. For example, a TextBlock at 120 with a run at 36
                // gives 156.
                Run underlineRun = null;
                double targetPosition = 0;
                // Look for a match
                List<TextBlock> textBlocksInScrollViewer = _obj.ProductSetDetailScrollViewer.GetAllChilds<TextBlock>();
                foreach (TextBlock textBlock in textBlocksInScrollViewer)
                {
                    // Loop through Inlines of the matching one
                    foreach (Inline inline in textBlock.Inlines)
                    {
                        if (inline is Span span)
                        {
                            foreach (Inline spanChildInline in span.Inlines)
                            {
                                if (spanChildInline is Run runElement && runElement.TextDecorations != null)
                                {
                                    if (runElement.TextDecorations.Any(e => e.Location == TextDecorationLocation.Underline))
                                    {
                                        underlineRun = runElement;
                                        targetPosition = VisualTreeHelper.GetOffset(textBlock).Y;
                                        Rect runRect = underlineRun.ContentStart.GetCharacterRect(LogicalDirection.Backward);
                                        targetPosition += runRect.Y;
                                        // Leaves the span's inline loop; the two checks below stop
                                        // the outer loops as well.
                                        break;
                                    }
                                }
                            }
                        }

                        // break inner loop
                        if (underlineRun != null)
                        {
                            break;
                        }
                    }

                    // break outer loop
                    if (underlineRun != null)
                    {
                        break;
                    }
                }

                if (underlineRun != null)
                {
                    // Scroll in textbox to bottom
                    _obj.ProductSetDetailScrollViewer.ScrollToBottom();
                    // The found match is recoloured dark orange on white, then the viewer scrolls
                    // to the computed offset.
                    underlineRun.Background = Brushes.DarkOrange;
                    underlineRun.Foreground = Brushes.White;
                    _obj.ProductSetDetailScrollViewer.ScrollToVerticalOffset(targetPosition);

                    // Scroll in product set selection to the wished entry, too
                    ScrollToProductSet(localSet);
                }
                else
                {
                    // With no underlined run, the detail pane is shown from its top.
                    _obj.ProductSetDetailScrollViewer.ScrollToTop();
                }
            }
            else
            {
                // get the element highlight state for List and Description
                string productSetList = localSet.GetProductList();
                // Restores the unhighlighted description and product list. The list is collapsed
                // when the set has no products.
                productsViewModel.__DetailProductListVisible = string.IsNullOrEmpty(productSetList) ? Visibility.Collapsed : Visibility.Visible;
                productsViewModel.__DetailProductList = productSetList;
                productsViewModel.__DetailProductDescription = localSet.UiProdSetDescription;

                // Writes the placeholder phrase back into the search box. Because that phrase is
                // excluded above, a later call also stays on this plain path until a new term is
                // entered.
                searchBoxTextBox.Text = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);

                // reset
                MainWindow.SearchBoxResultMarked = -1;
                // -1 in both counters marks that there is no current search position or total.
                MainWindow.SearchBoxResultTotal = -1;

                // Scrolls to the top only when a non-empty Uid different from the stored selection
                // is passed, compared ignoring case. Calls without a Uid keep the current scroll
                // position.
                if (!string.IsNullOrEmpty(toSelectProductSetUid) && !toSelectProductSetUid.Equals(_selectedProductSetUid, StringComparison.OrdinalIgnoreCase))
                {
                    _obj.ProductSetDetailScrollViewer.ScrollToTop();
                }
            }
        }

        /// <summary>
        /// Finds the first button whose Content equals the set's UiName. If that button lies partly
        /// outside the viewport, the list scrolls it to the top. The stop after the first match
        /// holds whether or not scrolling was needed.
        /// </summary>
        internal static void ScrollToProductSet(DsProductSet set)
        {
            for (int index = 0; index < _obj.ProductSetContainer.Children.Count; index++)
            {
                // The cast relies on SetProductListButton having created every child as a
                // ToggleButton.
                ToggleButton setToggleButton = (ToggleButton)_obj.ProductSetContainer.Children[index];
                if (setToggleButton.Content.ToString() == set.UiName)
                {
                    // Get element pos to scroll to
                    GeneralTransform generalTransform = setToggleButton.TransformToVisual(_obj.ProductSetContainerScrollViewer);
                    Point position = generalTransform.Transform(new Point(0d, 0d));
                    // The button counts as outside when its top is above the viewport, or its
                    // bottom plus bottom margin passes the viewport height. For example, offset
                    // 200 and position -40 give a new offset of 160.
                    if ((position.Y < 0) || ((position.Y + setToggleButton.ActualHeight + setToggleButton.Margin.Bottom) > (_obj.ProductSetContainerScrollViewer.ActualHeight)))
                    {
                        // position is relative to the viewport, so the target is the current offset plus position.Y.
                        double offset = _obj.ProductSetContainerScrollViewer.VerticalOffset + position.Y;
                        _obj.ProductSetContainerScrollViewer.ScrollToTop();
                        _obj.ProductSetContainerScrollViewer.ScrollToVerticalOffset(offset);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the set list from DialogConnector.Obj.ProductSets according to run mode and
        /// command-line flags. It then assigns positional automation ids. Does nothing until the
        /// page exists.
        /// </summary>
        internal static void SetProductSetList()
        {
            if (_obj == null)
            {
                return;
            }

            _obj.ProductSetContainer.Children.Clear();
            List<DsProductSet> productSets = DialogConnector.Obj.ProductSets.ToList();
            // In Repair without config-only, the list is pre-filtered to sets that have at least
            // one instance installed by default.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair && !MsCmdLineStates.Configonly)
            {
                productSets = DialogConnector.Obj.ProductSets.Where(ee => ee.DsProductSetInstances.Any(ff => ff.UiActionDefaultState == InstallationActionStateEnum.Installed)).ToList();
            }

            foreach (DsProductSet set in productSets)
            {
                // Only the Install, Modify and Repair run modes list any set. In Repair without
                // config-only, a set needs at least one instance installed by default.
                if (DialogConnector.Obj.RunMode != InstallStateEnum.Install && DialogConnector.Obj.RunMode != InstallStateEnum.Modify)
                {
                    if (DialogConnector.Obj.RunMode != InstallStateEnum.Repair)
                    {
                        continue;
                    }

                    if (!MsCmdLineStates.Configonly && !set.DsProductSetInstances.Any(e => e.UiActionDefaultState == InstallationActionStateEnum.Installed))
                    {
                        continue;
                    }
                }

                // The set's first instance represents the whole set on its main button. Sets
                // without instances are skipped.
                DsProductSetInstance instance = set.DsProductSetInstances.FirstOrDefault();
                if (instance == null)
                {
                    continue;
                }

                // Becomes true whenever any instance button is produced. The set button's combo
                // box is then hidden, and the instance buttons carry the selection.
                bool hideSelectionCheckBoxes = false;
                List<ToggleButton> instanceToggleButtons = new List<ToggleButton>();
                // A null MultiInstance value counts as a single-instance set, so no instance
                // buttons are added.
                if (set.MultiInstance != null && (bool)set.MultiInstance)
                {
                    // Counts instances installed by default. Instance "1" gets its own button only
                    // when more than one exists.
                    int installedOnly = set.DsProductSetInstances.Count(e => e.UiActionDefaultState == InstallationActionStateEnum.Installed);

                    if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
                    {
                        foreach (DsProductSetInstance setInstance in set.DsProductSetInstances)
                        {
                            if (!MsCmdLineStates.Multiinstance)
                            {
                                // Without the Multiinstance flag, an instance is listed only if it
                                // is currently Installed and not config-only. Instance "1" is also
                                // excluded when it is the only default-installed instance. For
                                // example, with instances "1" and "2" both installed by default,
                                // the count is 2 and both get buttons.
                                if (setInstance.InstanceId != "1" || installedOnly > 1)
                                {
                                    if (setInstance.UiActionState == InstallationActionStateEnum.Installed && !MsCmdLineStates.Configonly)
                                    {
                                        hideSelectionCheckBoxes = true;
                                        instanceToggleButtons.Add(SetProductListButton(set.DsProductSetInstances, setInstance, true, false));
                                    }
                                }
                            }
                            else
                            {
                                // With the Multiinstance flag, outside config-only, each Installed
                                // or ModifyUninstall instance gets its own button.
                                if (!MsCmdLineStates.Configonly &&
                                    (setInstance.UiActionState == InstallationActionStateEnum.Installed ||
                                     setInstance.UiActionState == InstallationActionStateEnum.ModifyUninstall))
                                {
                                    hideSelectionCheckBoxes = true;
                                    instanceToggleButtons.Add(SetProductListButton(set.DsProductSetInstances, setInstance, true, false));
                                    continue;
                                }

                                // Among the rest, only the first instance that is neither
                                // Installed nor ModifyUninstall, matched by InstanceId, gets a
                                // button. That offers one free instance alongside the installed
                                // ones.
                                DsProductSetInstance otherInstance =
                                    set.DsProductSetInstances.FirstOrDefault(e =>
                                            e.UiActionState != InstallationActionStateEnum.Installed &&
                                            e.UiActionState != InstallationActionStateEnum.ModifyUninstall);

                                if (otherInstance != null && setInstance.InstanceId == otherInstance.InstanceId)
                                {
                                    hideSelectionCheckBoxes = true;
                                    instanceToggleButtons.Add(SetProductListButton(set.DsProductSetInstances, setInstance, true, false));
                                }
                            }
                        }
                    }
                    else if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair)
                    {
                        foreach (DsProductSetInstance setInstance in set.DsProductSetInstances)
                        {
                            // In Repair, only Installed or RepairUninstall instances qualify, and
                            // only outside config-only. The rule that skips a lone instance "1"
                            // applies only without the Multiinstance flag.
                            if (setInstance.UiActionState == InstallationActionStateEnum.Installed ||
                                setInstance.UiActionState == InstallationActionStateEnum.RepairUninstall)
                            {
                                if (!MsCmdLineStates.Configonly)
                                {
                                    if (!MsCmdLineStates.Multiinstance)
                                    {
                                        if (setInstance.InstanceId == "1" && installedOnly <= 1)
                                        {
                                            continue;
                                        }

                                        hideSelectionCheckBoxes = true;
                                        instanceToggleButtons.Add(SetProductListButton(set.DsProductSetInstances, setInstance, true, false));
                                    }

                                    if (MsCmdLineStates.Multiinstance)
                                    {
                                        hideSelectionCheckBoxes = true;
                                        instanceToggleButtons.Add(SetProductListButton(set.DsProductSetInstances, setInstance, true, false));
                                    }
                                }
                            }
                        }
                    }
                }

                // Passes the first listed set's instances, not this set's. Inside
                // SetProductListButton, that makes only the first set's button start checked with
                // its details shown. Every other set button gets a top margin.
                ToggleButton setToggleButton = SetProductListButton(productSets.First().DsProductSetInstances, instance, false, hideSelectionCheckBoxes);
                // Instance buttons are added directly after their set button, so they appear
                // beneath it.
                _obj.ProductSetContainer.Children.Add(setToggleButton);
                foreach (ToggleButton toggleButton in instanceToggleButtons)
                {
                    _obj.ProductSetContainer.Children.Add(toggleButton);
                }
            }

            // Automation ids follow position in the container. For example, the third child
            // becomes "Products.BtnProductSet2".
            for (int index = 0; index < _obj.ProductSetContainer.Children.Count; index++)
            {
                ToggleButton button = (ToggleButton)_obj.ProductSetContainer.Children[index];
                AutomationProperties.SetAutomationId(button, "Products.BtnProductSet" + index);
                button.Loaded += (sender, args) =>
                {
                    // The combo box comes from the button's template, so its ".Cbx" id can only be
                    // set once the button has loaded.
                    ComboBox buttonComboBox = button.GetChild<ComboBox>();
                    string buttonAutomationId = AutomationProperties.GetAutomationId(button);
                    AutomationProperties.SetAutomationId(buttonComboBox, buttonAutomationId + ".Cbx");
                };
            }
        }

        /// <summary>
        /// Creates a set button, or an indented instance button when instanceButton is true. Combo
        /// box setup is deferred to Loaded because the template parts do not exist before then. For
        /// set buttons only, checks the button and fills the detail pane when its set matches the
        /// first entry of instances.
        /// </summary>
        private static ToggleButton SetProductListButton(IEnumerable<DsProductSetInstance> instances, DsProductSetInstance instance, bool instanceButton, bool hideSelectionCheckBox)
        {
            ToggleButton button = new ToggleButton();
            List<DsProductSetInstance> productSetInstances = instances.ToList();

            // Every instance except the first in the passed list gets a 5-pixel top gap. Instance
            // buttons replace this margin below.
            if (productSetInstances.First().UiIdent != instance.UiIdent)
            {
                button.Margin = new Thickness(0, 5, 0, 0);
            }

            button.Style = Application.Current.Resources["TBtnProductSetSmall"] as Style;

            button.Loaded += (sender, args) =>
            {
                // The programmatic SelectedIndex changes in this handler are bracketed by setting
                // SelectionChangedBehaviour.IsDisabled to true here and back to false at the end.
                SelectionChangedBehaviour.IsDisabled = true;
                ComboBox buttonComboBox = button.GetChild<ComboBox>();
                System.Windows.Shapes.Path buttonPath = buttonComboBox.FindChild<System.Windows.Shapes.Path>("Arrow");
                // Makes the template's drop-down arrow invisible.
                buttonPath.Fill = Brushes.Transparent;

                if (hideSelectionCheckBox)
                {
                    buttonComboBox.Visibility = Visibility.Hidden;
                }

                // Picks the initial index. Config-only with Unknown run mode and Installed selects
                // index 1, and Repair with Installed selects index 0. Otherwise the index is the
                // enum's numeric value, so the combo items follow InstallationActionStateEnum
                // order.
                if (MsCmdLineStates.Configonly && DialogConnector.Obj.RunMode == InstallStateEnum.Unknown && instance.UiActionState == InstallationActionStateEnum.Installed)
                {
                    buttonComboBox.SelectedIndex = 1;
                }
                else if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair && instance.UiActionState == InstallationActionStateEnum.Installed)
                {
                    buttonComboBox.SelectedIndex = 0;
                }
                else
                {
                    buttonComboBox.SelectedIndex = (int)instance.UiActionState;
                }

                // Select-all locks the instance and disables the combo box. The index becomes
                // LockedManufacturer when a lock message exists, otherwise Lockeddisabled. If a
                // lock message exists, the lock block below then runs and sets the final index.
                if (ProductSetsSelectAllByDefault)
                {
                    instance.UiActionState = InstallationActionStateEnum.Lockeddisabled;

                    if (!string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        Border buttonDisabledTooltip = button.FindChild<Border>("DisabledTooltip");
                        buttonDisabledTooltip.Visibility = Visibility.Visible;
                        buttonDisabledTooltip.ToolTip = instance.Parent.UiProdSetLockMessage;
                    }

                    buttonComboBox.IsEnabled = false;
                    buttonComboBox.SelectedIndex = string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage) ? (int)InstallationActionStateEnum.Lockeddisabled : (int)InstallationActionStateEnum.LockedManufacturer;
                }

                // Dependency-locked and ModifyLocked instances keep their index but cannot be
                // changed.
                if (instance.UiActionState == InstallationActionStateEnum.LockedDependency || instance.UiActionState == InstallationActionStateEnum.ModifyLocked)
                {
                    buttonComboBox.IsEnabled = false;
                }

                // A manufacturer lock state or a set lock message always disables the combo box
                // and shows the lock tooltip border. Lockeddisabled or Installed become
                // Lockeddisabled outside Repair and LockedManufacturer in Repair. Any other state
                // becomes LockedManufacturer.
                if (instance.UiActionState == InstallationActionStateEnum.LockedManufacturer ||
                    !string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                {
                    if (!string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage))
                    {
                        Border buttonDisabledTooltip = button.FindChild<Border>("DisabledTooltip");
                        buttonDisabledTooltip.Visibility = Visibility.Visible;
                        buttonDisabledTooltip.ToolTip = instance.Parent.UiProdSetLockMessage;
                    }

                    if (instance.UiActionState == InstallationActionStateEnum.Lockeddisabled
                        || instance.UiActionState == InstallationActionStateEnum.Installed)
                    {
                        if (DialogConnector.Obj.RunMode != InstallStateEnum.Repair)
                        {
                            instance.UiActionState = InstallationActionStateEnum.Lockeddisabled;
                            buttonComboBox.IsEnabled = false;
                            buttonComboBox.SelectedIndex = (int)InstallationActionStateEnum.Lockeddisabled;
                        }
                        else
                        {
                            instance.UiActionState = InstallationActionStateEnum.LockedManufacturer;
                            buttonComboBox.IsEnabled = false;
                            buttonComboBox.SelectedIndex = (int)InstallationActionStateEnum.LockedManufacturer;
                        }
                    }
                    else
                    {
                        instance.UiActionState = InstallationActionStateEnum.LockedManufacturer;
                        buttonComboBox.IsEnabled = false;
                        buttonComboBox.SelectedIndex = (int)InstallationActionStateEnum.LockedManufacturer;
                    }
                }
                else if (!string.IsNullOrEmpty(instance.Parent.UiProdSetWarnMessage))
                {
                    // A warning only shows the tooltip border; the combo box stays enabled.
                    Border buttonDisabledTooltip = button.FindChild<Border>("DisabledTooltip");
                    buttonDisabledTooltip.Visibility = Visibility.Visible;
                    buttonDisabledTooltip.ToolTip = instance.Parent.UiProdSetWarnMessage;
                }

                // Passes the lock message when present, otherwise the warning message. SetTooltip
                // uses it only for LockedManufacturer.
                SetTooltip(button, instance.UiActionState, !string.IsNullOrEmpty(instance.Parent.UiProdSetLockMessage) ? instance.Parent.UiProdSetLockMessage : instance.Parent.UiProdSetWarnMessage);

                Popup popupCtrl = buttonComboBox.FindChild<Popup>("PART_Popup");
                // A zero-sized popup keeps the drop-down list from appearing. Opening the
                // drop-down therefore acts as a click handled by OnContentComboOnDropDownOpened.
                popupCtrl.Width = 0;
                popupCtrl.Height = 0;

                buttonComboBox.DropDownOpened -= OnContentComboOnDropDownOpened;
                // Removing before adding keeps repeated Loaded events from attaching the same
                // handler twice.
                buttonComboBox.DropDownOpened += OnContentComboOnDropDownOpened;
                // Mouse wheel and keyboard input are swallowed, so the selection changes only
                // through the drop-down handler.
                buttonComboBox.PreviewMouseWheel += (o, eventArgs) => { eventArgs.Handled = true; };
                buttonComboBox.PreviewKeyDown += (o, eventArgs) => { eventArgs.Handled = true; };

                SelectionChangedBehaviour.IsDisabled = false;
            };

            if (instanceButton)
            {
                // Instance buttons are indented by 20, start unchecked, and carry the instance
                // ident and name.
                button.Margin = new Thickness(20, 5, 0, 0);
                button.IsChecked = false;
                button.Uid = instance.UiIdent;
                button.Content = instance.UiName;
                button.ToolTip = instance.UiToolTip;
            }
            else
            {
                // Set buttons carry "_" plus the representative instance's ident, which keeps them
                // distinct from instance button Uids.
                button.Uid = "_" + instance.UiIdent;
                button.Content = instance.Parent.UiName;
                button.ToolTip = instance.UiToolTip;

                string uniqueProductName = productSetInstances.First().Parent.UniqueProductSetName;
                if (instance.Parent.UniqueProductSetName == uniqueProductName)
                {
                    button.IsChecked = true;
                    SetProductSetDetails(instance.Parent);
                }
            }

            return button;
        }

        /// <summary>
        /// Turns opening the drop-down into a toggle. While the mouse is over the combo box, any
        /// index above 0 becomes 0 and 0 becomes 1. For example, index 2 becomes 0. The drop-down
        /// is always closed again.
        /// </summary>
        private static void OnContentComboOnDropDownOpened(object o, EventArgs eventArgs)
        {
            if (o is ComboBox comboBox)
            {
                if (comboBox.IsMouseOver)
                {
                    comboBox.SelectedIndex = comboBox.SelectedIndex > 0 ? 0 : 1;
                }

                comboBox.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Sets the tooltip of the combo box inside the button according to the action state. The
        /// message is used only for LockedManufacturer; when it is empty, that state leaves the
        /// tooltip unchanged.
        /// </summary>
        internal static void SetTooltip(ToggleButton toggleButton, InstallationActionStateEnum value, string message = null)
        {
            ComboBox btnCombo = toggleButton.GetChild<ComboBox>();

            switch (value)
            {
                case InstallationActionStateEnum.ModifyUninstall:
                    btnCombo.ToolTip = string.Format(Properties.Resources.Click_to_prevent_deinstall, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;

                case InstallationActionStateEnum.LockedDependency:
                    // Lists every set that depends on this instance's set and has an instance in
                    // the Uninstall state, one line each. A line break goes between entries but
                    // not after the last. With no such set, a generic hint about the main product
                    // set is shown instead.
                    DsProductSetInstance depChildInstance = DialogConnector.Obj.GetProductSetInstanceDetailsByUiIdent(toggleButton.Uid);
                    List<DsProductSet> parents = DialogConnector.Obj.ProductSets.Where(e => e.ProductSetDependencies.Contains(depChildInstance.Parent.UniqueProductSetName) && e.DsProductSetInstances.Any(f => f.UiActionState == InstallationActionStateEnum.Uninstall)).ToList();
                    if (parents.Any())
                    {
                        btnCombo.ToolTip = string.Empty;
                        foreach (DsProductSet set in parents)
                        {
                            btnCombo.ToolTip += string.Format(Properties.Resources.Clear_X_to_deselect_this_product_set, set.UiName, DialogConnector.Obj.ItemNameSingular.ToLower());
                            if (!set.Equals(parents.Last()))
                            {
                                btnCombo.ToolTip += Environment.NewLine;
                            }
                        }

                        break;
                    }
                    else
                    {
                        btnCombo.ToolTip = string.Format(Properties.Resources.Click_the_main_product_set_to_deselect, DialogConnector.Obj.ItemNameSingular.ToLower());
                        break;
                    }

                case InstallationActionStateEnum.LockedManufacturer:
                    if (!string.IsNullOrEmpty(message))
                    {
                        btnCombo.ToolTip = message;
                        break;
                    }

                    break;

                case InstallationActionStateEnum.Lockeddisabled:
                    // Uses a repair or cannot-modify text when several sets exist. For a single
                    // set it says the selection cannot be changed.
                    if (DialogConnector.Obj.ProductSets.Count() > 1)
                    {
                        btnCombo.ToolTip = DialogConnector.Obj.RunMode == InstallStateEnum.Repair ? Properties.Resources.Has_to_be_repaired : Properties.Resources.Could_not_be_modified;
                    }
                    else
                    {
                        btnCombo.ToolTip = Properties.Resources.Product_SetTooltip_Selection_can_not_be_changed_;
                    }

                    break;

                case InstallationActionStateEnum.Uninstall:
                    btnCombo.ToolTip = string.Format(Properties.Resources.Click_to_cancel_the_installation, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;

                case InstallationActionStateEnum.Installed:
                    btnCombo.ToolTip = DialogConnector.Obj.RunMode == InstallStateEnum.Repair ? string.Format(Properties.Resources.Click_to_repair, DialogConnector.Obj.ItemNameSingular.ToLower()) : string.Format(Properties.Resources.Click_to_deinstall, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;

                case InstallationActionStateEnum.Install:
                    btnCombo.ToolTip = DialogConnector.Obj.RunMode == InstallStateEnum.Repair ? string.Format(Properties.Resources.Click_to_repair, DialogConnector.Obj.ItemNameSingular.ToLower()) : string.Format(Properties.Resources.Click_to_install, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;

                case InstallationActionStateEnum.RepairUninstall:
                    btnCombo.ToolTip = string.Format(Properties.Resources.Click_to_cancel_the_repair, DialogConnector.Obj.ItemNameSingular.ToLower());
                    break;
                case InstallationActionStateEnum.ModifyLocked:
                    btnCombo.ToolTip = Properties.Resources.Update_Is_Mandatory;
                    break;
                // An unhandled state gets the generic error tooltip.
                default:
                    btnCombo.ToolTip = Properties.Resources.Tooltip_Error;
                    break;
            }
        }

        /// <summary>
        /// Caps the left column so the right column keeps about half its width plus 5 pixels. For
        /// example, a right column of 9 gives floor(4.5) + 5 = 9, so with an 800-wide root the left
        /// column is capped at 791.
        /// </summary>
        internal static void OnProductSetGridSplitterResizeDragCompleted(object sender, EventArgs e)
        {
            if (_obj == null)
            {
                return;
            }

            int jump = (int)Math.Floor(_obj.ProductGrid.ColumnDefinitions[1].ActualWidth / 2) + 5;
            if (_obj.ProductGrid.ColumnDefinitions[0].ActualWidth > (_obj.ContentRoot.ActualWidth - jump))
            {
                _obj.ProductGrid.ColumnDefinitions[0].Width = new GridLength(_obj.ContentRoot.ActualWidth - jump);
            }
        }

        #region IContent

        /// <summary>
        /// Called when the content is about to be navigated from.
        /// </summary>
        /// <param name="e">The navigation event arguments.</param>
        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // The post-install checkbox setup runs only when no file was loaded from the command
            // line.
            if (string.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
            {
                Pages.Release.SetPostInstallCheckboxRunIm();
            }

            Logger.Instance.LogTraceMessage("Leaving selection dialog page. Selection status:");
            // Logs the UniqueProductSetName, InstanceId and UiActionState of every instance as a
            // trace of the selection being left.
            IEnumerable<DsProductSet> productSets = DialogConnector.Obj.ProductSets;
            foreach (DsProductSet dsProductSet in productSets)
            {
                foreach (DsProductSetInstance dsProductInstance in dsProductSet.DsProductSetInstances)
                {
                    Logger.Instance.LogTraceMessage(string.Format("UniqueProductSetName: {0} {1}: UiActionState: '{2}'", dsProductSet.UniqueProductSetName, dsProductInstance.InstanceId, dsProductInstance.UiActionState));
                }
            }
        }

        /// <summary>
        /// Called when the content has been navigated from.
        /// </summary>
        /// <param name="e">The navigation event arguments.</param>
        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            MainWindowViewModel mainWindowViewModel = (MainWindowViewModel)MainWindow.Obj.DataContext;
            // Clears the search and hides the search box and the disk-space item. Those exist only
            // while this page is shown.
            mainWindowViewModel.__SearchBoxEmptyCommand.Execute(null);
            Pages.Release.ShowLeftDiskSpaceItem(false);
            MainWindow.SearchBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Called when the content has been navigated to.
        /// </summary>
        /// <param name="e">The navigation event arguments.</param>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Each flag is consumed once and reset. Returning from the path dialog promotes the
            // global installation path, and returning from the welcome dialog rebuilds the set
            // list.
            if (DialogConnector.Obj.PathDialogLeft)
            {
                DialogConnector.Obj.PromoteNewTargetDirToCore(DialogConnector.Obj.GlobalInstallationPath);
                DialogConnector.Obj.PathDialogLeft = false;
            }

            if (DialogConnector.Obj.WelcomeDialogLeft)
            {
                SetProductSetList();
                DialogConnector.Obj.WelcomeDialogLeft = false;
            }

            List<DiskSpaceItem> diskSpaceItemList = DialogConnector.Obj.GetDiskSpace();
            Pages.Release.SetDiskSpaceItems(diskSpaceItemList);
            Pages.Release.ShowLeftDiskSpaceItem(true);
            // OnContextIdle is queued at ContextIdle priority, so it runs after the dispatcher has
            // handled higher-priority work such as layout and Loaded events for the new buttons.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(OnContextIdle));

            MainWindow.SearchBox.Visibility = Visibility.Visible;

            // On each arrival, SaveAsAccepted is cleared on every EULA except the one with the
            // excluded name.
            foreach (DsEulaConfiguration dsEulaConfiguration in DialogConnector.Obj.DsEulaConfigurationsDvdConfig.Where(eula => !eula.UniqueEulaName.Equals("torneTec_EULA")))
            {
                dsEulaConfiguration.SaveAsAccepted = false;
            }

            // In config-only runs without a loaded file, acceptance of those EULAs is also cleared
            // and each reset is logged.
            if (MsCmdLineStates.Configonly && string.IsNullOrEmpty(MsCmdLineStates.LoadFileName))
            {
                foreach (DsEulaConfiguration dsEulaConfiguration in DialogConnector.Obj.DsEulaConfigurationsDvdConfig.Where(eula => !eula.UniqueEulaName.Equals("torneTec_EULA")))
                {
                    dsEulaConfiguration.EulaAccepted = false;
                    Logger.Instance.LogInfoMessage("EULA acceptance was reset to: " + dsEulaConfiguration.UniqueEulaName + " = " + dsEulaConfiguration.EulaAccepted);
                }
            }
        }

        #endregion

        /// <summary>
        /// Chooses the set to show first. Outside Repair it is the first set. In Repair it is the
        /// first set with an Installed instance and no lock message, falling back to any set with
        /// an Installed instance. When no set qualifies, nothing is selected, but the title is
        /// still refreshed and the error section collapsed.
        /// </summary>
        private void OnContextIdle()
        {
            DsProductSet selectedProductSet;
            if (DialogConnector.Obj.RunMode != InstallStateEnum.Repair)
            {
                selectedProductSet = DialogConnector.Obj.ProductSets.FirstOrDefault();
            }
            else
            {
                DsProductSet set = DialogConnector.Obj.ProductSets.Where(ee => ee.DsProductSetInstances.Any(ff => ff.UiActionState == InstallationActionStateEnum.Installed)).FirstOrDefault(ee => string.IsNullOrEmpty(ee.UiProdSetLockMessage));
                if (set == null)
                {
                    set = DialogConnector.Obj.ProductSets.FirstOrDefault(ee => ee.DsProductSetInstances.Any(ff => ff.UiActionState == InstallationActionStateEnum.Installed));
                }

                selectedProductSet = set;
            }

            if (selectedProductSet != null)
            {
                ((ProductsViewModel)Obj.DataContext).__SelectProductSetCommand.Execute(selectedProductSet.UiName);
            }

            ((ProductsViewModel)_obj.DataContext).SetProductsTitle();
            ((ProductsViewModel)_obj.DataContext).__PsErrorExpanded = false;
        }
    }
}
