/*
 * Shows the help page, which marks the main view model's __ReleaseMode as Help and hides the
 * search box; on leaving it restores the box and resets the navigation mode.
 */
namespace torneTec.SetupGen.MasterSetup.Content.Help
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Navigation;
    using System.Windows;
    using torneTec.SetupGen.MasterSetup.Core.Enums;
    using ViewModels;
    using torneTec.SetupGen.MasterSetup.Dialogs;

    /// <summary>
    /// Interaction logic for Help.xaml
    /// </summary>
    public partial class Help : ContentBase, IContent
    {
        /// <summary>
        /// Saved on arrival so leaving restores the search box's earlier state rather than forcing
        /// it visible.
        /// </summary>
        private Visibility backUpVisibility;
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // This cast throws if the main window's DataContext is another type.
            MainWindowViewModel mainViewModel = (MainWindowViewModel)MainWindow.Obj.DataContext;
            mainViewModel.__ReleaseMode = InstallModeEnum.Help.ToString();

            backUpVisibility = MainWindow.SearchBox.Visibility;

            MainWindow.SearchBox.Visibility = Visibility.Hidden;
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            MainWindow.SetNavigationMode();
            MainWindow.SearchBox.Visibility = backUpVisibility;
        }

        public Help()
        {
            InitializeComponent();
            this.DataContext = new HelpViewModel();
        }
    }
}
