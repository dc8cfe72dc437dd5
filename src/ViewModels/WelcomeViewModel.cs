using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels;

/// <summary>
/// Provides the state object for the "Welcome" state.
/// </summary>
/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
public class WelcomeViewModel : BaseViewModel, INotifyPropertyChanged
{
	/// <summary>
	/// Backing fields for the bound state. Every setter below raises PropertyChanged only when the
	/// new value differs from the stored one, so assigning the same value again causes no
	/// rebinding.
	/// </summary>
	private bool _installButtonEnabled;
	private string _installButtonTooltip;
	private bool _modifyButtonEnabled;
	private string _modifyButtonTooltip;
	private bool _repairButtonEnabled;
	private string _repairButtonTooltip;
	private bool _uninstallButtonEnabled;
	private string _uninstallButtonTooltip;
	private Visibility hintVisibility;
	private string welcomeHint;
	private string welcomeDescription;

	/// <summary>
	/// Gets the "information" command.
	/// </summary>
	/// <value>
	/// The "information" command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __UriCommand { get; set; }

	/// <summary>
	/// Gets the title of the install button.
	/// </summary>
	/// <value>
	/// The title of the install button.
	/// </value>
	/// <since>1.11.1</since>
	public string __InstallButtonTitle { get; private set; }

	/// <summary>
	/// Gets the subtitle of the install button.
	/// </summary>
	/// <value>
	/// The subtitle of the install button.
	/// </value>
	/// <since>1.11.1</since>
	public string __InstallButtonSubtitle { get; private set; }

	/// <summary>
	/// Gets or sets a value indicating whether the install button is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if the install button is enabled; otherwise, <c>false</c>.
	/// </value>
	/// <since>1.11.1</since>
	public bool __InstallButtonEnabled
	{
		get { return _installButtonEnabled; }
		set
		{
			// Equality guard. Without it, each assignment would notify the view even when nothing
			// changed. The other setters in this class use the same pattern.
			if (_installButtonEnabled == value)
			{
				return;
			}
			_installButtonEnabled = value;
			OnPropertyChanged(nameof(__InstallButtonEnabled));
		}
	}

	/// <summary>
	/// Gets or sets the tooltip for the install button.
	/// </summary>
	/// <value>
	/// The tooltip for the install button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InstallButtonTooltip
	{
		get { return _installButtonTooltip; }
		set
		{
			if (_installButtonTooltip == value)
			{
				return;
			}
			_installButtonTooltip = value;
			OnPropertyChanged(nameof(__InstallButtonTooltip));
		}
	}

	/// <summary>
	/// Gets the title of the modify button.
	/// </summary>
	/// <value>
	/// The title of the modify button.
	/// </value>
	/// <since>1.11.1</since>
	public string __ModifyButtonTitle { get; private set; }

	/// <summary>
	/// Gets the subtitle of the modify button.
	/// </summary>
	/// <value>
	/// The subtitle of the modify button.
	/// </value>
	/// <since>1.11.1</since>
	public string __ModifyButtonSubtitle { get; private set; }

	/// <summary>
	/// Gets or sets a value indicating whether the modify button is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if the modify button is enabled; otherwise, <c>false</c>.
	/// </value>
	/// <since>1.11.1</since>
	public bool __ModifyButtonEnabled
	{
		get { return _modifyButtonEnabled; }
		set
		{
			if (_modifyButtonEnabled == value)
			{
				return;
			}
			_modifyButtonEnabled = value;
			OnPropertyChanged(nameof(__ModifyButtonEnabled));
		}
	}

	/// <summary>
	/// Gets or sets the tooltip for the modify button.
	/// </summary>
	/// <value>
	/// The tooltip for the modify button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __ModifyButtonTooltip
	{
		get { return _modifyButtonTooltip; }
		set
		{
			if (_modifyButtonTooltip == value)
			{
				return;
			}
			_modifyButtonTooltip = value;
			OnPropertyChanged(nameof(__ModifyButtonTooltip));
		}
	}

	/// <summary>
	/// Gets the title of the repair button.
	/// </summary>
	/// <value>
	/// The title of the repair button.
	/// </value>
	/// <since>1.11.1</since>
	public string __RepairButtonTitle { get; private set; }

	/// <summary>
	/// Gets the subtitle of the repair button.
	/// </summary>
	/// <value>
	/// The subtitle of the repair button.
	/// </value>
	/// <since>1.11.1</since>
	public string __RepairButtonSubtitle { get; private set; }

	/// <summary>
	/// Gets or sets a value indicating whether the repair button is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if the repair button is enabled; otherwise, <c>false</c>.
	/// </value>
	/// <since>1.11.1</since>
	public bool __RepairButtonEnabled
	{
		get { return _repairButtonEnabled; }
		set
		{
			if (_repairButtonEnabled == value)
			{
				return;
			}
			_repairButtonEnabled = value;
			OnPropertyChanged(nameof(__RepairButtonEnabled));
		}
	}

	/// <summary>
	/// Gets or sets the tooltip for the repair button.
	/// </summary>
	/// <value>
	/// The tooltip for the repair button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __RepairButtonTooltip
	{
		get { return _repairButtonTooltip; }
		set
		{
			if (_repairButtonTooltip == value)
			{
				return;
			}
			_repairButtonTooltip = value;
			OnPropertyChanged(nameof(__RepairButtonTooltip));
		}
	}

