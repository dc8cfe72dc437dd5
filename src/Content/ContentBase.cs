using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.ModernUI.Windows;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;

namespace torneTec.SetupGen.MasterSetup.Content
{
	/// <summary>
	/// Basic element type for page navigation
	/// </summary>
	public abstract class ContentBase : UserControl, IContent
	{
		/// <summary>
		/// Allows for activities when navigating within the current fragment.
		/// </summary>
		/// <param name="e">The fragment navigation arguments.</param>
		public virtual void OnFragmentNavigation(FragmentNavigationEventArgs e)
		{
		}

		/// <summary>
		/// Called when the fragment has been (navigated) away from.
		/// </summary>
		/// <param name="e">The navigation arguments.</param>
		public virtual void OnNavigatedFrom(NavigationEventArgs e)
		{
		}

		/// <summary>
		/// Called when the fragment is navigating away.
		/// </summary>
		/// <param name="e">The navigation cancelation arguments, to enable navigation cancelation.</param>
		public virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
		}

		/// <summary>
		/// Called when the fragment has been navigated too.
		/// </summary>
		/// <param name="e">The navigation event arguments.</param>
		/// <inheritdoc />
		public virtual void OnNavigatedTo(NavigationEventArgs e)
		{
			Logger.Instance.LogTraceMessage(Properties.Resources.Navigate_to_UI_element, this.GetType().Name);
			BaseViewModel tmpViewModel = this.DataContext as BaseViewModel;

			if (tmpViewModel != null)
			{
				tmpViewModel.__NextCommand?.CanExecute(true);
				tmpViewModel.__BackCommand?.CanExecute(true);
				tmpViewModel.__CloseCommand?.CanExecute(true);
			}

			// Removing before adding keeps exactly one key handler when the page is navigated to
			// again; adding alone would stack a handler on every visit.
			this.RemoveHandler(Keyboard.KeyDownEvent, new KeyEventHandler(OnKeyPressed));
			this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(OnKeyPressed));
		}

		private void OnKeyPressed(object sender, KeyEventArgs e)
		{
			// Ctrl+C clears the clipboard and is marked handled, so text cannot be copied from the
			// page this way.
			if ((e.Key == Key.C) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
			{
				Clipboard.Clear();
				e.Handled = true;
			}

			// do not key F5
			if (e.Key == Key.F5)
			{
				// F5 is marked handled so it does not trigger a refresh further up.
				e.Handled = true;
			}
		}

		#region InstallationFinished Event Handling
		protected void OnInstallationFinished(object sender, ValueEventArgs e)
		{
			// LockHandle is static, so finish events from all pages run one at a time. The lock is
			// held across Dispatcher.Invoke, so the UI thread must never wait on this lock.
			lock (LockHandle)
			{
				Logger.Instance.LogTraceMessage(Properties.Resources.De_Installation_finished_event_raised, (FinishStateEnum)e.Value);
				if (this.Dispatcher.Thread.Equals(Thread.CurrentThread))
				{
					// FinishState is set before navigating so it is already in place when the next
					// page is shown.
					DialogConnector.Obj.FinishState = (FinishStateEnum)e.Value;
					PageBase.GotoNextUri(false);
					// Expects the tray icon menu to have at least one item; it is enabled only
					// once installation has finished.
					App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = true;
				}
				else
				{
					Dispatcher.Invoke(() =>
					{
						DialogConnector.Obj.FinishState = (FinishStateEnum)e.Value;
						PageBase.GotoNextUri(false);
						App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = true;
					});
				}
			}
		}
		#endregion

		#region
		/// <summary>
		/// One shared lock for every ContentBase instance.
		/// </summary>
		public static readonly Object LockHandle = new Object();
		#endregion



	}
}
