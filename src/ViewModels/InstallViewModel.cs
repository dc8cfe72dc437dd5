using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels;

/// <summary>
/// Provides the state object for the "Install" state.
/// </summary>
/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
public class InstallViewModel : BaseViewModel, INotifyPropertyChanged
{
	private Visibility _installTextVisible;
	/// <summary>
	/// The abort message starts empty and collapsed, so the page shows no abort notice until other
	/// code sets both properties.
	/// </summary>
	private string _installAbortedMessage = string.Empty;
	private Visibility _installAbortedMessageVisible = Visibility.Collapsed;

	/// <summary>
	/// Gets a static reference to itself.
	/// </summary>
	/// <value>
	/// A static reference to itself.
	/// </value>
	/// <since>1.11.1</since>
	public static InstallViewModel Obj { get; private set; }

	/// <summary>
	/// Gets the URL command.
	/// </summary>
	/// <value>
	/// The URL command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __UrlCommand { get; private set; }

	/// <summary>
	/// Gets the poduct news URL.
	/// </summary>
	/// <value>
	/// Gets the poduct news URL.
	/// </value>
	/// <since>1.11.1</since>
	public string __PoductNewsUrl { get; private set; }

	/// <summary>
	/// Gets the install news button title.
	/// </summary>
	/// <value>
	/// The install news button title.
	/// </value>
	/// <since>1.11.1</since>
	public string __InstallNewsButtonTitle { get; private set; }

	/// <summary>
	/// Gets the install news button subtitle.
	/// </summary>
	/// <value>
	/// The install news button subtitle.
	/// </value>
	/// <since>1.11.1</since>
	public string __InstallNewsButtonSubtitle { get; private set; }

	/// <summary>
	/// Gets or sets the install news visibility.
	/// </summary>
	/// <value>
	/// The install news visibility.
	/// </value>
	/// <since>1.11.1</since>
	public Visibility __InstallTextVisible
	{
		get { return _installTextVisible; }
		set
		{
			if (_installTextVisible == value)
			{
				return;
			}
			_installTextVisible = value;
			OnPropertyChanged(nameof(__InstallTextVisible));
		}
	}

	/// <summary>
	/// Gets or sets the abortion message.
	/// </summary>
	/// <value>
	/// The abortion message.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InstallAbortedMessage
	{
		get { return _installAbortedMessage; }
		set
		{
			if (_installAbortedMessage == value)
			{
				return;
			}
			_installAbortedMessage = value;
			OnPropertyChanged(nameof(__InstallAbortedMessage));
		}
	}

	/// <summary>
	/// Gets or sets the abortion message visibility.
	/// </summary>
	/// <value>
	/// The abortion message visibility.
	/// </value>
	/// <since>2.0.0.0</since>
	public Visibility __InstallAbortedMessageVisible
	{
		get { return _installAbortedMessageVisible; }
		set
		{
			if (_installAbortedMessageVisible == value)
			{
				return;
			}
			_installAbortedMessageVisible = value;
			OnPropertyChanged(nameof(__InstallAbortedMessageVisible));
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="InstallViewModel" /> class.
	/// </summary>
	/// <since>1.11.1</since>
	public InstallViewModel()
	{
		// Obj always refers to the most recently constructed instance. It is assigned first so
		// that code reached from the constructor can already find it.
		Obj = this;
		__UrlCommand = new UrlCommand();
		__CloseCommand = new CloseButtonCommand(true, false);
		__PoductNewsUrl = Properties.Resources.ProductNewsUrl;
		// Only the Uninstall run mode uses the uninstall news title. Every other mode, including
		// modify and repair, shows the install title.
		if (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall)
		{
			__InstallNewsButtonTitle = string.Format(torneTec.SetupGen.MasterSetup.Properties.Resources.UninstallNewsButtonTitle, DialogConnector.Obj.ItemNamePlural);
		}
		else
		{
			__InstallNewsButtonTitle = string.Format(torneTec.SetupGen.MasterSetup.Properties.Resources.InstallNewsButtonTitle, DialogConnector.Obj.ItemNamePlural);
		}
		__InstallNewsButtonSubtitle = Properties.Resources.InstallNewsButtonSubtitle;

		// The main window's close button gets its own CloseButtonCommand, separate from the page's
		// __CloseCommand. This way, closing the window during installation uses the same arguments
		// as the page.
		MainWindow.CloseButton.Command = new CloseButtonCommand(true, false);
	}
}
