/*
 * Drives the setup program's main window. The constructor publishes the instance through the
 * static Obj and signals the session, and the window is made visible only when command-line
 * parsing succeeds for an attended run. On load the window sizes itself to the monitor's work area
 * in DIPs and centers itself. OnApplyTemplate reworks the window chrome and sends both the close
 * button and window closing through one command, whose enabled state follows DialogConnector's
 * DisableAbort event. The search combo box handlers manage a placeholder phrase, keep the result
 * counters in the view model, and start searches at the first match.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows.Controls;
using Media = System.Windows.Media;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Content.Release;
using torneTec.SetupGen.MasterSetup.Core;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.MasterSetup.Main.Session;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using torneTec.SetupGen.Logging;
using Forms = System.Windows.Forms;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;

namespace torneTec.SetupGen.MasterSetup
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow {
    #region Properties

    /// <summary>
    /// Set in the constructor; the static setters and SetNavigationMode reach the view model
    /// through it, so they need a constructed window.
    /// </summary>
    public static MainWindow Obj { get; private set; }
    public int StartupDesktopWidth { get; private set; }
    public int StartupDesktopHeight { get; private set; }
    private static ModernButton BackButton { get; set; }
    public static ModernMenu TitleMenu { get; private set; }
    public static Button CloseButton { get; private set; }
    public static Grid SearchBox { get; private set; }

    /// <summary>
    /// Write-only. The value reaches the view model as text, and zero or negative values show as
    /// "-", so 3 becomes "3" and -1 becomes "-".
    /// </summary>
    public static int SearchBoxResultMarked {
      set {
        var viewModel = (MainWindowViewModel)Obj.DataContext;
        viewModel.__SearchBoxResultMarked = value > 0 ? value.ToString() : "-";
      }
    }

    public static int SearchBoxResultTotal {
      set {
        var viewModel = (MainWindowViewModel)Obj.DataContext;
        viewModel.__SearchBoxResultTotal = value > 0 ? value.ToString() : "-";
      }
    }

    public double DpiWidthFactor { get; private set; }
    public double DpiHeightFactor { get; private set; }
    #endregion Properties
    #region Methods
    /// <summary>
    /// Template parts are matched by exact runtime type, so subclasses are not picked up, and only
    /// direct children of each grid found under LayoutRoot are examined.
    /// </summary>
    public override void OnApplyTemplate() {
      var viewModel = (MainWindowViewModel)Obj.DataContext;
      base.OnApplyTemplate();
      var grid = (Grid)GetTemplateChild("LayoutRoot");
      if (grid != null) {
        var gridList = grid.GetAllChilds<Grid>();
        var y1Pos = 0;
        foreach (var constGrid in gridList) {
          foreach (var child in constGrid.Children) {
            // Hides and disables the back button and sets its grid's height to 0, so that row
            // takes no space.
            if (child.GetType() == typeof(ModernButton)) {
              BackButton = (ModernButton)child;
              BackButton.Visibility = Visibility.Hidden;
              BackButton.IsEnabled = false;
              constGrid.Height = 0;
            }
            if (child.GetType() == typeof(ModernMenu)) {
              TitleMenu = (ModernMenu)child;
              TitleMenu.Visibility = Visibility.Hidden;
              TitleMenu.IsEnabled = false;
            }
            // Restyles the title text as a bold label rotated -90 degrees for the left bar; its
            // text is assigned once from __LeftBarTitle here, not bound.
            if (child.GetType() == typeof(TextBlock)) {
              var textBlock = (TextBlock)child;
              textBlock.Visibility = Visibility.Visible;
              textBlock.Style = Application.Current.Resources["LeftWindowTitleVertical"] as Style;
              textBlock.IsEnabled = true;
              textBlock.FontWeight = FontWeights.Bold;
              textBlock.FontSize = 10;
              textBlock.Name = "LeftBarLabel";
              textBlock.Text = viewModel.__LeftBarTitle;
              textBlock.Margin = new Thickness(0, 90, 0, 0);
              var transform = new Media.RotateTransform(-90);
              textBlock.RenderTransform = transform;
            }
            if (child.GetType() == typeof(ItemsControl)) {
              var templateButtonItemsControl = (ItemsControl)child;
              // Once the items control has loaded, its button becomes the help button. F1 gets a
              // window key binding that reuses the button's command, parameter and target, so
              // pressing F1 acts like clicking the button.
              templateButtonItemsControl.Loaded += delegate (object sender, RoutedEventArgs args) {
                var itemsControl = (ItemsControl)sender;
                var btn = itemsControl.GetChild<Button>();
                btn.Content = null;
                btn.Style = Application.Current.Resources["BtnHelp"] as Style;
                btn.Margin = new Thickness(127, 5, -20, 0);
                AutomationProperties.SetAutomationId(btn, "Window.BtnHelp");
                var keyBinding = new KeyBinding(btn.Command, Key.F1, ModifierKeys.None);
                keyBinding.CommandParameter = btn.CommandParameter;
                keyBinding.CommandTarget = btn.CommandTarget;
                InputBindings.Add(keyBinding);
              };
            }
          }
          y1Pos++;
        }
      }

      // Handle title bar buttons
      var buttons = ((StackPanel)((Grid)this.FindChild<Button>("Restore").Parent).Parent).GetAllChilds<Button>();

      // Buttons are picked by position in the title bar panel that holds Restore: last is close,
      // second last is maximize and third last is minimize, so the panel needs at least three
      // buttons in that order.
      CloseButton = buttons[buttons.Count - 1];
      // OnClosing runs this same command, so both ways of closing share one path.
      CloseButton.Command = new CloseButtonCommand(false, false);

      // The close button is disabled while the event value is true or the installation was
      // aborted; for example, Value false with no abort enables it. In Uninstall run mode the
      // button is left unchanged. Events raised off the UI thread are marshalled with
      // Dispatcher.Invoke, because WPF controls may only be touched on their owning thread.
      DialogConnector.Obj.DisableAbort += delegate (object sender, ValueEventArgs args) {
        if (Dispatcher.Thread.Equals(Thread.CurrentThread)) {
          // when call from dialogs within same thread
          if (DialogConnector.Obj.RunMode != InstallStateEnum.Uninstall) {
            CloseButton.IsEnabled = !(bool)args.Value && !DialogConnector.Obj.InstallationAborted;
          }
        } else {
          if (DialogConnector.Obj.RunMode != InstallStateEnum.Uninstall) {
            Dispatcher.Invoke(delegate () {
              CloseButton.IsEnabled = !(bool)args.Value && !DialogConnector.Obj.InstallationAborted;
            });
          }
        }
      };

      AutomationProperties.SetAutomationId(this, "Window.Form");
      AutomationProperties.SetAutomationId(CloseButton, "Window.BtnClose");
      AutomationProperties.SetAutomationId(buttons[buttons.Count - 2], "Window.BtnMaximize");
      AutomationProperties.SetAutomationId(buttons[buttons.Count - 3], "Window.BtnMinimize");
      SizeChanged += Product.OnProductSetGridSplitterResizeDragCompleted;
    }

    /// <summary>
    /// After base.OnClosing returns, the window's own close is cancelled. If the close button is
    /// enabled its command runs instead; otherwise the window stays open. Exceptions are logged and
    /// not rethrown.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e) {
      try {
        base.OnClosing(e);
        e.Cancel = true;
        if (CloseButton != null && CloseButton.IsEnabled)
          CloseButton.Command.Execute(null);
      } catch (Exception ex) {
        Logger.Instance.LogErrorMessage("OnClosing ignored at close event!");
        Logger.Instance.LogErrorMessage(Properties.Resources.Error_in_Startup, ex.Message);
      }
    }

    /// <summary>
    /// Optional parameters let the constructor call this directly as well as through the event. It
    /// unsubscribes itself, so a later raising of the event does not run it again. In an unattended
    /// run it does not make the window visible.
    /// </summary>
    private void OnCommandLineParsedSuccess(object sender = null, EventArgs e = null) {
      try {
        if (!MsCmdLineStates.Unattended) {
          DsModernDialog.Visible = true;
          Visibility = Visibility.Visible;
          ShowInTaskbar = true;
        }
        DialogConnector.Obj.CommandLineParsedSuccess -= OnCommandLineParsedSuccess;
      } catch (Exception ex) {
        Logger.Instance.LogErrorMessage("OnCommandLineParsedSuccess ignored at close event!");
        Logger.Instance.LogErrorMessage(Properties.Resources.Error_in_Startup, ex.Message);
      }
    }

    /// <summary>
    /// Clears the text only when it is the placeholder phrase, so a typed query survives
    /// refocusing.
    /// </summary>
    private void OnSearchBoxGotFocus(object sender, RoutedEventArgs e) {
      var searchInput = (ComboBox)sender;
      if (searchInput.Text == string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular)) {
        searchInput.Text = string.Empty;
      }
      var viewModel = (MainWindowViewModel)DataContext;
      viewModel.__SearchNextButtonEnable = true;
      viewModel.__SearchPreviousButtonEnable = true;
    }

    /// <summary>
    /// An empty box gets the placeholder back, and both counters show "-".
    /// </summary>
    private void OnSearchBoxLostFocus(object sender, RoutedEventArgs e) {
      var searchInput = (ComboBox)sender;
      if (string.IsNullOrEmpty(searchInput.Text)) {
        searchInput.Text = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
        SearchBoxResultMarked = -1;
        SearchBoxResultTotal = -1;
      }
    }

    private void OnSearchBoxHitEnter(object sender, KeyEventArgs e) {
      if (e.Key == Key.Return) {
        var searchInput = (ComboBox)sender;
        var viewModel = (MainWindowViewModel)DataContext;
        // move focus out of searchInput ComboBox
        var parent = (FrameworkElement)searchInput.Parent;
        while (parent != null && !parent.Focusable) {
          parent = (FrameworkElement)parent.Parent;
        }
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(searchInput), parent);

        // An empty box and the placeholder phrase both count as an empty search: the results are
        // cleared, the counters reset, the selection is removed and the empty command runs.
        if (string.IsNullOrEmpty(searchInput.Text) || searchInput.Text == string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular)) {
          // empty search
          Product.SearchProductSetDetails = null;
          SearchBoxResultMarked = -1;
          SearchBoxResultTotal = -1;

          Obj.SearchComboBox.SelectedIndex = -1;

          viewModel.__BlankSearchPhrase = string.Format(Properties.Resources.SearchBox_SearchProductPhrase, DialogConnector.Obj.ItemNameSingular);
          viewModel.__SearchBoxEmptyCommand.Execute(null);
        } else {
          // begin search with first match
          viewModel.__SearchBoxStepCommand.Execute("First");
        }
      }
    }
    /// <summary>
    /// A choice from the drop-down is handled like Enter on typed text: the item's text is copied,
    /// focus moves out and the search starts at the first match. A null selection, such as after
    /// the reset on an empty search, is ignored.
    /// </summary>
    private void OnSearchSelectionChanged(object sender, SelectionChangedEventArgs e) {
      var searchInput = (ComboBox)sender;
      if (searchInput.SelectedItem != null) {
        searchInput.Text = searchInput.SelectedItem.ToString();

        // move focus out of searchInput ComboBox
        var parent = (FrameworkElement)searchInput.Parent;
        while (parent != null && !parent.Focusable) {
          parent = (FrameworkElement)parent.Parent;
        }
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(searchInput), parent);

        // begin search with first match
        var viewModel = (MainWindowViewModel)DataContext;
        viewModel.__SearchBoxStepCommand.Execute("First");
      }
    }

    /// <summary>
    /// When the list opens, the box shows the selected value's text in place of whatever was there.
    /// </summary>
    private void OnSearchComboBoxDropDownOpened(object sender, EventArgs e) {

      var searchInput = (ComboBox)sender;
      if (searchInput.SelectedValue != null) {
        searchInput.Text = searchInput.SelectedValue.ToString();
      }
    }

    #endregion Methods
    #region C`_tor
    /// <summary>
    /// DataContext is set before Obj is published, so readers of Obj.DataContext get the view
    /// model. Obj, SearchBox and the event subscription are all in place before the session's
    /// AutoResetEvent is signalled. With ShowAllways set, the window is shown at once instead of
    /// waiting for the parse event.
    /// </summary>
    public MainWindow() {
      InitializeComponent();
      DataContext = new MainWindowViewModel();

      ModernUIHelper.TrySetPerMonitorDpiAware();
      var dpiAwareness = ModernUIHelper.GetDpiAwareness();
      Logger.Instance.LogTraceMessage($"dpiAwareness: {dpiAwareness}");

      DpiHeightFactor = 1.0;
      DpiWidthFactor = 1.0;
      Loaded += MainWindow_Loaded;
      Focus();

      Obj = this;
      SearchBox = SearchPanel;
      DialogConnector.Obj.CommandLineParsedSuccess += OnCommandLineParsedSuccess;

      MasterSetupSession.AutoResetEvent.Set();
      if (DialogConnector.Obj.ShowAllways)
        OnCommandLineParsedSuccess();
    }

    /// <summary>
    /// StateChanged is hooked only after sizing, so the WindowState changes made by InitWindowSize
    /// do not run OnWndStateChanged. A window that InitWindowSize maximized is not centered.
    /// </summary>
    private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
      GetDpiInformationFromMonitor();
      InitWindowSize();
      if (WindowState == WindowState.Normal)
        CenterWindow();

      this.StateChanged += OnWndStateChanged;
    }

    /// <summary>
    /// Starts at 1024 by 768 and shrinks to the work area, converted to DIPs with the horizontal
    /// TransformFromDevice factor (1 when there is no source), which is also applied to the height.
    /// At factor 1, a 1366 by 728 work area gives 1024 by 728 and stays normal, while 1024 by 728
    /// fits within both limits and is maximized. The resulting size also becomes the minimum size.
    /// </summary>
    private void InitWindowSize() {
      WindowState = WindowState.Normal;
      Width = 1024;
      Height = 768;

      var screen = Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
      var source = PresentationSource.FromVisual(Application.Current.MainWindow);
      double dpiX = source?.CompositionTarget?.TransformFromDevice.M11 ?? 1;
      Rectangle workArea = screen.WorkingArea;
      var workAreaWidth = (int)Math.Floor(workArea.Width * dpiX);
      var workAreaHeight = (int)Math.Floor(workArea.Height * dpiX);
      Logger.Instance.LogTraceMessage($"workAreaWidth: {workAreaWidth}, workAreaHeight: {workAreaHeight}");
      if (workAreaWidth < 1024) {
        Width = workAreaWidth;
      }
      if (workAreaHeight < 768) {
        Height = workAreaHeight;
      }
      if (workAreaWidth <= 1024 && workAreaHeight <= 768) {
        Logger.Instance.LogTraceMessage("Limited Width and Height: Show maximized");
        WindowState = WindowState.Maximized;
      }
      MinWidth = Width;
      MinHeight = Height;
      Focus();
      Logger.Instance.LogTraceMessage($"this.Width    : {Width}");
      Logger.Instance.LogTraceMessage($"this.Height   : {Height}");
      Logger.Instance.LogTraceMessage($"this.MinWidth : {MinWidth}");
      Logger.Instance.LogTraceMessage($"this.MinHeight: {MinHeight}");
    }

    /// <summary>
    /// Records the full monitor size from Screen.Bounds, in device pixels and including the
    /// taskbar, unlike the work area used for sizing.
    /// </summary>
    private void GetDpiInformationFromMonitor() {
      var screen = Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
      var source = PresentationSource.FromVisual(Application.Current.MainWindow);
      double dpiX = source?.CompositionTarget?.TransformFromDevice.M11 ?? 1;
      Rectangle workArea = screen.WorkingArea;
      double workAreaWidth = Math.Floor(workArea.Width * dpiX);
      double workAreaHeight = Math.Floor(workArea.Height * dpiX);
      StartupDesktopWidth = screen.Bounds.Width;
      StartupDesktopHeight = screen.Bounds.Height;
      Logger.Instance.LogTraceMessage($"StartupDesktopResWidth:  {StartupDesktopWidth}");
      Logger.Instance.LogTraceMessage($"StartupDesktopResHeight: {StartupDesktopHeight}");
    }

    /// <summary>
    /// Config-only mode overrides the run mode and returns early. Repair, all modify states and any
    /// unlisted state map to Modify. ModifyVariant and ModifyLifeCycle also set the left bar title
    /// to CONTINUE.
    /// </summary>
    public static void SetNavigationMode() {
      var viewModel = (MainWindowViewModel)Obj.DataContext;
      viewModel.__ReleaseTitle = Properties.Resources.MainWindow_SetNavigationMode_torneTec_Setup;
      viewModel.__LeftBarTitle = "SETUP";
      if (MsCmdLineStates.Configonly) {
        viewModel.__ReleaseMode = InstallModeEnum.Configuration.ToString();
        viewModel.__LeftBarTitle = "CONFIGURE";
        return;
      }
      switch (DialogConnector.Obj.RunMode) {
        case InstallStateEnum.Install:
          viewModel.__ReleaseMode = InstallModeEnum.Install.ToString();
          break;
        case InstallStateEnum.Repair:
          viewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
          break;
        case InstallStateEnum.Modify:
          viewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
          break;
        case InstallStateEnum.Uninstall:
          viewModel.__ReleaseMode = InstallModeEnum.Uninstall.ToString();
          break;
        case InstallStateEnum.ModifyVariant:
          viewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
          viewModel.__LeftBarTitle = "CONTINUE";
          break;
        case InstallStateEnum.ModifyLifeCycle:
          viewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
          viewModel.__LeftBarTitle = "CONTINUE";
          break;
        case InstallStateEnum.RepairVariantLifeCycleUpgrade:
          viewModel.__ReleaseMode = InstallModeEnum.Upgrade.ToString();
          break;
        default:
          viewModel.__ReleaseMode = InstallModeEnum.Modify.ToString();
          break;
      }
    }

    /// <summary>
    /// Converts the work area's size and its left and top offsets to DIPs with one factor, so a
    /// monitor not at the origin is centered within its own area.
    /// </summary>
    public void CenterWindow() {
      var screen = Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
      var source = PresentationSource.FromVisual(Application.Current.MainWindow);
      double dpiX = source?.CompositionTarget?.TransformFromDevice.M11 ?? 1;
      Rectangle workArea = screen.WorkingArea;
      var workAreaWidth = Math.Floor(workArea.Width * dpiX);
      var workAreaHeight = Math.Floor(workArea.Height * dpiX);
      // Width is already in DIPs. With a 1280-DIP work area and 1024 width, Left is 128 plus the
      // work area offset. Negative results clamp to 0.
      Left = (workAreaWidth - Width) / 2 + (workArea.Left * dpiX);
      if (Left < 0) {
        Left = 0;
      }
      Top = (workAreaHeight - Height) / 2 + (workArea.Top * dpiX);
      if (Top < 0) {
        Top = 0;
      }
      Logger.Instance.LogTraceMessage($"this.Left: {Left}");
      Logger.Instance.LogTraceMessage($"this.Top: {Top}");
    }
    /// <summary>
    /// On a return to Normal state, the window is moved back if its top or left edge has gone below
    /// 0.
    /// </summary>
    private void OnWndStateChanged(object sender, EventArgs e) {
      if (WindowState == WindowState.Normal) {
        if (Top < 0) {
          Top = 0;
        }
        if (Left < 0) {
          Left = 0;
        }
      }
    }
    #endregion C`_tor
  }
}
