/*
 * Shows an information page whose RTF text is loaded once, when the page is built.
 */
namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Windows.Input;
    using System.Windows.Documents;
    using FirstFloor.ModernUI.Presentation;
    using ViewModels;

    /// <summary>
    /// Interaction logic for Information.xaml
    /// </summary>
    public partial class Information : ContentBase
    {
        public Information()
        {
            // The model is assigned before InitializeComponent so bindings find it on first load;
            // the reload that follows needs RtfBox, which exists only after InitializeComponent.
            DataContext = new InformationViewModel();
            InitializeComponent();
            ((InformationViewModel)DataContext).__RtfReloadCommand.Execute(RtfBox);
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink Link = (Hyperlink)sender;
            Process.Start(Link.NavigateUri.ToString());
        }
    }
}
