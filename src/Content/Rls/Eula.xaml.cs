using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
	/// <summary>
	/// Middle part of a page displaying the eula mark-up-document.
	/// </summary>
	/// <inheritdoc cref="ContentBase" />
	public partial class Eula : ContentBase, IContent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Eula"/> class.
		/// </summary>
		public Eula()
		{
			// Must run first: RtfBox, Scroll and the bound controls exist only after this.
			InitializeComponent();

			// The view model is created per page, loads the document into RtfBox, and is then
			// published on the main window's view model for outside access.
			this.DataContext = new EulaViewModel();
			((EulaViewModel)this.DataContext).__RtfReloadCommand.Execute(RtfBox);


			// Throws if MainWindow.Obj is not set yet or its DataContext is not a
			// MainWindowViewModel.
			MainWindowViewModel viewModel = (MainWindowViewModel)MainWindow.Obj.DataContext;
			viewModel.TornetecEulaViewModel = (EulaViewModel)this.DataContext;
		}

		private void CbxEulaToolTipOpening(object sender, System.Windows.Controls.ToolTipEventArgs e)
		{
			System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
			// The tooltip is recomputed each time it opens, so it matches the current state; an
			// indeterminate (null) box is treated like an unchecked one.
			if (checkBox.IsChecked.HasValue)
			{
				if (checkBox.IsChecked.Value)
				{
					checkBox.ToolTip = Properties.Resources.CbxEulaToolTip_Click_to_not_agree;
				}
				else
				{
					checkBox.ToolTip = Properties.Resources.CbxEulaToolTip_Click_to_agree;
				}
			}
			else
			{
				checkBox.ToolTip = Properties.Resources.CbxEulaToolTip_Click_to_agree;
			}
		}

		private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Hyperlink link = (Hyperlink)sender;
			// Hands the link's address to the shell's default handler; a link without NavigateUri
			// throws here.
			Process.Start(link.NavigateUri.ToString());
		}

		/// <summary>
		/// Raised when this page is navigated to
		/// The User Interface can be modified here
		/// </summary>
		/// <param name="e"></param>
		/// <inheritdoc />
		new public void OnNavigatedTo(NavigationEventArgs e)
		{
			// new hides the base method, so the base is called explicitly for its logging and key
			// handling; calls through a ContentBase reference reach only the base version.
			base.OnNavigatedTo(e);
			((EulaViewModel)this.DataContext).CheckBoxAgreeChecked = DialogConnector.Obj.ReadEulaAcceptedStateFromEntities("torneTec_EULA");
			// Each visit starts reading at the top of the document.
			Scroll.ScrollToTop();
		}

		private void CbxEula_Checked(object sender, RoutedEventArgs e)
		{
			Logger.Instance.LogTraceMessage($"User checked checkbox to agree torneTec_EULA '{dlaTitle.Text}' EULA document: {((EulaViewModel)this.DataContext).ReadFileFullPathName}");
		}

		private void CbxEula_Unchecked(object sender, RoutedEventArgs e)
		{
			Logger.Instance.LogTraceMessage($"User unchecked checkbox to disagree torneTec_EULA '{dlaTitle.Text}' EULA document: {((EulaViewModel)this.DataContext).ReadFileFullPathName}");
		}
	}
}
