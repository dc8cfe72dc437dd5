using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.Logging;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;
using System;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
	/// <summary>
	/// Contains <see cref="HelpViewModel"/> implementation.
	/// </summary>
	public class HelpViewModel : BaseViewModel
	{
		#region Obj
		/// <summary>
		/// default object
		/// </summary>
		public static HelpViewModel Obj { get; private set; }
		#endregion

		#region Commands
		/// <summary>
		/// LinkPdfUri command
		/// </summary>
		public ICommand __UriCommand { get; private set; }

		/// <summary>
		/// LinkPdfUrl command
		/// </summary>
		public ICommand __UrlCommand { get; private set; }
		/// <summary>
		/// LinkMail command
		/// </summary>
		public ICommand __MailtoCommand { get; private set; }
		/// <summary>
		/// LinkFile command
		/// </summary>
		public ICommand __FileCommand { get; private set; }
		#endregion

		#region Link string
		/// <summary>
		/// PDF-file link
		/// </summary>
		public string __LinkPdf { get; private set; }

		/// <summary>
		/// PDF link tooltip text
		/// </summary>
		public string __LinkPdfTooltip { get; private set; }
		/// <summary>
		/// PDF link title text
		/// </summary>
		public string __LinkPdfTitle { get; private set; }
		/// <summary>
		/// PDF link subtitle text
		/// </summary>
		public string __LinkPdfSubtitle { get; private set; }


		/// <summary>
		/// link1 url
		/// </summary>
		public string __Link1Url { get; private set; }

		/// <summary>
		/// link1 tooltip text
		/// </summary>
		public string __Link1Tooltip { get; private set; }
		/// <summary>
		/// link1 title text
		/// </summary>
		public string __Link1Title { get; private set; }
		/// <summary>
		/// link1 subtitle text
		/// </summary>
		public string __Link1Subtitle { get; private set; }


		/// <summary>
		/// link2 url
		/// </summary>
		public string __Link2Url { get; private set; }

		/// <summary>
		/// link2 tooltip text
		/// </summary>
		public string __Link2Tooltip { get; private set; }
		/// <summary>
		/// link2 title text
		/// </summary>
		public string __Link2Title { get; private set; }
		/// <summary>
		/// link2 subtitle text
		/// </summary>
		public string __Link2Subtitle { get; private set; }


		/// <summary>
		/// link3 url
		/// </summary>
		public string __Link3Url { get; private set; }

		/// <summary>
		/// link3 tooltip text
		/// </summary>
		public string __Link3Tooltip { get; private set; }
		/// <summary>
		/// link3 title text
		/// </summary>
		public string __Link3Title { get; private set; }
		/// <summary>
		/// link3 subtitle text
		/// </summary>
		public string __Link3Subtitle { get; private set; }


		/// <summary>
		/// link4 url
		/// </summary>
		public string __Link4Url { get; private set; }
		/// <summary>
		/// link4 tooltip text
		/// </summary>
		public string __Link4Tooltip { get; private set; }
		/// <summary>
		/// link4 title text
		/// </summary>
		public string __Link4Title { get; private set; }
		/// <summary>
		/// link4 subtitle text
		/// </summary>
		public string __Link4Subtitle { get; private set; }

		/// <summary>
		/// link5 url
		/// </summary>
		public string __Link5Url { get; private set; }

		/// <summary>
		/// link5 tooltip text
		/// </summary>
		public string __Link5Tooltip { get; private set; }
		/// <summary>
		/// link5 title text
		/// </summary>
		public string __Link5Title { get; private set; }
		/// <summary>
		/// link5 subtitle text
		/// </summary>
		public string __Link5Subtitle { get; private set; }


		/// <summary>
		/// link6 url
		/// </summary>
		public string __Link6Url { get; private set; }

		/// <summary>
		/// link6 tooltip text
		/// </summary>
		public string __Link6Tooltip { get; private set; }
		/// <summary>
		/// link6 title text
		/// </summary>
		public string __Link6Title { get; private set; }
		/// <summary>
		/// link6 subtitle text
		/// </summary>
		public string __Link6Subtitle { get; private set; }


		/// <summary>
		/// HomeUrl
		/// </summary>
		public string __HomeUrl { get; private set; }

		/// <summary>
		/// info contact e-mail-address
		/// </summary>
		public string __MainMail { get; private set; }

		/// <summary>
		/// support contact e-mail-address
		/// </summary>
		public string __SupportMail { get; private set; }

		/// <summary>
		/// help page image path
		/// </summary>
		public Uri __HelpImagePath { get; private set; }
		#endregion

		#region Member
	
		/// <summary>
		/// Holds the visibility flag of the installation succeeded info layer
		/// </summary>
		public Visibility __InstallTextVisible
		{
			get
			{
				return _installTextVisible;
			}
			set
			{
				if (_installTextVisible == value)
				{
					return;
				}
				_installTextVisible = value;
				OnPropertyChanged("__InstallTextVisible");
			}
		}
		/// <summary>
		/// Holds the visibility flag of the installation succeeded info layer
		/// </summary>
		private Visibility _installTextVisible;

		/// <summary>
		/// Holds the show/hide flag for the window install info layer
		/// </summary>
		/// <remarks>
		/// This property is evaluating the rule with the laoded window.DataContext, so if the value changes,
		/// all layer objects based on the visibilty of the <see cref="HelpViewModel.InstallVisible"/>
		/// will be switched on the fily.
		/// </remarks>
		public static Visibility InstallVisible
		{
			get
			{
				return HelpViewModel._installVisible;
			}
			set
			{
				// Both routes write the same static field, so the value survives when a new
				// instance is created.
				if (HelpViewModel.Obj != null)
				{
					HelpViewModel.Obj.__InstallVisible = value;
				}
				else
				{
					// No notification is raised on this route, because no instance is bound yet.
					HelpViewModel._installVisible = value;
				}
			}
		}
		/// <summary>
		/// Help screen about the install is visible or not
		/// </summary>
		public Visibility __InstallVisible
		{
			get
			{
				return _installVisible;
			}
			set
			{
				if (_installVisible == value)
				{
					return;
				}
				_installVisible = value;
				OnPropertyChanged("__InstallVisible");
			}
		}
		
		/// <summary>
		/// Holds the show/hide flag for the window install info layer
		/// </summary>
		private static Visibility _installVisible = Visibility.Collapsed;
		/// <summary>
		/// The message for the aborted installation 
		/// </summary>
		public string __InstallAbortedMessage
		{
			get
			{
				return _installAbortedMessage;
			}
			set
			{
				if (_installAbortedMessage == value)
				{
					return;
				}
				_installAbortedMessage = value;
				OnPropertyChanged("__InstallAbortedMessage");
			}
		}
		/// <summary>
		/// The message for the aborted installation
		/// </summary>
		private string _installAbortedMessage = string.Empty;

		/// <summary>
		/// Trigger for enabled than installation aborted.  
		/// </summary>
		public Visibility __InstallAbortedMessageVisible
		{
			get
			{
				return _installAbortedMessageVisible;
			}
			set
			{
				if (_installAbortedMessageVisible == value)
				{
					return;
				}
				_installAbortedMessageVisible = value;
				OnPropertyChanged("__InstallAbortedMessageVisible");
			}
		}
		/// <summary>
		/// _installAbortedMessageVisible.
		/// </summary>
		private Visibility _installAbortedMessageVisible = Visibility.Collapsed;

		#endregion
	
		#region Ctr
		/// <summary>
		/// Ctr for <see cref="HelpViewModel"/>
		/// </summary>
		public HelpViewModel()
		{
			// The static Obj always points at the most recently built instance. The static
			// InstallVisible setter relies on it to reach a live view model.
			HelpViewModel.Obj = this;
			__UriCommand = new UriCommand();
            __UrlCommand = new UrlCommand();
			__MailtoCommand = new MailtoCommand();
            __FileCommand = new FileCommand();

            // The leading slashes are trimmed so the relative help path joins onto the base
            // directory instead of replacing it. LocalPath turns the file Uri back into a plain
            // file system path for the link and tooltip.
            __LinkPdf = new Uri(AppDomain.CurrentDomain.BaseDirectory + 
                DialogConnector.Obj.HelpPdfPath.ToString().TrimStart('/')).LocalPath;
            __LinkPdfTitle = Resources.Setup_User_Documentation;
			__LinkPdfSubtitle = Resources.Look_for_further_informations;
			__LinkPdfTooltip = __LinkPdf;


            // Each link's tooltip repeats its URL, so the user sees the target before clicking.
            __Link1Url = DialogConnector.Obj.SupportRequestUrl;
			__Link1Title = Resources.Support_Request;
			__Link1Subtitle = Resources.A_web_based_form_to_get_individual_assistance;
			__Link1Tooltip = DialogConnector.Obj.SupportRequestUrl;


            __Link2Url = DialogConnector.Obj.ProductSupportCenterUrl;
			__Link2Title = Resources.Product_Support_Centers;
			__Link2Subtitle = Resources.Fast_access_to_support_informations_for_several_products;
			__Link2Tooltip = DialogConnector.Obj.ProductSupportCenterUrl;


            __Link3Url = DialogConnector.Obj.KnowledgeBaseUrl;
			__Link3Title = Resources.Knowledge_Base;
			__Link3Subtitle = Resources.Informations_that_may_help_you_to_solve_problems_yourself;
			__Link3Tooltip = DialogConnector.Obj.KnowledgeBaseUrl;


            __Link4Url = DialogConnector.Obj.UpdatesPatchesUrl;
			__Link4Title = Resources.Updates_Patches;
			__Link4Subtitle = Resources.Downloads_of_patches_and_updates_for_torneTec_products;
			__Link4Tooltip = DialogConnector.Obj.UpdatesPatchesUrl;


            __Link5Url = DialogConnector.Obj.VersionCompatibilityInformationUrl;
			__Link5Title = Resources.Version_Compatibility_Information;
			__Link5Subtitle = Resources.New_Features_MATLAB_and_operating_system_compatibility;
			__Link5Tooltip = DialogConnector.Obj.VersionCompatibilityInformationUrl;


            __Link6Url = DialogConnector.Obj.TrainingUrl;
			__Link6Title = Resources.Training;
			__Link6Subtitle = Resources.To_get_you_under_way_quickly_we_regularly_hold_training_seminars;
			__Link6Tooltip = DialogConnector.Obj.TrainingUrl;


			// The home link and the mail addresses come from resources, not from the connector, so
			// they cannot be changed by the dialog configuration.
			__HomeUrl = Resources.InstallNewsUrl;
			__MainMail = Resources.info_tornetec_de;
			__SupportMail = Resources.support_tornetec_de;
            __HelpImagePath = DialogConnector.Obj.HelpImagePath;
		}
		#endregion
	}
}
