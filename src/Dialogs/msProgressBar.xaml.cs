using System;
using System.Threading;
using System.Windows.Controls;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Dialogs
{
	/// <summary>
	/// Interaction logic for MsProgressBar.xaml
	/// </summary>
	public partial class MsProgressBar : UserControl
	{
		#region Properties
		/// <summary>
		/// Provides instance of this object
		/// </summary>
		public static MsProgressBar Obj { get; private set; }
		#endregion

		public MsProgressBar() {
			InitializeComponent();
			// Obj always refers to the most recently constructed instance; a later instance
			// replaces an earlier one here.
			Obj = this;
			this.DataContext = MsProgressBarViewModel.Instance;
			// Subscribed through Obj, which equals this at this point.
			DialogConnector.Obj.InstallationStepDescriptionChanged += Obj.OnInstallationStepDescriptionChanged;
		}

		private void OnInstallationStepDescriptionChanged(object sender, ValueEventArgs e) {
			// The event may be raised on a worker thread; view-model updates always run on the UI
			// thread, either directly or through Dispatcher.Invoke.
			if (this.Dispatcher.Thread.Equals(Thread.CurrentThread))
			{
				Helper.ProgressHelper.ProgressState state = (Helper.ProgressHelper.ProgressState)e.Value;
				try
				{
					// Progress only moves forward: a lower value, such as 40 arriving after 55, is
					// ignored, and the percent text changes only together with the bar.
					if (((MsProgressBarViewModel)this.DataContext).ProgressAll < state.StatusProgressValue)
					{
						((MsProgressBarViewModel)this.DataContext).ProgressAll = state.StatusProgressValue;
						((MsProgressBarViewModel)this.DataContext).PercentText = state.StatusPercentText + "%";
					}
				}
				catch (Exception) { }
				// Kept separate from the progress update, so a failure there still lets the step
				// text change.
				try
				{
					// A blank setup name keeps the previous text; otherwise the text becomes the
					// setup name, a line break, then the action.
					if (!string.IsNullOrWhiteSpace(state.StatusSetupNameText))
					{
						((MsProgressBarViewModel)this.DataContext).InstallText = state.StatusSetupNameText + Environment.NewLine + state.StatusActionText;
					}
				}
				catch (Exception) { }
			}
			else
			{
				// Invoke is synchronous, so the raising thread waits until the view model has been
				// updated.
				this.Dispatcher.Invoke(() =>
				{
					Helper.ProgressHelper.ProgressState state = (Helper.ProgressHelper.ProgressState)e.Value;
					try
					{
						if (((MsProgressBarViewModel)this.DataContext).ProgressAll < state.StatusProgressValue)
						{
							((MsProgressBarViewModel)this.DataContext).ProgressAll = state.StatusProgressValue;
							((MsProgressBarViewModel)this.DataContext).PercentText = state.StatusPercentText + "%";
						}
					}
					catch (Exception) { }
					try
					{
						if (!string.IsNullOrWhiteSpace(state.StatusSetupNameText))
						{
							((MsProgressBarViewModel)this.DataContext).InstallText = state.StatusSetupNameText + Environment.NewLine + state.StatusActionText;
						}
					}
					catch (Exception) { }
				}
			);
			}
		}
	}
}
