/*
 * Main window of the setup. The constructor sets a fresh view model as DataContext and publishes
 * the instance through the static Obj, which the static search counters and SetNavigationMode
 * read. It then waits for command-line parsing before the window is shown. OnApplyTemplate
 * reshapes the template: it hides the back button and title menu, turns the title text into a
 * rotated left-bar label, binds F1 to help, and routes every close attempt through the close
 * button's command. The search combo box handlers swap a placeholder phrase in and out and drive
 * the view model's search commands. On Loaded the window is sized to the monitor's work area and
 * centred.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Content.Rls;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using WinForms = System.Windows.Forms;

namespace torneTec.SetupGen.MasterSetup
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : ModernWindow
	{
		/// <summary>
		/// Instance of mainwindow
		/// </summary>
		public static MainWindow Obj { get; private set; }
		/// <summary>
		/// Full pixel bounds of the monitor that holds the main window, captured on Loaded by
		/// GetDpiInformationFromMonitor.
		/// </summary>
		public int StartupDesktopWidth { get; private set; }
		public int StartupDesktopHeight { get; private set; }

		/// <summary>
		/// Found in the template by OnApplyTemplate and kept hidden and disabled.
		/// </summary>
		private static ModernButton BackButton { get; set; }

		public static ModernMenu TitleMenu { get; private set; }
		/// <summary>
		/// Last button of the caption button panel; its IsEnabled state decides whether OnClosing
		/// runs its command.
		/// </summary>
		public static Button CloseButton { get; private set; }

		
		/// <summary>
		/// The SearchPanel element from the XAML, exposed statically from the constructor.
		/// </summary>
		public static Grid SearchBox { get; private set; }

		/// <summary>
		/// Write-only; needs Obj set and a MainWindowViewModel as its DataContext. Zero or negative
		/// shows as "-", so 3 gives "3" and -1 gives "-".
		/// </summary>
		public static int SearchBoxResultMarked
		{
			set
			{
				MainWindowViewModel vm = (MainWindowViewModel)Obj.DataContext;
				vm.__SearchBoxResultMarked = ((value > 0) ? value.ToString() : @"-");
			}
		}

		/// <summary>
		/// Same display rule as SearchBoxResultMarked, for the total hit count.
		/// </summary>
		public static int SearchBoxResultTotal
		{
			set
			{
				MainWindowViewModel vm = (MainWindowViewModel)Obj.DataContext;
				vm.__SearchBoxResultTotal = ((value > 0) ? value.ToString() : @"-");
			}
		}

		/// <summary>
		/// Both factors are set to 1 in the constructor.
		/// </summary>
		public double DpiWidthFactor { get; private set; }
		public double DpiHeightFactor { get; private set; }

		/// <summary>
		/// Reads the view model through the static Obj set in the constructor. It walks every Grid
		/// under the template's LayoutRoot and restyles their children by type. The caption-button
		/// wiring further down runs even when LayoutRoot is absent.
		/// </summary>
		public override void OnApplyTemplate()
		{
			MainWindowViewModel mvm = (MainWindowViewModel) Obj.DataContext;

			base.OnApplyTemplate();
			Grid outerGrid = (Grid)this.GetTemplateChild(@"LayoutRoot");
			if (outerGrid != null)
			{
				var grids = outerGrid.GetAllChilds<Grid>();
				var gridIndex = 0;
				foreach (Grid grid in grids)
				{
					foreach (object child in grid.Children)
					{
						Type type = child.GetType();
						// The type checks compare exact types, so subclasses of these controls are
						// not matched.
						if (type == typeof(ModernButton))
						{
							BackButton = child as ModernButton;
							BackButton.Visibility = Visibility.Hidden;
							BackButton.IsEnabled = false;
							// Zeroing the row's height keeps the hidden back button from taking
							// space.
							grid.Height = 0;
						}
						if (type == typeof(ModernMenu))
						{
							TitleMenu = (ModernMenu)child;
							TitleMenu.Visibility = Visibility.Hidden;
							TitleMenu.IsEnabled = false;
						}
						if (type == typeof(TextBlock))
						{
							TextBlock txtBlock = (TextBlock)child;
							txtBlock.Visibility = Visibility.Visible;
							txtBlock.Style = System.Windows.Application.Current.Resources[@"LeftWindowTitleVertical"] as Style;
							txtBlock.IsEnabled = true;
							txtBlock.FontWeight = FontWeights.Bold;
							txtBlock.FontSize = 10;
							txtBlock.Name = @"LeftBarLabel";
							// The title is copied once as plain text, not bound, so later changes
							// to __LeftBarTitle do not reach this label.
							txtBlock.Text = mvm.__LeftBarTitle;
							txtBlock.Margin = new Thickness(0, 90, 0, 0);
							txtBlock.RenderTransform = new RotateTransform(-90);
						}

						if (type == typeof(ItemsControl))
						{
							ItemsControl itemsControl = (ItemsControl)child;
							// The help button is looked up only once the ItemsControl has loaded.
							itemsControl.Loaded += (sender, args) =>
							{
								Button HelpButton = itemsControl.GetChild<Button>();
								HelpButton.Content = null;
								HelpButton.Style = System.Windows.Application.Current.Resources[@"BtnHelp"] as Style;
								HelpButton.Margin = new Thickness(127, 5, -20, 0);
								// Set automation id for HelpButton
								AutomationProperties.SetAutomationId(HelpButton, @"Window.BtnHelp");
								// The F1 binding reuses the help button's command, parameter and
								// target, so F1 acts like a click. Adding it to the window's
								// InputBindings makes it work wherever focus is inside the window.
								KeyBinding keyBinding = new KeyBinding(HelpButton.Command, Key.F1,
									ModifierKeys.None);
								keyBinding.CommandParameter = HelpButton.CommandParameter;
								keyBinding.CommandTarget = HelpButton.CommandTarget;
								this.InputBindings.Add(keyBinding);
							};
						}
					}
					gridIndex++;
				}
			}

			// The caption buttons are reached from the Restore button's grid up to its StackPanel.
			// Close is taken as the last button, maximize the second last and minimize the third
			// last, so the panel needs at least three buttons.
			Button restore = this.FindChild<Button>(@"Restore");
			Grid buttonsGrid = (Grid) restore.Parent;
			StackPanel closeMaxMinPanel = (StackPanel) buttonsGrid.Parent;
			List<Button> closeMaxMinButtons = closeMaxMinPanel.GetAllChilds<Button>();
			CloseButton = closeMaxMinButtons[closeMaxMinButtons.Count - 1];
			CloseButton.Command = new CloseButtonCommand(false, false);
			// The close button is enabled only when args.Value is false and the installation has
			// not been aborted. In Admin run mode it is left untouched. The event may arrive on
			// another thread, so off the UI thread the update is marshalled through the
			// synchronous Dispatcher.Invoke.
			DialogConnector.Obj.DisableAbort += (sender, args) =>
			{
				if (Dispatcher.Thread.Equals(Thread.CurrentThread))
				{
					// No need to invoke Dispatcher on the main thread
					if (DialogConnector.Obj.RunMode != InstallStateEnum.Admin)
					{
						CloseButton.IsEnabled = !(bool)args.Value && !DialogConnector.Obj.InstallationAborted;
					}
				}
				else
				{
					// Dispatcher invoke needed main thread here
					if (DialogConnector.Obj.RunMode != InstallStateEnum.Admin)
					{
						this.Dispatcher.Invoke(() =>
						{
							CloseButton.IsEnabled = !(bool)args.Value && !DialogConnector.Obj.InstallationAborted;
						});
					}

				}
			};

			AutomationProperties.SetAutomationId(this, @"Window.Form");
			AutomationProperties.SetAutomationId(closeMaxMinButtons[closeMaxMinButtons.Count - 1], @"Window.BtnClose");
			AutomationProperties.SetAutomationId(closeMaxMinButtons[closeMaxMinButtons.Count - 2], @"Window.BtnMaximize");
			AutomationProperties.SetAutomationId(closeMaxMinButtons[closeMaxMinButtons.Count - 3], @"Window.BtnMinimize");

			// Every size change is forwarded to Product's grid splitter handler.
			this.SizeChanged += Product.OnProductSetGridSplitterResizeDragCompleted;

		}

		/// <summary>
		/// Every close request, from the title bar or Alt+F4, is cancelled here. When the close
		/// button is enabled, its command runs instead, so shutting down is left to that command.
		/// Errors are logged and swallowed.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				base.OnClosing(e);

				// Prevent exiting application while running
				e.Cancel = true;

				if (CloseButton != null)
				{
					// Leave the if statement, because the close button can be disabled during the process
					if (CloseButton.IsEnabled)
					{
						CloseButton.Command.Execute(null);


					}
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.LogErrorMessage(@"OnClosing ignored at close event!");
				Logger.Instance.LogErrorMessage(Properties.Resources.Error_in_Startup, ex.Message);
			}
		}

		/// <summary>
		/// The default parameters let the constructor call this directly as well as through the
		/// event.
		/// </summary>
		private void OnCommandLineParsedSuccess(object sender = null, EventArgs e = null)
		{
			try
			{
				// Show modern dialog and main window, if command line parameter /unattended is not set
				if (!Core.CommandParameters.MsCmdLineStates.Unattended)
				{
					DsModernDialog.Visible = true;
					DsModernDialog.Visible = true;
					this.Visibility = Visibility.Visible;
					this.ShowInTaskbar = true;
					
				}
				// It unsubscribes even when called directly from the constructor, so a later parse
				// event does not show the window a second time.
				DialogConnector.Obj.CommandLineParsedSuccess -= OnCommandLineParsedSuccess;
			}
			catch (Exception ex)
			{
				Logger.Instance.LogErrorMessage(@"OnCommandLineParsedSuccess ignored at close event!");
				Logger.Instance.LogErrorMessage(Properties.Resources.Error_in_Startup, ex.Message);
			}
		}
		
		/// <summary>
		/// The placeholder is the resource phrase formatted with the item's singular name. It is
		/// cleared only on an exact match, so text the user typed is kept.
		/// </summary>
		private void OnSearchBoxGotFocus(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			ComboBox combo = (ComboBox)sender;
			if (combo.Text == string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular))
			{
				combo.Text = string.Empty;
			}
			
			MainWindowViewModel mwvm = (MainWindowViewModel)DataContext;
			mwvm.__SearchNextButtonEnable = true;
			mwvm.__SearchPreviousButtonEnable = true;
		}
		
		/// <summary>
		/// Only empty text is replaced by the placeholder, and the counters go back to "-". Typed
		/// text stays.
		/// </summary>
		private void OnSearchBoxLostFocus(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			ComboBox combo = (ComboBox)sender;
			if (string.IsNullOrEmpty(combo.Text))
			{
				combo.Text = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);

				SearchBoxResultMarked = -1;
				SearchBoxResultTotal = -1;
			}
		}
		
		/// <summary>
		/// Focus is moved to the nearest focusable ancestor found by walking Parent; if none is
		/// found, null is set as the focused element. The text check then treats the placeholder
		/// the same as empty text.
		/// </summary>
		private void OnSearchBoxHitEnter(System.Object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ComboBox searchComboBox = (ComboBox)sender;
				
				MainWindowViewModel mwvm = (MainWindowViewModel)DataContext;
				FrameworkElement parent = (FrameworkElement)searchComboBox.Parent;
				while (parent != null && parent.Focusable == false)
				{
					parent = (FrameworkElement)parent.Parent;
				}
				DependencyObject scope = FocusManager.GetFocusScope(searchComboBox);
				FocusManager.SetFocusedElement(scope, parent);

				// Empty text clears the results, counters and selection, then runs the empty
				// command. Other text runs the step command with "First".
				if (string.IsNullOrEmpty(searchComboBox.Text) || searchComboBox.Text == string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular))
				{
					// Empty the search results
					Product.SearchProductSetDetails = null;
					// Empty the search numbers
					SearchBoxResultMarked = -1;
					SearchBoxResultTotal = -1;
					// Setting SelectedIndex to -1 raises SelectionChanged with no selected item,
					// which OnSearchSelectionChanged ignores, so no search starts.
					Obj.SearchComboBox.SelectedIndex = -1;

					mwvm.__BlankSearchPhrase = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
					mwvm.__SearchBoxEmptyCommand.Execute(null);
				}
				else
				{
					mwvm.__SearchBoxStepCommand.Execute(@"First");
				}
			}
		}
		/// <summary>
		/// Copies the chosen entry into the box, moves focus the same way as Enter, then steps to
		/// "First". A null selection does nothing.
		/// </summary>
		private void OnSearchSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            ComboBox combobox = (ComboBox) sender;

            if (combobox.SelectedItem != null)
            {
                combobox.Text = combobox.SelectedItem.ToString();
                FrameworkElement parent = (FrameworkElement)combobox.Parent;
                while (parent != null && parent.Focusable == false)
                {
                    parent = (FrameworkElement)parent.Parent;
                }
                DependencyObject scope = FocusManager.GetFocusScope(combobox);
                FocusManager.SetFocusedElement(scope, parent);

                MainWindowViewModel mwvm = (MainWindowViewModel)DataContext;
                mwvm.__SearchBoxStepCommand.Execute("First");
            }
		}

        /// <summary>
        /// Opening the drop-down puts the current selection's text back into the box, replacing
        /// anything typed since.
        /// </summary>
        private void OnSearchComboBoxDropDownOpened(object sender, System.EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox.SelectedValue != null)
            {
                comboBox.Text = comboBox.SelectedValue.ToString();
            }
        }

        /// <summary>
        /// DataContext is set before Obj is published, so the static setters and OnApplyTemplate
        /// find a MainWindowViewModel.
        /// </summary>
        public MainWindow()
		{
			InitializeComponent();

			this.DataContext = new MainWindowViewModel();
			ModernUIHelper.TrySetPerMonitorDpiAware();
			ProcessDpiAwareness dpiAwareness = ModernUIHelper.GetDpiAwareness();

			Logger.Instance.LogTraceMessage(string.Format(@"dpiAwareness: {0}", dpiAwareness));

			DpiHeightFactor = 1d;
			DpiWidthFactor = 1d;
			this.Loaded += MainWindow_Loaded;

			Focus();
			Obj = this;

			SearchBox = this.SearchPanel;
			

			DialogConnector.Obj.CommandLineParsedSuccess += OnCommandLineParsedSuccess;

			// Releases one thread waiting on the session's AutoResetEvent once the window exists
			// and the parse handler is subscribed.
			MasterSetupSession.AutoResetEvent.Set();

			// With ShowAlways the window is shown at once, without waiting for the parse event.
			if (DialogConnector.Obj.ShowAlways)
			{
				OnCommandLineParsedSuccess();
			}
		}

		/// <summary>
		/// Executed when the window is loaded
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Sizing runs before centring, and centring only runs if InitWindowSize left the
			// window Normal. StateChanged is subscribed last, so the state changes made by
			// InitWindowSize do not reach OnWndStateChanged.
			GetDpiInformationFromMonitor();

			InitWindowSize();

			if (this.WindowState == WindowState.Normal)
			{
				// Position window to center of screen
				CenterWindow();
			}

			StateChanged += OnWndStateChanged;
		}

		/// <summary>
		/// Starts at 1024x768 and shrinks each axis separately to the work area, converted to
		/// device-independent units by M11. At 150% scaling M11 is about 0.667, so a 1920x1040
		/// pixel area gives 1280x693: Height becomes 693, Width stays 1024, and the window is not
		/// maximized. The minimum size is then pinned to the result.
		/// </summary>
		private void InitWindowSize()
		{
			this.WindowState = WindowState.Normal;

			this.Width = 1024;
			this.Height = 768;

			WinForms.Screen screen = WinForms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
			var source = PresentationSource.FromVisual(Application.Current.MainWindow);
			var scalingFactor = source != null && source.CompositionTarget != null
				? source.CompositionTarget.TransformFromDevice.M11
				: 1.0;
			Rectangle workingRectangle = screen.WorkingArea;
			int workAreaWidth = (int)Math.Floor(workingRectangle.Width * scalingFactor);
			int workAreaHeight = (int)Math.Floor(workingRectangle.Height * scalingFactor);

			Logger.Instance.LogTraceMessage(string.Format(@"workAreaWidth: {0}, workAreaHeight: {1}", workAreaWidth, workAreaHeight));

			#region winFormsScreenSize

			if (workAreaWidth < 1024)
			{
				this.Width = workAreaWidth;
			}

			if (workAreaHeight < 768)
			{
				this.Height = workAreaHeight;
			}

            // Maximizing needs both axes at or below 1024x768, while shrinking used strict
            // less-than. A 1024x768 area keeps the full size and is maximized.
            if (workAreaWidth <= 1024 && workAreaHeight <= 768)
            {
				Logger.Instance.LogTraceMessage(@"Limited Width and Height: Show maximized");
				this.WindowState = WindowState.Maximized;
			}

			#endregion

			this.MinWidth = this.Width;
			this.MinHeight = this.Height;
			this.Focus();

			Logger.Instance.LogTraceMessage(string.Format(@"this.Width    : {0}", this.Width));
			Logger.Instance.LogTraceMessage(string.Format(@"this.Height   : {0}", this.Height));
			Logger.Instance.LogTraceMessage(string.Format(@"this.MinWidth : {0}", this.MinWidth));
			Logger.Instance.LogTraceMessage(string.Format(@"this.MinHeight: {0}", this.MinHeight));
		}

		private void GetDpiInformationFromMonitor()
		{
			// Handle and scale come from Application.Current.MainWindow, so the values describe
			// whichever window is the application's main window.
			WinForms.Screen screen = WinForms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);

			var source = PresentationSource.FromVisual(Application.Current.MainWindow);
			var scalingFactor = source != null && source.CompositionTarget != null
				? source.CompositionTarget.TransformFromDevice.M11
				: 1.0;
			Rectangle workingRectangle = screen.WorkingArea;
			int workAreaWidth = (int)Math.Floor(workingRectangle.Width * scalingFactor);
			int workAreaHeight = (int)Math.Floor(workingRectangle.Height * scalingFactor);

			// Bounds covers the whole monitor, taskbar included, unlike WorkingArea.
			StartupDesktopWidth = screen.Bounds.Width;
			StartupDesktopHeight = screen.Bounds.Height;

			Logger.Instance.LogTraceMessage(string.Format(@"StartupDesktopResWidth:  {0}", StartupDesktopWidth));
			Logger.Instance.LogTraceMessage(string.Format(@"StartupDesktopResHeight: {0}", StartupDesktopHeight));
		}

		/// <summary>
		/// Static; sets the title and a default "SETUP" left-bar label, then picks the release
		/// mode. The Configonly flag overrides RunMode.
		/// </summary>
		public static void SetNavigationMode()
		{
			MainWindowViewModel vm = (MainWindowViewModel)MainWindow.Obj.DataContext;
			vm.__ReleaseTitle = Properties.Resources.MainWindow_SetNavigationMode_torneTec_Setup;
			vm.__LeftBarTitle = @"SETUP";

			// Configonly is not a specified mode to be placed into dialogconnector
			if (Core.CommandParameters.MsCmdLineStates.Configonly)
			{
				vm.__ReleaseMode = InstallModeEnum.Configure.ToString();
				vm.__LeftBarTitle = @"CONFIGURE";
				return;
			}

			switch (DialogConnector.Obj.RunMode)
			{
				case InstallStateEnum.Normal:

					#region HackReleaseUpdateDvdType

					// Normal mode becomes UpdateOnLatestRelease only when the DVD config is an
					// update setup and at least one product set is preselected, none of them for
					// being outdated. Otherwise it is Install.
					if (MasterSetupSession.Instance.InstallSession.DsReleaseDvd.DsReleaseDvDConfig.UpdateSetup
						&& MasterSetupSession.Instance.PreSelectedProductSets.Count > 0
						&& !MasterSetupSession.Instance.PreSelectedProductSets.Values.Contains(Base.Enums.PreSelectionReason.PreSelectedByOutdated))
					{
						vm.__ReleaseMode = InstallModeEnum.UpdateOnLatestRelease.ToString();
					}
					else
					{
						vm.__ReleaseMode = InstallModeEnum.Install.ToString();
						}
					#endregion

					break;

				case InstallStateEnum.Minimal:
				case InstallStateEnum.Custom:
					vm.__ReleaseMode = InstallModeEnum.Custom.ToString();
					break;

				// Admin run mode is shown as Repair.
				case InstallStateEnum.Admin:
					vm.__ReleaseMode = InstallModeEnum.Repair.ToString();
					break;

				// Path and Maintenance both use Custom with the label "CONTINUE".
				case InstallStateEnum.Path:
					// PathOnlyMode
					vm.__ReleaseMode = InstallModeEnum.Custom.ToString();
					vm.__LeftBarTitle = @"CONTINUE";
					break;

				case InstallStateEnum.Maintenance:
					vm.__ReleaseMode = InstallModeEnum.Custom.ToString();
					vm.__LeftBarTitle = @"CONTINUE";
					break;
				case InstallStateEnum.ScriptBased:
					vm.__ReleaseMode = InstallModeEnum.ScriptBased.ToString();
					break;
					
				default:
					vm.__ReleaseMode = InstallModeEnum.Custom.ToString();
					break;
			}
		}

		/// <summary>
		/// Set window to middle of display
		/// </summary>
		public void CenterWindow()
		{
			// Screen and scale are those of the application's main window.
			WinForms.Screen screen = WinForms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
			var source = PresentationSource.FromVisual(Application.Current.MainWindow);
			var scalingFactor = source != null && source.CompositionTarget != null
				? source.CompositionTarget.TransformFromDevice.M11
				: 1.0;
			Rectangle workingRectangle = screen.WorkingArea;
			int workAreaWidth = (int)Math.Floor(workingRectangle.Width * scalingFactor);
			int workAreaHeight = (int)Math.Floor(workingRectangle.Height * scalingFactor);
			// The work area is converted from device pixels by M11; Width and Height are already
			// device-independent. A 1920-wide work area at x 0 and Width 1024 give Left = 448 at
			// M11 = 1. Negative results are clamped to 0.
			this.Left = ((workAreaWidth - this.Width) / 2) + (workingRectangle.Left * scalingFactor);

			if (this.Left < 0)
			{
				this.Left = 0;
			}

			// Top follows the same rule: a 1040-high work area at y 0 and Height 768 give Top =
			// 136.
			this.Top = ((workAreaHeight - this.Height) / 2) + (workingRectangle.Top * scalingFactor);

			if (this.Top < 0)
			{
				this.Top = 0;
			}

			Logger.Instance.LogTraceMessage(string.Format(@"this.Left: {0}", this.Left));
			Logger.Instance.LogTraceMessage(string.Format(@"this.Top: {0}", this.Top));
		}

		/// <summary>
		/// On return to Normal, the window is pulled back if its top or left edge went negative.
		/// Right and bottom edges are not checked.
		/// </summary>
		private void OnWndStateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == WindowState.Normal)
			{
				if (this.Top < 0) this.Top = 0;
				if (this.Left < 0) this.Left = 0;
			}
		}
	}
}