	/// <summary>
	/// Gets the title of the uninstall button. The product name is shown in the title.
	/// </summary>
	/// <value>
	/// The title of the uninstall button.
	/// </value>
	/// <since>1.11.1</since>
	public string __UninstallButtonTitle { get; private set; }

	/// <summary>
	/// Gets the subtitle of the uninstall button.
	/// </summary>
	/// <value>
	/// The subtitle of the uninstall button.
	/// </value>
	/// <since>1.11.1</since>
	public string __UninstallButtonSubtitle { get; private set; }

	/// <summary>
	/// Gets or sets a value indicating whether the uninstall button is enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if the uninstall button is enabled; otherwise, <c>false</c>.
	/// </value>
	/// <since>1.11.1</since>
	public bool __UninstallButtonEnabled
	{
		get { return _uninstallButtonEnabled; }
		set
		{
			if (_uninstallButtonEnabled == value)
			{
				return;
			}
			_uninstallButtonEnabled = value;
			OnPropertyChanged(nameof(__UninstallButtonEnabled));
		}
	}

	/// <summary>
	/// Gets or sets the tooltip for the uninstall button.
	/// </summary>
	/// <value>
	/// The tooltip for the uninstall button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __UninstallButtonTooltip
	{
		get { return _uninstallButtonTooltip; }
		set
		{
			if (_uninstallButtonTooltip == value)
			{
				return;
			}
			_uninstallButtonTooltip = value;
			OnPropertyChanged(nameof(__UninstallButtonTooltip));
		}
	}

	/// <summary>
	/// Gets or sets the welcome description.
	/// </summary>
	/// <value>
	/// The welcome description.
	/// </value>
	/// <since>1.11.1</since>
	public string __WelcomeDescription
	{
		get { return welcomeDescription; }
		set
		{
			if (welcomeDescription == value)
			{
				return;
			}
			welcomeDescription = value;
			OnPropertyChanged(nameof(__WelcomeDescription));
		}
	}

	/// <summary>
	/// Gets or sets the information the welcome description.
	/// </summary>
	/// <value>
	/// The information for the welcome description.
	/// </value>
	/// <since>2.0.3.1</since>
	public string __WelcomeHint
	{
		get { return welcomeHint; }
		set
		{
			if (welcomeHint == value)
			{
				return;
			}
			welcomeHint = value;
			OnPropertyChanged(nameof(__WelcomeHint));
		}
	}

	/// <summary>
	/// Gets or sets the Visibility of the HintIconAndBorder resource.
	/// </summary>
	/// <value>
	/// The hint icon and border visibility.
	/// </value>
	/// <since>2.0.3.1</since>
	public Visibility __HintVisibility
	{
		get { return hintVisibility; }
		set
		{
			if (hintVisibility == value)
			{
				return;
			}
			hintVisibility = value;
			OnPropertyChanged(nameof(__HintVisibility));
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="WelcomeViewModel" /> class.
	/// </summary>
	/// <since>1.11.1</since>
	public WelcomeViewModel()
	{
		__UriCommand = new UriCommand();
		__InstallButtonTitle = Properties.Resources.InstallButtonTitle;
		// ItemNamePlural fills the placeholder in the resource string. The install, modify and
		// repair subtitles all use the same value.
		__InstallButtonSubtitle = string.Format(Properties.Resources.InstallButtonSubtitle, DialogConnector.Obj.ItemNamePlural);
		__ModifyButtonTitle = Properties.Resources.ModifyButtonTitle;
		// Modifying only applies when more than one product set exists. With zero or one set, the
		// "not available" subtitle is shown instead. Count() enumerates ProductSets each time a
		// page is constructed.
		if (DialogConnector.Obj.ProductSets.Count() > 1)
		{
			__ModifyButtonSubtitle = string.Format(Properties.Resources.ModifyButtonSubtitle, DialogConnector.Obj.ItemNamePlural);
		}
		else
		{
			__ModifyButtonSubtitle = Properties.Resources.ModifyButtonSubtitleNotAvailable;
		}
		__RepairButtonTitle = Properties.Resources.RepairButtonTitle;
		__RepairButtonSubtitle = string.Format(Properties.Resources.RepairButtonSubtitle, DialogConnector.Obj.ItemNamePlural);
		// ReleaseLabel may contain line breaks. Each '\n' is replaced by a space so the product
		// name stays on one line in the button title and subtitle. For example, "Suite\n2" becomes
		// "Suite 2". A '\r' would remain.
		__UninstallButtonTitle = string.Format(Properties.Resources.UninstallButtonTitle, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
		__UninstallButtonSubtitle = string.Format(Properties.Resources.UninstallButtonSubtitle, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' '));
		__WelcomeDescription = Properties.Resources.WelcomeDescription;
		// Initial state: the hint is empty and collapsed, and all four buttons are disabled with
		// no tooltip. Nothing in this class enables them, so they stay unusable until other code
		// sets these properties.
		__WelcomeHint = String.Empty;
		__HintVisibility = Visibility.Collapsed;
		// The bool fields already default to false and the tooltips to null, so these assignments
		// hit the equality guard and raise no event. They only document the starting state.
		__InstallButtonEnabled = false;
		__InstallButtonTooltip = null;
		__ModifyButtonEnabled = false;
		__ModifyButtonTooltip = null;
		__RepairButtonEnabled = false;
		__RepairButtonTooltip = null;
		__UninstallButtonEnabled = false;
		__UninstallButtonTooltip = null;
	}
}
