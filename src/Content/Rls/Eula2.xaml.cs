/*
 * Shows one EULA page that is reused for several license documents. The constructor builds one
 * view model per configured EULA and stores the list on the main window's view model. Each
 * fragment navigation then picks the model whose DialogTitle matches the fragment, restores its
 * saved accepted state and reloads its RTF text. The checkbox and hyperlink handlers only set
 * tooltips, log the user's choice or open links.
 */
namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Documents;
    using System.Diagnostics;
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Navigation;
    using torneTec.SetupGen.Logging;
    using torneTec.SetupGen.MasterSetup.ViewModels;
    using torneTec.SetupGen.MasterSetup.Core;
    using Properties;
    using DialogConfiguration;

    /// <summary>
    /// Interaction logic for Eula2.xaml
    /// </summary>
    public partial class Eula2 : ContentBase
    {
        /// <summary>
        /// Set by the constructor to the most recently created page and null until then; the
        /// fragment handler reads its DataContext.
        /// </summary>
        internal static Eula2 Obj = null;

        public Eula2()
        {
            InitializeComponent();
            EulaFactory Factory = new EulaFactory();
            Obj = this;
            // The list lives on the main window's view model, so MainWindow.Obj must already be
            // set before this page is created.
            MainWindowViewModel MyCtx = (MainWindowViewModel)MainWindow.Obj.DataContext;
            MyCtx.CustomEulaDialogModels = Factory.CreateEulaModels(DialogConnector.Obj.DsEulaConfigurationsDvdConfig);
        }

        private void CbxEulaToolTipOpening(object sender, ToolTipEventArgs e)
        {
            CheckBox Cbx = sender as CheckBox;
            // IsChecked is nullable, and both null and false get the 'click to agree' tooltip.
            if (Cbx.IsChecked.HasValue && Cbx.IsChecked.Value)
            {
                Cbx.ToolTip = Properties.Resources.CbxEulaToolTip_Click_to_not_agree;
            }
            else
            {
                Cbx.ToolTip = Properties.Resources.CbxEulaToolTip_Click_to_agree;
            }
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink Link = (Hyperlink)sender;
            // Hands the link target to the shell, which opens it with the registered default
            // handler.
            Process.Start(Link.NavigateUri.ToString());
        }

        public override void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
            Logger.Instance.LogTraceMessage(Properties.Resources.Navigate_to_UI_element, e.Fragment);
            base.OnFragmentNavigation(e);
            MainWindowViewModel MyCtx = (MainWindowViewModel)MainWindow.Obj.DataContext;
            // Find returns the first model whose DialogTitle equals the fragment, or null when
            // none matches.
            this.DataContext = MyCtx.CustomEulaDialogModels.Find(n => n.DialogTitle == e.Fragment);
            var Model = this.DataContext as BaseViewModel;
            String SavedUniqueEulaName = ((EulaViewModel2)Eula2.Obj.DataContext).UniqueEulaName;
            ((EulaViewModel2)this.DataContext).CheckBoxAgreeChecked = DialogConnector.Obj.ReadEulaAcceptedStateFromEntities(SavedUniqueEulaName);
            ((EulaViewModel2)this.DataContext).__RtfReloadCommand.Execute(RtfBox);
            // Each newly selected document starts at its top rather than keeping the previous
            // scroll offset.
            Scroll.ScrollToTop();
            if (Model != null)
            {
                Model.__NextCommand?.CanExecute(true);
                Model.__BackCommand?.CanExecute(true);
                Model.__CloseCommand?.CanExecute(true);
            }
        }

        private void CbxEula_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Logger.Instance.LogTraceMessage("User checked checkbox to agree " + ((EulaViewModel2)this.DataContext).UniqueEulaName + ": '" + dlaTitle.Text + "' EULA document: <" + ((EulaViewModel2)this.DataContext).ReadFileFullPathName + ">");
        }
        private void CbxEula_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            Logger.Instance.LogTraceMessage("User unchecked checkbox to disagree " + ((EulaViewModel2)this.DataContext).UniqueEulaName + ": '" + dlaTitle.Text + "', EULA document: <" + ((EulaViewModel2)this.DataContext).ReadFileFullPathName + ">");
        }
    }
}
