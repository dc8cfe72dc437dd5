using System.ComponentModel;
using FirstFloor.ModernUI.Windows.Controls;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Dialogs
{
	/// <summary>
	/// Progress window of unattended runs; App creates it hidden and shows or hides it (ShowProgress, tray).
	/// </summary>
	public partial class ProgressDlg : DpiAwareWindow
	{
		public ProgressDlg()
		{
			InitializeComponent();
			DataContext = new ProgressDlgViewModel { ReleaseLabel = DialogConnector.Obj.ReleaseLabel };
		}

		/// <summary>
		/// Closing only hides the window, so App can show it again.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			e.Cancel = true;
			Hide();
		}
	}
}
