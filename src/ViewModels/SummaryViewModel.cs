using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels;

/// <summary>
/// Provides the state object for the "Summary" state.
/// </summary>
/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
public class SummaryViewModel : BaseViewModel, INotifyPropertyChanged
{
	private string _summaryFirstComment;
	private string _summaryFirstCommentText;
	private string _summarySecondComment;
	private string _summarySecondCommentText;
	private string _startTitle;
	private string _summarySaveTooltip;
	private string _summaryPrintTooltip;

	/// <summary>
	/// Gets the print command.
	/// </summary>
	/// <value>
	/// The print command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __PrintCommand { get; set; }

	/// <summary>
	/// Unlike the print command, the save command has a notifying setter. It is replaced whenever
	/// the dialog content changes, and the view must pick up the new instance.
	/// </summary>
	private ICommand saveCommand;

	/// <summary>
	/// Gets the save command.
	/// </summary>
	/// <value>
	/// The save command.
	/// </value>
	/// <since>1.11.1</since>
	public ICommand __SaveCommand
	{
		get { return saveCommand; }
		set
		{
			saveCommand = value;
			OnPropertyChanged(nameof(__SaveCommand));
		}
	}

	/// <summary>
	/// Gets the name of the document target.
	/// </summary>
	/// <value>
	/// The name of the document target.
	/// </value>
	/// <since>1.11.1</since>
	public string __DocumentTargetName => $"torneTec_{DialogConnector.Obj.RunMode}Summary_{DialogConnector.Obj.DvdId}.rtf";

	/// <summary>
	/// Gets or sets the summary first comment.
	/// </summary>
	/// <value>
	/// The summary first comment.
	/// </value>
	/// <since>1.11.1</since>
	public string __SummaryFirstComment
	{
		get { return _summaryFirstComment; }
		set
		{
			if (_summaryFirstComment == value)
			{
				return;
			}
			_summaryFirstComment = value;
			OnPropertyChanged(nameof(__SummaryFirstComment));
		}
	}

	/// <summary>
	/// Gets or sets the summary first comment text.
	/// </summary>
	/// <value>
	/// The summary first comment text.
	/// </value>
	/// <since>1.11.1</since>
	public string __SummaryFirstCommentText
	{
		get { return _summaryFirstCommentText; }
		set
		{
			if (_summaryFirstCommentText == value)
			{
				return;
			}
			_summaryFirstCommentText = value;
			OnPropertyChanged(nameof(__SummaryFirstCommentText));
		}
	}

	/// <summary>
	/// Gets or sets the summary second comment.
	/// </summary>
	/// <value>
	/// The summary second comment.
	/// </value>
	/// <since>1.11.1</since>
	public string __SummarySecondComment
	{
		get { return _summarySecondComment; }
		set
		{
			if (_summarySecondComment == value)
			{
				return;
			}
			_summarySecondComment = value;
			OnPropertyChanged(nameof(__SummarySecondComment));
		}
	}

	/// <summary>
	/// Gets or sets the summary second comment text.
	/// </summary>
	/// <value>
	/// The summary second comment text.
	/// </value>
	/// <since>1.11.1</since>
	public string __SummarySecondCommentText
	{
		get { return _summarySecondCommentText; }
		set
		{
			if (_summarySecondCommentText == value)
			{
				return;
			}
			_summarySecondCommentText = value;
			OnPropertyChanged(nameof(__SummarySecondCommentText));
		}
	}

	/// <summary>
	/// Gets or sets the start title.
	/// </summary>
	/// <value>
	/// The start title.
	/// </value>
	/// <since>1.11.1</since>
	public string __StartTitle
	{
		get { return _startTitle; }
		set
		{
			if (_startTitle == value)
			{
				return;
			}
			_startTitle = value;
			OnPropertyChanged(nameof(__StartTitle));
		}
	}

	/// <summary>
	/// Gets or sets the summary save tooltip.
	/// </summary>
	/// <value>
	/// The summary save tooltip.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __SummarySaveTooltip
	{
		get { return _summarySaveTooltip; }
		set
		{
			if (_summarySaveTooltip == value)
			{
				return;
			}
			_summarySaveTooltip = value;
			OnPropertyChanged(nameof(__SummarySaveTooltip));
		}
	}

	/// <summary>
	/// Gets or sets the summary print tooltip.
	/// </summary>
	/// <value>
	/// The summary print tooltip.
	/// </value>
	/// <since>2.0.0.0</since>
	public string __SummaryPrintTooltip
	{
		get { return _summaryPrintTooltip; }
		set
		{
			if (_summaryPrintTooltip == value)
			{
				return;
			}
			_summaryPrintTooltip = value;
			OnPropertyChanged(nameof(__SummaryPrintTooltip));
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="SummaryViewModel" /> class.
	/// </summary>
	/// <since>1.11.1</since>
	public SummaryViewModel()
	{
		// The handler rebuilds the save command so the target file name follows the current
		// RunMode and DvdId. The subscription is never removed, so DialogConnector.Obj keeps this
		// instance reachable.
		DialogConnector.Obj.ContentChanged += OnRunModeChanged;
		// The summary print command gets an empty path, unlike the EULA and information pages,
		// which pass the file they display.
		__PrintCommand = new PrintCommand(string.Empty);
		// The file name is taken once, when the command is built. For example, RunMode Install and
		// DvdId 42 give "torneTec_InstallSummary_42.rtf". The enum name of RunMode is inserted as
		// text.
		__SaveCommand = new SaveToRtfCommand(__DocumentTargetName);
		// In config-only mode, the next button saves the configuration instead of starting the
		// run, and its title switches from Start to Save to match.
		if (!MsCmdLineStates.Configonly)
		{
			__NextCommand = new NextButtonCommand();
			__StartTitle = Properties.Resources.Start;
		}
		else
		{
			__NextCommand = new ConfigOnlyCommand();
			__StartTitle = Properties.Resources.Save;
		}
		// The two comment pairs are fixed resource texts that point the user to the Installation
		// Manager for licensing and MATLAB version setup after the run.
		__SummaryFirstComment = Properties.Resources.Execute_the_Installation_Manager_to_configure_license_informations;
		__SummaryFirstCommentText = Properties.Resources.To_activate_your_local_or_floating_network_license_start_the_Installation_Manager;
		__SummarySecondComment = Properties.Resources.Execute_the_Installation_Manager_to_configure_the_MATLAB_versions;
		__SummarySecondCommentText = Properties.Resources.Matlab_dependent_torneTec_software_will_be_connected_to_the_newest_compatible_MATLAB_version;
		__SummaryPrintTooltip = Properties.Resources.Click_to_print_the_summary;
		__SummarySaveTooltip = Properties.Resources.Click_to_save_the_summary;
	}

	/// <summary>
	/// Handles the ContentChanged event of the DialogConnector object.
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
	/// <since>1.12.0</since>
	private void OnRunModeChanged(object sender, EventArgs e)
	{
		// SaveToRtfCommand holds the name it was built with. A new instance is created rather than
		// updated, and the notifying setter tells the view to rebind.
		__SaveCommand = new SaveToRtfCommand(__DocumentTargetName);
	}
}
