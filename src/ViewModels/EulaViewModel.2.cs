using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using FirstFloor.ModernUI.Presentation;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels;

/// <summary>
/// Provides the state object for the "EULA" state.
/// </summary>
/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
public class EulaViewModel : BaseViewModel, INotifyPropertyChanged
{
	private string __documentTargetName;
	private string _nextButtonTooltip;
	private string _eulaPrintTooltip;
	private string _eulaSaveTooltip;

	/// <summary>
	/// Gets the print command.
	/// </summary>
	/// <value>
	/// The print command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __PrintCommand { get; set; }

	/// <summary>
	/// Gets the save command.
	/// </summary>
	/// <value>
	/// The save command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __SaveCommand { get; set; }

	/// <summary>
	/// Gets the reload command.
	/// </summary>
	/// <value>
	/// The reload command.
	/// </value>
	/// <since>2.0.0.0</since>
	public ICommand __RtfReloadCommand { get; set; }

	/// <summary>
	/// Gets the EULA agreement text.
	/// </summary>
	/// <value>
	/// The EULA agreement text.
	/// </value>
	/// <since>1.11.1</since>
	public string __EulaAgreementText { get; private set; }

	/// <summary>
	/// Gets the full name of the read file.
	/// </summary>
	/// <value>
	/// The full name of the read file.
	/// </value>
	/// <since>1.11.1</since>
	public string ReadFileFullPathName { get; private set; }

	/// <summary>
	/// Gets the name of the document target.
	/// </summary>
	/// <value>
	/// The name of the document target.
	/// </value>
	/// <since>1.11.1</since>
	public string __DocumentTargetName
	{
		get { return __documentTargetName; }
		private set
		{
			if (__documentTargetName == value)
			{
				return;
			}
			__documentTargetName = value;
			OnPropertyChanged(nameof(__DocumentTargetName));
		}
	}

	/// <summary>
	/// Gets or sets the next button tooltip.
	/// </summary>
	/// <value>
	/// The tooltip for the next button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __NextButtonTooltip
	{
		get { return _nextButtonTooltip; }
		set
		{
			if (_nextButtonTooltip == value)
			{
				return;
			}
			_nextButtonTooltip = value;
			OnPropertyChanged(nameof(__NextButtonTooltip));
		}
	}

	/// <summary>
	/// Gets or sets the EULA print tooltip.
	/// </summary>
	/// <value>
	/// The tooltip for the EULA pring button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __EulaPrintTooltip
	{
		get { return _eulaPrintTooltip; }
		set
		{
			if (_eulaPrintTooltip == value)
			{
				return;
			}
			_eulaPrintTooltip = value;
			OnPropertyChanged(nameof(__EulaPrintTooltip));
		}
	}

	/// <summary>
	/// Gets or sets the EULA save tooltip.
	/// </summary>
	/// <value>
	/// The tooltip for the EULA save button.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __EulaSaveTooltip
	{
		get { return _eulaSaveTooltip; }
		set
		{
			if (_eulaSaveTooltip == value)
			{
				return;
			}
			_eulaSaveTooltip = value;
			OnPropertyChanged(nameof(__EulaSaveTooltip));
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="EulaViewModel" /> class.
	/// </summary>
	/// <since>1.11.1</since>
	public EulaViewModel()
	{
		// The save target name differs from the source file. For example, DvdId 42 gives
		// "torneTec_EULA_42.rtf", so saved copies from different media can be told apart.
		__DocumentTargetName = "torneTec_EULA_" + DialogConnector.Obj.DvdId + ".rtf";
		// The EULA is read from the Resources folder beside the application base directory. The
		// path is fixed, so the file must ship in that location for print, save and reload to find
		// it.
		FileInfo targetFile = new($"{AppDomain.CurrentDomain.BaseDirectory}\\Resources\\torneTec_EULA.rtf");
		// The full path is resolved once here. The print and save commands receive this string,
		// while the reload command receives the FileInfo itself.
		ReadFileFullPathName = targetFile.FullName;
		__PrintCommand = new PrintCommand(ReadFileFullPathName);
		// The save command copies from the resolved source path to the DvdId-specific target name
		// set above. Both values must be assigned before this line.
		__SaveCommand = new SaveCommand(ReadFileFullPathName, __DocumentTargetName);
		__RtfReloadCommand = new ReloadCommand(targetFile);
		// Agreement text and tooltips are plain resource strings. The next button tooltip tells
		// the user that agreeing is required to proceed.
		__EulaAgreementText = Properties.Resources.EulaAgreementText;
		__NextButtonTooltip = Properties.Resources.Agree_to_the_license_informations_to_proceed;
		__EulaPrintTooltip = Properties.Resources.Click_to_print_the_eula;
		__EulaSaveTooltip = Properties.Resources.Click_to_save_the_eula;
	}
}
