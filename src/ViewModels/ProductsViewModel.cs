using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    /// <summary>
    /// Holds the texts, visibilities and commands of the product selection page; the state of the
    /// product list itself lives in the shared panel that the commands receive.
    /// </summary>
    public class ProductsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        #region private members

        private Visibility _detailProductListVisible;
        private Visibility _loadPreSelectionVisibility;
        private string _detailName = string.Empty;
        private bool _detailSelected;
        private string _detailProductList = string.Empty;
        private string _detailProductDependencyList = string.Empty;
        private string _detailProductDescription = string.Empty;
        /// <summary>
        /// Collapsed until an image Uri is set and its file is found on disk.
        /// </summary>
        private Visibility _detailProductImageVisibility = Visibility.Collapsed;
        private Uri _detailProductImage;
        /// <summary>
        /// Backs __ItemText, the count text for the selected items, which starts empty rather than
        /// null.
        /// </summary>
        private string __itemText = string.Empty;
        private string _productsTitle;
        private string _productLoadLink;
        private string _productSelectAllLink;
        private string _productLoadTooltip;
        private string _productSelectAllTooltip;
        private Visibility _detailProductSetRestrictionsVisible;
        private bool _psErrorExpanded;
        private string _detailProductSetRestrictionsDetails;
        private string _detailProductSetRestrictionsFirstComment;
        private string _detailProductSetRestrictionsSecondComment;

        #endregion

        #region Commands

        /// <summary>
        ///     Show details for the selected product set instance
        /// </summary>
        public System.Windows.Input.ICommand __ShowProductsSetInstanceCommand { get; private set; }

        /// <summary>
        ///     Select or deselect the product set and update the list of products
        /// </summary>
        public System.Windows.Input.ICommand __SelectProductSetCommand { get; private set; }

        /// <summary>
        ///     Select all product sets recursively over all dependencies
        /// </summary>
        public System.Windows.Input.ICommand __SelectProductSetDependencyCommand { get; private set; }

        /// <summary>
        ///     Select all product sets
        /// </summary>
        public System.Windows.Input.ICommand __SelectAllProductSetCommand { get; private set; }

        /// <summary>
        ///     Load a pre-selection file
        /// </summary>
        public System.Windows.Input.ICommand __LoadPreSelectionCommand { get; private set; }

        #endregion

        #region visibility properties to hinder animation errors

        /// <summary>
        ///     Product title
        /// </summary>
        public string __DetailProductTitle { get; private set; }

        /// <summary>
        ///     Sets the visibility of the list of affected products.
        /// </summary>
        public Visibility __DetailProductListVisible
        {
            get { return _detailProductListVisible; }

            set
            {
                // Every setter below returns early on an equal value, so bindings are notified
                // only on a real change; this keeps repeated assignments from restarting
                // visibility animations.
                if (_detailProductListVisible == value) return;
                _detailProductListVisible = value;
                OnPropertyChanged("__DetailProductListVisible");
            }
        }

        /// <summary>
        ///     Sets the visibility of the hyperlink for loading a preselection
        /// </summary>
        public Visibility __LoadPreSelectionVisibility
        {
            get { return _loadPreSelectionVisibility; }

            set
            {
                if (_loadPreSelectionVisibility == value) return;
                _loadPreSelectionVisibility = value;
                OnPropertyChanged("__LoadPreSelectionVisibility");
            }
        }

        /// <summary>
        ///     Dependency title
        /// </summary>
        public string __DetailProductDependencyTitle { get; private set; }

        /// <summary>
        ///     Description title
        /// </summary>
        public string __DetailProductDescriptionTitle { get; private set; }

        /// <summary>
        ///     Selected product name
        /// </summary>
        public string __DetailName
        {
            get { return _detailName; }

            set
            {
                if (_detailName == value) return;
                _detailName = value;
                OnPropertyChanged("__DetailName");
            }
        }

        /// <summary>
        ///     text for the text block which shows the selected item count
        /// </summary>
        public string __ItemText
        {
            get { return __itemText; }

            set
            {
                // String comparison is by value, so setting an equal text again raises no notice.
                if (__itemText == value) return;
                __itemText = value;
                OnPropertyChanged("__ItemText");
            }
        }

        /// <summary>
        ///     Toggle button for selection of a product
        /// </summary>
        public bool __DetailSelected
        {
            get { return _detailSelected; }

            set
            {
                if (_detailSelected == value) return;
                _detailSelected = value;
                OnPropertyChanged("__DetailSelected");
            }
        }

        /// <summary>
        ///     The list of affected products.
        /// </summary>
        public string __DetailProductList
        {
            get { return _detailProductList; }

            set
            {
                if (_detailProductList == value) return;
                _detailProductList = value;
                OnPropertyChanged("__DetailProductList");
            }
        }

        /// <summary>
        ///     The dependencies of a selected product.
        /// </summary>
        public string __DetailProductDependencyList
        {
            get { return _detailProductDependencyList; }

            set
            {
                if (_detailProductDependencyList == value) return;
                _detailProductDependencyList = value;
                OnPropertyChanged("__DetailProductDependencyList");
            }
        }

        /// <summary>
        ///     The description of the selected product.
        /// </summary>
        public string __DetailProductDescription
        {
            get { return _detailProductDescription; }

            set
            {
                if (_detailProductDescription == value) return;
                _detailProductDescription = value;
                OnPropertyChanged("__DetailProductDescription");
            }
        }

        /// <summary>
        ///     Sets the detail image of the product
        /// </summary>
        public Uri __DetailProductImage
        {
            get { return _detailProductImage; }

            set
            {
                // Uri equality decides whether the image is reloaded; setting an equal Uri skips
                // both the notice and the file check.
                if (_detailProductImage == value) return;
                _detailProductImage = value;
                OnPropertyChanged("__DetailProductImage");

                // Visibility follows whether the file exists on disk at the time of setting, so an
                // image created later stays hidden until the Uri is set again. The Uri is used
                // through LocalPath, so it is expected to be a file Uri, and a null value fails
                // here after the change notice has already been raised.
                FileInfo file = new FileInfo(value.LocalPath);
                __DetailProductImageVisibility = file.Exists ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        ///     Sets the visibilty of the detail image
        /// </summary>
        public Visibility __DetailProductImageVisibility
        {
            get { return _detailProductImageVisibility; }

            set
            {
                if (_detailProductImageVisibility == value) return;
                _detailProductImageVisibility = value;
                OnPropertyChanged("__DetailProductImageVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the restrictions of a product set
        /// </summary>
        public Visibility __DetailProductSetRestrictionsVisible
        {
            get { return _detailProductSetRestrictionsVisible; }

            set
            {
                if (_detailProductSetRestrictionsVisible == value) return;
                _detailProductSetRestrictionsVisible = value;
                OnPropertyChanged("__DetailProductSetRestrictionsVisible");
            }
        }

        /// <summary>
        /// Indicates whether the restrictions are expanded or collapsed
        /// </summary>
        public bool __PsErrorExpanded
        {
            get { return _psErrorExpanded; }

            set
            {
                if (_psErrorExpanded == value) return;
                _psErrorExpanded = value;
                OnPropertyChanged("__PsErrorExpanded");
            }
        }

        /// <summary>
        /// Gets or sets the details of all restrictions of a product set
        /// </summary>
        public string __DetailProductSetRestrictionsDetails
        {
            get { return _detailProductSetRestrictionsDetails; }

            set
            {
                if (_detailProductSetRestrictionsDetails == value) return;
                _detailProductSetRestrictionsDetails = value;
                OnPropertyChanged("__DetailProductSetRestrictionsDetails");
            }
        }

        /// <summary>
        /// Gets or sets the first comment of the restrictions of a product set
        /// </summary>
        public string __DetailProductSetRestrictionsFirstComment
        {
            get { return _detailProductSetRestrictionsFirstComment; }

            set
            {
                if (_detailProductSetRestrictionsFirstComment == value) return;
                _detailProductSetRestrictionsFirstComment = value;
                OnPropertyChanged("__DetailProductSetRestrictionsFirstComment");
            }
        }

        /// <summary>
        /// Gets or sets the second comments of the restrictions of a selected product set
        /// </summary>
        public string __DetailProductSetRestrictionsSecondComment
        {
            get { return _detailProductSetRestrictionsSecondComment; }

            set
            {
                if (_detailProductSetRestrictionsSecondComment == value) return;
                _detailProductSetRestrictionsSecondComment = value;
                OnPropertyChanged("__DetailProductSetRestrictionsSecondComment");
            }
        }

        #endregion

        #region public members

        /// <summary>
        ///     Gets the selection page title.
        /// </summary>
        public string __TitleSelection
        {
            // Read on every access with no change notice, so a binding shows the title as it was
            // when first evaluated.
            get { return DialogConnector.Obj.SelectionPageTitle; }
        }

        /// <summary>
        ///     The title of the product list.
        /// </summary>
        public string __ProductsTitle
        {
            get => _productsTitle;
            private set
            {
                if (_productsTitle == value) return;
                _productsTitle = value;
                OnPropertyChanged(nameof(__ProductsTitle));
            }
        }

        /// <summary>
        ///     The title of the load link.
        /// </summary>
        public string __ProductLoadLink
        {
            get => _productLoadLink;
            set
            {
                if (_productLoadLink == value) return;
                _productLoadLink = value;
                OnPropertyChanged(nameof(__ProductLoadLink));
            }
        }

        /// <summary>
        ///     The title of the select all link.
        /// </summary>
        public string __ProductSelectAllLink
        {
            get => _productSelectAllLink;
            set
            {
                if (_productSelectAllLink == value) return;
                _productSelectAllLink = value;
                OnPropertyChanged(nameof(__ProductSelectAllLink));
            }
        }

        /// <summary>
        ///     The tooltip of the load link.
        /// </summary>
        public string __ProductLoadTooltip
        {
            get => _productLoadTooltip;
            set
            {
                if (_productLoadTooltip == value) return;
                _productLoadTooltip = value;
                OnPropertyChanged(nameof(__ProductLoadTooltip));
            }
        }

        /// <summary>
        ///     The tooltip of the select all link.
        /// </summary>
        public string __ProductSelectAllTooltip
        {
            get => _productSelectAllTooltip;
            set
            {
                if (_productSelectAllTooltip == value) return;
                _productSelectAllTooltip = value;
                OnPropertyChanged(nameof(__ProductSelectAllTooltip));
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsViewModel"/> class.
        /// </summary>
        /// <param name="listcontainer">The existing stackpanel holding the products.</param>
        public ProductsViewModel(ref StackPanel listcontainer)
        {
            // The command that shows a set's details takes no container, while every selecting
            // command shares the same panel, so all selection changes act on one list of products.
            this.__ShowProductsSetInstanceCommand = new ShowProductsSetInstanceCommand();
            this.__SelectProductSetCommand = new SelectProductsSetCommand(listcontainer);
            this.__SelectProductSetDependencyCommand = new SelectProductSetDependencyCommand(listcontainer);
            this.__SelectAllProductSetCommand = new SelectAllProductSetsCommand(listcontainer);
            this.__LoadPreSelectionCommand = new LoadPreSelectionCommand(listcontainer);

            // These assignments run through the setters, so each raises its change notice while
            // the view model is still being built.
            this.__DetailProductTitle = Resources.TitleProducts;
            this.__DetailProductListVisible = Visibility.Visible;

            // Both titles are formatted once with the singular item name at construction, so a
            // later change to that name is not reflected, and these properties raise no change
            // notice.
            __DetailProductDependencyTitle =
                string.Format(Resources.DetailProductDependencyTitle,
                    DialogConnector.Obj.ItemNameSingular);

            __DetailProductDescriptionTitle =
                string.Format(Resources.DetailProductDescriptionTitle,
                    DialogConnector.Obj.ItemNameSingular);

            // The load link starts hidden and becomes visible only through the setter, so the page
            // shows no load option until something enables it.
            this.__LoadPreSelectionVisibility = Visibility.Hidden;
            this.__ProductLoadLink = Resources.ProductsViewModel_ProductsViewModel_load;
            this.__ProductLoadTooltip =
                Resources.ProductsViewModel_ProductsViewModel_Loads_a_preselection_file;
            // Restriction details start expanded so the first set with restrictions shows them
            // without a click.
            this.__PsErrorExpanded = true;
        }

        /// <summary>
        /// Sets the list title, the select-all link and its tooltip from the current run mode, so
        /// it must run after RunMode is known and again whenever it changes.
        /// </summary>
        public void SetProductsTitle()
        {
            // The run mode name is lowercased into the title; for example a RunMode of Modify
            // gives "modify" in the formatted text.
            __ProductsTitle = string.Format(
                Resources.ProductsTitle,
                DialogConnector.Obj.RunMode.ToString().ToLower());

            // Set product select all link
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify)
            {
                // In Modify mode the same link restores the starting configuration instead of
                // selecting everything, so the link text and tooltip change together.
                this.__ProductSelectAllLink = @"revert";
                this.__ProductSelectAllTooltip = Resources.Revert_to_start_configuration;
                return;
            }
            else
            {
                this.__ProductSelectAllLink = @"all";
                // Only the install path reaches the SetDetails(null) call below, because the
                // Modify branch returns early; the Modify run therefore keeps the current details
                // shown.
                this.__ProductSelectAllTooltip = string.Format(Resources.Select_all_products,
                    DialogConnector.Obj.ItemNamePlural.ToLower());
            }

            // reinitialize the tree view
            SelectProductSetDependencyCommand.SetDetails(null);
        }

        #endregion
    }
}
