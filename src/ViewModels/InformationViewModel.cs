using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using FirstFloor.ModernUI.Presentation;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;

namespace torneTec.SetupGen.MasterSetup.ViewModels;

/// <summary>
/// Provides the state object for the "Information" state.
/// </summary>
/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
public class InformationViewModel : BaseViewModel, INotifyPropertyChanged
{
	private string __documentTargetName;
	private string _informationFirstComment;
	private string _informationFirstCommentText;
	private string _informationSecondComment;
	private string _informationSecondCommentText;
	private string _informationPrintTooltip;
	private string _informationSaveTooltip;

	/// <summary>
	/// Gets the print command.
	/// </summary>
	/// <value>
	/// The print command.
	/// </value>
	/// <since>2.0.0.0</since>
	public ICommand __PrintCommand { get; set; }

	/// <summary>
	/// Gets the save command.
	/// </summary>
	/// <value>
	/// The save command.
	/// </value>
	/// <since>2.0.0.0</since>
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
	/// Gets the full name of the read file.
	/// </summary>
	/// <value>
	/// The full name of the read file.
	/// </value>
	/// <since>2.0.0.0</since>
	public string ReadFileFullPathName { get; private set; }

	/// <summary>
	/// Gets the name of the document target.
	/// </summary>
	/// <value>
	/// The name of the document target.
	/// </value>
	/// <since>2.0.0.0</since>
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
	/// Gets or sets the information first comment.
	/// </summary>
	/// <value>
	/// The information first comment.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationFirstComment
	{
		get { return _informationFirstComment; }
		set
		{
			if (_informationFirstComment == value)
			{
				return;
			}
			_informationFirstComment = value;
			OnPropertyChanged(nameof(__InformationFirstComment));
		}
	}

	/// <summary>
	/// Gets or sets the information first comment text.
	/// </summary>
	/// <value>
	/// The information first comment text.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationFirstCommentText
	{
		get { return _informationFirstCommentText; }
		set
		{
			if (_informationFirstCommentText == value)
			{
				return;
			}
			_informationFirstCommentText = value;
			OnPropertyChanged(nameof(__InformationFirstCommentText));
		}
	}

	/// <summary>
	/// Gets or sets the information second comment.
	/// </summary>
	/// <value>
	/// The information second comment.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationSecondComment
	{
		get { return _informationSecondComment; }
		set
		{
			if (_informationSecondComment == value)
			{
				return;
			}
			_informationSecondComment = value;
			OnPropertyChanged(nameof(__InformationSecondComment));
		}
	}

	/// <summary>
	/// Gets or sets the information second comment text.
	/// </summary>
	/// <value>
	/// The information second comment text.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationSecondCommentText
	{
		get { return _informationSecondCommentText; }
		set
		{
			if (_informationSecondCommentText == value)
			{
				return;
			}
			_informationSecondCommentText = value;
			OnPropertyChanged(nameof(__InformationSecondCommentText));
		}
	}

	/// <summary>
	/// Gets or sets the information print tooltip.
	/// </summary>
	/// <value>
	/// The information print tooltip.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationPrintTooltip
	{
		get { return _informationPrintTooltip; }
		set
		{
			if (_informationPrintTooltip == value)
			{
				return;
			}
			_informationPrintTooltip = value;
			OnPropertyChanged(nameof(__InformationPrintTooltip));
		}
	}

	/// <summary>
	/// Gets or sets the information save tooltip.
	/// </summary>
	/// <value>
	/// The information save tooltip.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __InformationSaveTooltip
	{
		get { return _informationSaveTooltip; }
		set
		{
			if (_informationSaveTooltip == value)
			{
				return;
			}
			_informationSaveTooltip = value;
			OnPropertyChanged(nameof(__InformationSaveTooltip));
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="InformationViewModel" /> class.
	/// </summary>
	/// <since>2.0.0.0</since>
	public InformationViewModel()
	{
		// The saved copy is named per medium. For example, DvdId 42 gives
		// "torneTec_Information_42.rtf". The source file keeps its own fixed name.
		__DocumentTargetName = "torneTec_Information_" + DialogConnector.Obj.DvdId + ".rtf";
		// The pre-install information comes from Readme.rtf in the Resources folder under the
		// application base directory. Print, save and reload all depend on the file being at that
		// path.
		FileInfo targetFile = new FileInfo($"{AppDomain.CurrentDomain.BaseDirectory}\\Resources\\Readme.rtf");
		// The path is resolved once. Print and save take the string, while reload takes the
		// FileInfo, so all three refer to the same file.
		ReadFileFullPathName = targetFile.FullName;
		__PrintCommand = new PrintCommand(ReadFileFullPathName);
		// The target name must be assigned before this line, because the command receives its
		// current value rather than reading the property later.
		__SaveCommand = new SaveCommand(ReadFileFullPathName, __DocumentTargetName);
		// The reload command gets the FileInfo so the displayed document can be read again from
		// disk.
		__RtfReloadCommand = new ReloadCommand(targetFile);
		// The first pair of texts tells the user that protection software such as firewalls or
		// virus scanners must not block the installation.
		__InformationFirstComment = Properties.Resources.Disable_software_like_windows_defender__firewalls_or_anti_virus_software;
		__InformationFirstCommentText = Properties.Resources.Make_sure_that_the_installation_is_not_blocked_by_system_protection_software;
		// The second pair tells the user to disable power saving states, because the installation
		// must not be interrupted by the host PC sleeping.
		__InformationSecondComment = Properties.Resources.Disable_all_power_saving_states_during_installation;
		__InformationSecondCommentText = Properties.Resources.The_installation_process_must_not_be_interrupted_by_your_host_PC_activating_a_power_saving_state;
		// The print and save tooltips are fixed resource strings. They are set once here and not
		// changed later by this class.
		__InformationPrintTooltip = Properties.Resources.Click_to_print_the_informations;
		__InformationSaveTooltip = Properties.Resources.Click_to_save_the_informations;
	}
}
