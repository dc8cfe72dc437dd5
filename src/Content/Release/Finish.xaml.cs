/*
 * Code-behind for the final page, which gets a FinishViewModel; on arrival it runs a UriCommand
 * with the release page path, re-enables the main window's close button with a new
 * CloseButtonCommand, and hides the install entry that the Install page makes visible.
 */
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Finish.xaml
    /// </summary>
    public partial class Finish : ContentBase, IContent
    {
        public Finish()
        {
            InitializeComponent();
            DataContext = new FinishViewModel();
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            UriCommand cmd = new UriCommand();
            cmd.Execute("/Pages/Release.xaml");
            // Enabling the button alone is not enough; the command is replaced as well, so closing
            // from this page goes through a CloseButtonCommand built with both flags false.
            MainWindow.CloseButton.IsEnabled = true;
            MainWindow.CloseButton.Command = new CloseButtonCommand(false, false);
            // The Install page sets this back to Visible when it is shown.
            HelpViewModel.InstallVisible = Visibility.Collapsed;
        }
    }
}
