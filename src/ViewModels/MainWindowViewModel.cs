/*
 * Supplies the main window's bindings: release and header texts, URLs, search box state and
 * tooltips, three commands, and the view models of custom EULA dialogs. Each setter skips an
 * unchanged value and otherwise raises PropertyChanged under its own name. The wnd field is read
 * from Application.Current.MainWindow when the object is created, so construction needs an
 * existing main window of type DpiAwareWindow. The constructor subscribes to that window's
 * SizeChanged, and each resize raises PropertyChanged with a null name so that every binding
 * refreshes. The constructor also fills the search box with its starting texts from resources.
 */
using FirstFloor.ModernUI.Windows.Controls;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels {
    public class MainWindowViewModel : BaseViewModel, INotifyPropertyChanged {
        /// <summary>
        /// Field initializers run before the constructor body. A null MainWindow makes the
        /// SizeChanged subscription throw, and a main window of another type fails this cast.
        /// </summary>
        private DpiAwareWindow wnd = (DpiAwareWindow)Application.Current.MainWindow;
        private String _releaseLabel;
        private String _releaseMode;
        private String _releaseUrl;
        private String _baseUrl;
        private Boolean _searchNextButtonEnable;
        private Boolean _searchPreviousButtonEnable;
        private String _blankSearchPhrase;
        private String _searchBoxResultMarked;
        private String _searchBoxResultTotal;
        private String _searchPhraseTooltip;
        private String _searchPreviousTooltip;
        private String _searchNextTooltip;
        private String _searchCloseTooltip;

        /// <summary>
        /// Unlike the other two commands, this one has a public setter, so it can be replaced after
        /// construction.
        /// </summary>
        public ICommand __UrlCommand { get; set; }

        public ICommand __SearchBoxStepCommand { get; private set; }

        public ICommand __SearchBoxEmptyCommand { get; private set; }

        public string __ReleaseLabel {
            get { return _releaseLabel; }
            // String equality compares text, so assigning an equal string raises no notification.
            set {
                if (_releaseLabel == value)
                    return;
                _releaseLabel = value;

                OnPropertyChanged("__ReleaseLabel");
            }
        }

        public string __ReleaseMode {
            get { return _releaseMode; }
            set {
                if (_releaseMode == value)
                    return;
                _releaseMode = value;

                OnPropertyChanged("__ReleaseMode");
            }
        }


        /// <summary>
        /// Starts with the localized title from resources, read when the view model is created.
        /// </summary>
        private string __releaseTitle = Resources.MainWindow_SetNavigationMode_torneTec_Setup;
        public string __ReleaseTitle {
            get => __releaseTitle;
            set {
                if (__releaseTitle == value)
                    return;
                __releaseTitle = value;

                OnPropertyChanged(nameof(__ReleaseTitle));
            }
        }

        /// <summary>
        /// A fixed starting text that is not taken from resources.
        /// </summary>
        private string __leftBarTitle = "SETUP";
        public string __LeftBarTitle {
            get => __leftBarTitle;
            set {
                if (__leftBarTitle == value)
                    return;
                __leftBarTitle = value;

                OnPropertyChanged(nameof(__LeftBarTitle));
            }
        }

        public string __ReleaseUrl {
            get { return _releaseUrl; }
            set {
                if (_releaseUrl == value)
                    return;
                _releaseUrl = value;

                OnPropertyChanged("__ReleaseUrl");
            }
        }

        public string __BaseUrl {
            get { return _baseUrl; }
            set {
                if (_baseUrl == value)
                    return;
                _baseUrl = value;

                OnPropertyChanged("__BaseUrl");
            }
        }

        public Boolean __SearchNextButtonEnable {
            get => _searchNextButtonEnable;
            set {
                if (_searchNextButtonEnable == value)
                    return;
                _searchNextButtonEnable = value;

                OnPropertyChanged(nameof(__SearchNextButtonEnable));
            }
        }

        public Boolean __SearchPreviousButtonEnable {
            get => _searchPreviousButtonEnable;
            set {
                if (_searchPreviousButtonEnable == value)
                    return;
                _searchPreviousButtonEnable = value;

                OnPropertyChanged(nameof(__SearchPreviousButtonEnable));
            }
        }

        public string __BlankSearchPhrase {
            get => _blankSearchPhrase;
            set {
                if (_blankSearchPhrase == value)
                    return;
                _blankSearchPhrase = value;

                OnPropertyChanged(nameof(__BlankSearchPhrase));
            }
        }

        public string __SearchBoxResultMarked {
            get => _searchBoxResultMarked;
            set {
                if (_searchBoxResultMarked == value)
                    return;
                _searchBoxResultMarked = value;

                OnPropertyChanged(nameof(__SearchBoxResultMarked));
            }
        }

        public string __SearchBoxResultTotal {
            get => _searchBoxResultTotal;
            set {
                if (_searchBoxResultTotal == value)
                    return;
                _searchBoxResultTotal = value;

                OnPropertyChanged(nameof(__SearchBoxResultTotal));
            }
        }

        public string __SearchPhraseTooltip {
            get => _searchPhraseTooltip;
            set {
                if (_searchPhraseTooltip == value)
                    return;
                _searchPhraseTooltip = value;

                OnPropertyChanged(nameof(__SearchPhraseTooltip));
            }
        }

        public string __SearchPreviousTooltip {
            get => _searchPreviousTooltip;
            set {
                if (_searchPreviousTooltip == value)
                    return;
                _searchPreviousTooltip = value;

                OnPropertyChanged(nameof(__SearchPreviousTooltip));
            }
        }

        public string __SearchNextTooltip {
            get => _searchNextTooltip;
            set {
                if (_searchNextTooltip == value)
                    return;
                _searchNextTooltip = value;

                OnPropertyChanged(nameof(__SearchNextTooltip));
            }
        }

        public string __SearchCloseTooltip {
            get => _searchCloseTooltip;
            set {
                if (_searchCloseTooltip == value)
                    return;
                _searchCloseTooltip = value;

                OnPropertyChanged(nameof(__SearchCloseTooltip));
            }
        }

        /// <summary>
        /// Starts as an empty list in the constructor. ResetCustomEulaCheckBoxStatus enumerates it,
        /// so replacing it with null through the public setter would make that call throw.
        /// </summary>
        public List<EulaViewModel2> CustomEulaDialogModels { get; set; }

        /// <summary>
        /// Not assigned here and not touched by ResetCustomEulaCheckBoxStatus.
        /// </summary>
        public EulaViewModel TornetecEulaViewModel { get; set; }

        public MainWindowViewModel() {

            // Through this handler, the window's event holds a reference to this view model.
            wnd.SizeChanged += OnWndSizeChanged;

            __UrlCommand = new UrlCommand();
            __SearchBoxStepCommand = new SearchBoxStepCommand();
            __SearchBoxEmptyCommand = new SearchBoxEmptyCommand();
            // Both step buttons start enabled.
            __SearchNextButtonEnable = true;
            __SearchPreviousButtonEnable = true;
            // The singular item name fills the placeholder in the localized search prompt.
            __BlankSearchPhrase = string.Format(Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
            // Both result counters start as a dash.
            __SearchBoxResultMarked = "-";
            __SearchBoxResultTotal = "-";
            __SearchPhraseTooltip = Resources.Enter_a_text_be_searched;
            __SearchPreviousTooltip = Resources.Go_to_the_previous_tooltip;
            __SearchNextTooltip = Resources.Go_to_the_next_tooltip;
            __SearchCloseTooltip = Resources.Delete_the_search_results;
            CustomEulaDialogModels = new List<EulaViewModel2>();
        }

        /// <summary>
        /// Clears the agreement checkbox of every custom EULA view model in list order; an empty
        /// list does nothing.
        /// </summary>
        public void ResetCustomEulaCheckBoxStatus() {
            foreach (var viewModel in CustomEulaDialogModels) {
                viewModel.CheckBoxAgreeChecked = false;
            }
        }

        private void OnWndSizeChanged(object sender, SizeChangedEventArgs e) {
            // A null property name tells WPF that every property may have changed, so each resize
            // re-reads all bindings of this view model.
            OnPropertyChanged(null);
        }

    }
}
