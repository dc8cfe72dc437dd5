/*
 * Code-behind for an information page that shows rich text: it creates an InformationViewModel and
 * passes the RtfBox control to that model's reload command, and opens clicked hyperlinks through
 * Process.Start.
 */
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Information.xaml
    /// </summary>
    public partial class Information : ContentBase, IContent
    {
        public Information()
        {
            // The DataContext is set before InitializeComponent here, but the command still runs
            // afterwards, once RtfBox exists.
            DataContext = new InformationViewModel();
            
            InitializeComponent();
                         
            ((InformationViewModel)DataContext).__RtfReloadCommand.Execute(RtfBox);
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string uri = ((Hyperlink)sender).NavigateUri.ToString();
            Process.Start(uri);
        }
    }
}
