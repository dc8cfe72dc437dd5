/*
 * Shows the final page with its own view model; each arrival opens the release page, enables the
 * close button with a new close command and hides the install element of the help view.
 */
namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    using System.Windows;
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.ModernUI.Windows.Navigation;
    using torneTec.SetupGen.MasterSetup.ViewModels;
    using Commands;

    /// <summary>
    /// Interaction logic for Finish.xaml
    /// </summary>
    public partial class Finish : ContentBase
    {
        public Finish()
        {
            InitializeComponent();

            DataContext = new FinishViewModel();
        }

        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            UriCommand OpenReadme = new UriCommand();
            OpenReadme.Execute("/Pages/Release.xaml");
            MainWindow.CloseButton.IsEnabled = true;
            MainWindow.CloseButton.Command = new CloseButtonCommand(false, false);

            HelpViewModel.InstallVisible = Visibility.Collapsed;
        }
    }
}
