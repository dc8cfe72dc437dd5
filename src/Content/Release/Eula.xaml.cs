/*
 * Code-behind for the license agreement page: it gives the page an EulaViewModel, hands the RtfBox
 * control to that model's reload command, and handles the agreement checkbox and the hyperlinks.
 * The checkbox tooltip describes what the next click will do, every check or uncheck goes to the
 * trace log with the page title, and each navigation to the page scrolls the text back to the top.
 */
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Eula.xaml
    /// </summary>
    public partial class Eula : ContentBase, IContent
    {
        public Eula()
        {
            // InitializeComponent creates the named XAML elements, so it must run before RtfBox is
            // handed to the view model's reload command below.
            InitializeComponent();
            DataContext = new EulaViewModel();
            ((EulaViewModel)DataContext).__RtfReloadCommand.Execute(RtfBox);
        }

        private void CbxEulaToolTipOpening(object sender, ToolTipEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // An indeterminate checkbox (IsChecked null) gets the same "click to agree" tooltip as
            // an unchecked one.
            if (cb.IsChecked != null)
            {
                if (cb.IsChecked.Value)
                {
                    cb.ToolTip = Resources.CbxEulaToolTip_Click_to_not_agree;
                }
                else
                {
                    cb.ToolTip = Resources.CbxEulaToolTip_Click_to_agree;
                }
            }
            else
            {
                cb.ToolTip = Resources.CbxEulaToolTip_Click_to_agree;
            }
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string uri = ((Hyperlink)sender).NavigateUri.ToString();
            // The link's address is handed to Process.Start instead of being followed inside the
            // page.
            Process.Start(uri);
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Scrolling here means each visit to the page starts at the top of the agreement, even
            // if it was scrolled earlier.
            Scroll.ScrollToTop();
        }

        private void CbxEula_Checked(object sender, RoutedEventArgs e)
        {
            torneTec.SetupGen.Logging.Logger.Instance.LogTraceMessage("User checked checkbox to agree '" + this.dlaTitle.Text + "'");
        }

        private void CbxEula_Unchecked(object sender, RoutedEventArgs e)
        {
            torneTec.SetupGen.Logging.Logger.Instance.LogTraceMessage("User unchecked checkbox to disagree '" + this.dlaTitle.Text + "'");
        }
    }
}
