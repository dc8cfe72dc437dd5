using System.Windows.Controls;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Dialogs
{
	/// <summary>
	/// Content of the global installation path dialog that DiskSpaceDetailCommand shows.
	/// </summary>
	public partial class DiskSpaceDetail : UserControl
	{
		public DiskSpaceDetail()
		{
			InitializeComponent();
			DataContext = new DiskSpaceDetailViewModel();
		}
	}
}
