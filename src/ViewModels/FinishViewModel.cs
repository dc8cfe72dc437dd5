/*
 * Builds the finish page's title, body text, log link and reboot notice from the run mode and
 * finish state held on DialogConnector.Obj. The constructor sets up the close and log commands and
 * the fixed reboot text, and subscribes to two DialogConnector.Obj events. ContentChanged reruns
 * GetMessage to rebuild the texts, and UserWantsReboot reveals the reboot notice. It then calls
 * GetMessage once so the page has text before any event fires. GetMessage can also be called
 * without a view model, in which case it only returns the title for the current state.
 */
using torneTec.SetupGen.MasterSetup.Base.Enums;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;

using System;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
	/// <summary>
	/// Class <see cref="FinishViewModel"/> is a ViewModel for the finish page.
	/// </summary>
	public class FinishViewModel : BaseViewModel
	{
		#region Member

		/// <summary>
		/// Holds the reboot message
		/// </summary>
		private string _messageReboot;

		/// <summary>
		/// Command for cancelling page.
		/// </summary>
		public ICommand __CloseCommand { get; set; }

		/// <summary>
		///open log command
		/// </summary>
		public ICommand __OpenLogsCommand { get; set; }

		/// <summary>
		/// Holds the title for the finish page.
		/// </summary>
		public string __MessageTitle
		{
			get
			{
				return _messageTitle;
			}
			set
			{
				// Skipping equal values means bindings only get PropertyChanged on a real change;
				// the other setters in this class follow the same pattern.
				if (_messageTitle == value)
				{
					return;
				}
				_messageTitle = value;
				OnPropertyChanged("__MessageTitle");
			}
		}
		/// <summary>
		/// The title for the finsh page.
		/// </summary>
		private string _messageTitle = string.Empty;

		/// <summary>
		/// Holds the finish message text.
		/// </summary>
		public string FinishMessageText
		{
			get
			{
				return _finishMessageText;
			}
			set
			{
				if (_finishMessageText == value)
				{
					return;
				}
				_finishMessageText = value;
				OnPropertyChanged("FinishMessageText");
			}
		}

		/// <summary>
		/// The finish message text
		/// </summary>
		private string _finishMessageText = string.Empty;

		/// <summary>
		/// Text bound to the log link; GetMessage sets it to DialogConnector.Obj.LogPath for every
		/// outcome except success, where it is cleared.
		/// </summary>
		public string __MessageLink
		{
			get
			{
				return _messageLink;
			}
			set
			{
				if (_messageLink == value)
				{
					return;
				}
				_messageLink = value;
				OnPropertyChanged("__MessageLink");
			}
		}

		/// <summary>
		/// Holds the logpath link for the logpath on the finish page.
		/// </summary>
		private string _messageLink = string.Empty;

		/// <summary>
		/// Shows or hides the log link; GetMessage collapses it on success and makes it visible for
		/// every other finish state.
		/// </summary>
		public Visibility __MessageLinkVisible
		{
			get
			{
				return _messageLinkVisible;
			}
			set
			{
				if (_messageLinkVisible == value)
				{
					return;
				}
				_messageLinkVisible = value;
				OnPropertyChanged("__MessageLinkVisible");
			}
		}
		private Visibility _messageLinkVisible = Visibility.Collapsed;
		/// <summary>
		/// Reboot notice text, set once in the constructor; whether it appears is governed by
		/// __MessageRebootVisible.
		/// </summary>
		public string __MessageReboot
		{
			get
			{
				return _messageReboot;
			}
			set
			{
				if (_messageReboot == value)
				{
					return;
				}
				_messageReboot = value;
				OnPropertyChanged("__MessageReboot");
			}
		}
		/// <summary>
		/// Holds the visibility flag for the reboot message
		/// </summary>
		public Visibility __MessageRebootVisible
		{
			get
			{
				return _messageRebootVisible;
			}
			set
			{
				if (_messageRebootVisible == value)
				{
					return;
				}
				_messageRebootVisible = value;
				OnPropertyChanged("__MessageRebootVisible");
			}
		}
		/// <summary>
		/// Holds the visibility flag for the reboot message
		/// </summary>
		private Visibility _messageRebootVisible = Visibility.Collapsed;
		#endregion
		#region Ctr
		/// <summary>
		/// Ctr for <see cref="FinishViewModel"/>.
		/// </summary>
		public FinishViewModel()
		{
			// The close command is built here with two flags, and the log command is a plain
			// UrlCommand.
			__CloseCommand = new CloseButtonCommand(false, true);
			__OpenLogsCommand = new UrlCommand();
			__MessageReboot = Resources.The_system_will_reboot_after_closing_the_setup;
            

            // Both handlers capture this instance and are never detached, so every instance built
            // keeps reacting to later events on DialogConnector.Obj.
            DialogConnector.Obj.ContentChanged += (sender, args) => GetMessage(this);
			// Nothing in this class collapses the notice again, so once shown it stays visible.
			DialogConnector.Obj.UserWantsReboot += (sender, args) => { __MessageRebootVisible = Visibility.Visible; };

			// Fills the texts for the state current at construction; later changes arrive through
			// ContentChanged.
			GetMessage(this);
		}
		#endregion

		#region Interaction slots - eventhandler
		/// <summary>
		/// Reads the current message and message title.
		/// </summary>
		/// <param name="viewModel">The finish view model to which the finish
		/// message is read.</param>
		/// <returns>The message title.</returns>
		internal static string GetMessage(FinishViewModel viewModel = null)
		{
			// One title per finish state; the run-mode switch below fills all four.
			string installedString = string.Empty;
			string partialEffectiveFinishedString = string.Empty;
			string finishImpactedFinishedString = string.Empty;
			string undefinedFinishedString = string.Empty;

			// These defaults hold for every mode except Uninstall, which swaps in its own uninstall
			// wording.
			string messageNoReboot = Resources.Finish_installation_of_help_contents_might_still_be_running_NoRestart;
			string messageNeedReboot = Resources.Finish_installation_of_help_contents_might_still_be_running_Restart;

			// Any run mode other than the four named ones falls to default and gets generic action
			// wording.
			switch (DialogConnector.Obj.RunMode)
			{
				case InstallStateEnum.Install:
					installedString = Resources.FinishViewModel_GetMessage_Installation_completed_;
					partialEffectiveFinishedString = Resources.FinishViewModel_GetMessage_Installation_partially_completed_;
					finishImpactedFinishedString = Resources.FinishViewModel_GetMessage_Installation_failed_;
					undefinedFinishedString = Resources.FinishViewModel_GetMessage_Installation_is_undefined_;
					break;
				case InstallStateEnum.Modify:
					installedString = Resources.FinishViewModel_GetMessage_Modification_completed_;
					partialEffectiveFinishedString = Resources.FinishViewModel_GetMessage_Modification_partially_completed_;
					finishImpactedFinishedString = Resources.FinishViewModel_GetMessage_Modification_failed_;
					undefinedFinishedString = Resources.FinishViewModel_GetMessage_Modification_is_undefined_;
					break;
				case InstallStateEnum.Repair:
					installedString = Resources.FinishViewModel_GetMessage_Repair_process_completed_;
					partialEffectiveFinishedString = Resources.FinishViewModel_GetMessage_Repair_process_partially_completed_;
					finishImpactedFinishedString = Resources.FinishViewModel_GetMessage_Repair_process_failed_;
					undefinedFinishedString = Resources.FinishViewModel_GetMessage_Repair_process_is_undefined_;
					break;
				case InstallStateEnum.Uninstall:
					installedString = Resources.FinishViewModel_GetMessage_Uninstall_process_completed_;
					partialEffectiveFinishedString = Resources.FinishViewModel_GetMessage_Uninstall_process_partially_completed_;
					finishImpactedFinishedString = Resources.FinishViewModel_GetMessage_Uninstall_process_failed_;
					undefinedFinishedString = Resources.FinishViewModel_GetMessage_Uninstall_process_is_undefined_;
					messageNoReboot = Resources.Finish_installation_of_help_contents_might_still_be_running_Uninstall_NoRestart;
					messageNeedReboot = Resources.Finish_installation_of_help_contents_might_still_be_running_Uninstall_Restart;
					break;
				default:
					installedString = Resources.FinishViewModel_GetMessage_Action_completed_;
					partialEffectiveFinishedString = Resources.FinishViewModel_GetMessage_Action_partially_completed_;
					finishImpactedFinishedString = Resources.FinishViewModel_GetMessage_Action_failed_;
					undefinedFinishedString = Resources.FinishViewModel_GetMessage_Action_is_undefined_;
					break;
			}


			string addHint = string.Empty;

			//add hint for decrypt your software for Install, Modify and Repair action
			if (DialogConnector.Obj.RunMode == InstallStateEnum.Install ||
				DialogConnector.Obj.RunMode == InstallStateEnum.Modify ||
                DialogConnector.Obj.RunMode == InstallStateEnum.Repair)
            {
                addHint = Resources.Decrypt_Your_Software_Hint +
                    Environment.NewLine + Environment.NewLine;
            }

			switch (DialogConnector.Obj.FinishState)
			{
				case FinishStateEnum.Successful:
					// Declared inside the first case but visible to the later case sections, which
					// share the switch scope; each section assigns before reading.
					int rebootEnum;
					string completeSetupText;

					// With a null view model the method only returns the title and never calls the
					// reboot check.
					if (viewModel != null)
					{
						viewModel.FinishMessageText = string.Empty;
						// string.Format with no arguments only collapses doubled braces, and it
						// throws if the resource contains a placeholder such as {0}.
						viewModel.__MessageTitle = string.Format(installedString);
						// Codes 0, 1 and 2 are handled below; any other value keeps the plain
						// close-button text set next.
						rebootEnum = Helpers.RebootRequired.CheckIsPreviousRebootRequiredEx();

						completeSetupText = addHint + Resources.Hit_close_button;
						if (rebootEnum == 0)
						{
							completeSetupText = addHint + messageNoReboot +
								Environment.NewLine + Environment.NewLine + Resources.Hit_close_button;
						}
						// Not chained to the code 0 test, but since codes 0, 1 and 2 exclude one
						// another at most one branch changes the text. For Install with code 1 the
						// result is newline, hint, blank line, need-reboot text, blank line,
						// restart instruction.
						if (rebootEnum == 1)
						{
							completeSetupText = addHint + messageNeedReboot +
								Environment.NewLine + Environment.NewLine + Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_;
						}
						else if (rebootEnum == 2)
						{
							completeSetupText = addHint + messageNeedReboot +
								Environment.NewLine + Environment.NewLine + Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_as_admin;
						}

						// The leading newline is added after the branches, so it applies to every
						// code.
						viewModel.FinishMessageText = Environment.NewLine + completeSetupText;
						viewModel.__MessageLink = string.Empty;
						viewModel.__MessageLinkVisible = Visibility.Collapsed;
					}
					return string.Format(installedString);
				case FinishStateEnum.PartialEffective:
					if (viewModel != null)
					{
						viewModel.FinishMessageText = string.Empty;
						viewModel.__MessageTitle = string.Format(partialEffectiveFinishedString);
						rebootEnum = Helpers.RebootRequired.CheckIsPreviousRebootRequiredEx();
						// Code 0 or any other value adds no restart line here, so the body is just
						// the log hint; the mode-specific reboot messages and the hint are not
						// used in this state.
						if (rebootEnum == 1)
						{
							viewModel.FinishMessageText = Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_ + Environment.NewLine;
						}
						else if (rebootEnum == 2)
						{
							viewModel.FinishMessageText = Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_as_admin + Environment.NewLine;
						}
						viewModel.FinishMessageText = viewModel.FinishMessageText + Resources.See_log_files_for_details;
						// The log path is shown so the user can inspect what failed partially.
						viewModel.__MessageLink = DialogConnector.Obj.LogPath;
						viewModel.__MessageLinkVisible = Visibility.Visible;
					}
					return string.Format(partialEffectiveFinishedString);
				// Same layout as the partial case; only the title differs.
				case FinishStateEnum.FinishImpacted:
					if (viewModel != null)
					{
						viewModel.FinishMessageText = string.Empty;
						viewModel.__MessageTitle = string.Format(finishImpactedFinishedString);
						rebootEnum = Helpers.RebootRequired.CheckIsPreviousRebootRequiredEx();
						if (rebootEnum == 1)
						{
							viewModel.FinishMessageText = Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_ + Environment.NewLine;
						}
						else if (rebootEnum == 2)
						{
							viewModel.FinishMessageText = Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_as_admin + Environment.NewLine;
						}
						viewModel.FinishMessageText = viewModel.FinishMessageText + Resources.See_log_files_for_details;
						viewModel.__MessageLink = DialogConnector.Obj.LogPath;
						viewModel.__MessageLinkVisible = Visibility.Visible;
					}
					return string.Format(finishImpactedFinishedString);
				default:
					if (viewModel != null)
					{
						viewModel.FinishMessageText = string.Empty;
						viewModel.__MessageTitle = string.Format(undefinedFinishedString);
						rebootEnum = Helpers.RebootRequired.CheckIsPreviousRebootRequiredEx();

						// Unlike success, no hint is prefixed here. With code 0 the result is
						// newline, no-reboot text, blank line, close-button text, with the log
						// hint appended directly without a separator.
						if (rebootEnum == 0)
						{
							viewModel.FinishMessageText = messageNoReboot +
								Environment.NewLine + Environment.NewLine + Resources.Hit_close_button;
						}
						else if (rebootEnum == 1)
						{
							viewModel.FinishMessageText = messageNeedReboot +
								Environment.NewLine + Environment.NewLine + Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_;
						}
						else if (rebootEnum == 2)
						{
							viewModel.FinishMessageText = messageNeedReboot +
								Environment.NewLine + Environment.NewLine + Resources.FinishViewModel_GetMessage_To_complete_the_setup__restart_your_computer_as_admin;
						}

						// With a code outside 0 to 2 the body was emptied above, so the result is
						// a newline followed by the log hint.
						viewModel.FinishMessageText = Environment.NewLine + viewModel.FinishMessageText + Resources.See_log_files_for_details;
						viewModel.__MessageLink = DialogConnector.Obj.LogPath;
						viewModel.__MessageLinkVisible = Visibility.Visible;

					}
					// Same title already set on the view model, returned so callers without a view
					// model can still read it.
					return string.Format(undefinedFinishedString);
			}
		}
		#endregion
	}
}
