using System.Windows;
using System.Windows.Input;

using System;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.Logging;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
	/// <summary>
	/// <see cref="PathViewModel"/> is a ViewModel for the path settings.
	/// </summary>
	public class PathViewModel : BaseViewModel
	{
        /// <summary>
        /// Command to get the disk space for a given path
        /// </summary>
        public ICommand __DiskSpaceDetailCommand { get; private set; }

        #region Member

        /// <summary>
        ///The installation path holder variable.
        /// </summary>
        private string _globalInstallationPath;
	   
		/// <summary>
		/// Holds the global installation path.
		/// </summary>
		public string __GlobalInstallationPath
		{
			get
			{
				return _globalInstallationPath;
			}
			set
			{
				if (_globalInstallationPath == value)
				{
					return;
				}
				_globalInstallationPath = value;
				OnPropertyChanged("__GlobalInstallationPath");
			}
		}
		
		/// <summary>
		/// Holds the hint visibility flag.
		/// </summary>
		public Visibility __PathHintVisibility
		{
			get
			{
				return pathHintVisibility;
			}
			set
			{
				if (pathHintVisibility == value)
				{
					return;
				}
				pathHintVisibility = value;
				OnPropertyChanged("__PathHintVisibility");
			}
		}
		/// <summary>
		/// Holds the path hint visibility flag.
		/// </summary>
		private Visibility pathHintVisibility;

		/// <summary>
		/// Holds the path hint text.
		/// </summary>
		public string __PathHint
		{
			get
			{
				return pathHint;
			}
			set
			{
				if (pathHint == value)
				{
					return;
				}
				pathHint = value;
				OnPropertyChanged("__PathHint");
			}
		}
		/// <summary>
		/// Holds the path hint text.
		/// </summary>
		private string pathHint;

		/// <summary>
		/// Holds the configuration image path.
		/// </summary>
		public Uri __ConfigurationImage 
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds if the configuration image visible.
		/// </summary>
		public Visibility __ConfigurationImageVisibility
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the configuration global settings button title.
		/// </summary>
		public string __ConfigurationGlobalSettingsButtonTitle
		{ 
			get; 
			private set; 
		}

		/// <summary>
		/// Holds the configuration global settings button text.
		/// </summary>
		public string __ConfigurationGlobalSettingsButtonText
		{
			get; 
			private set; 
		}

		/// <summary>
		/// Holds the click to configure text.
		/// </summary>
		public string __ConfigurationClickToConfigure
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the configuration comment text.
		/// </summary>
		public string __ConfigurationComment
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the flag if the configuration is enabled or not.
		/// </summary>
		public bool __ConfigurationEnabled
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the visibilty of the configuration logo
		/// </summary>
		public Visibility __ConfigurationLogoVisibility
		{
			get;
			private set;
		}

		/// <summary>
		/// Holds the mouse pointer style.
		/// </summary>
		public Cursor __ConfigurePathCursor
		{
			get;
			set;
		}
	    #endregion


        #region Ctr
        /// <summary>
        /// Ctr for <see cref="PathViewModel"/>.
        /// </summary>
        public PathViewModel()
	    {
		    // Starts with the path held by the shared connector. Later changes come only through
		    // the disk space command.
		    __GlobalInstallationPath = DialogConnector.Obj.GlobalInstallationPath;

            __DiskSpaceDetailCommand = new DiskSpaceDetailCommand();
            ((DiskSpaceDetailCommand)__DiskSpaceDetailCommand).PropertyChanged += (sender, args) =>
            {
                __GlobalInstallationPath = ((DiskSpaceDetailCommand)sender).Path;
                __PathHintVisibility = Visibility.Collapsed;
                __PathHint = string.Empty;
            };


            __ConfigurationImage = DialogConnector.Obj.ConfigurationImagePath;
			// The image is hidden exactly when no image path is configured, so the view never
			// tries to load a null Uri.
			__ConfigurationImageVisibility = (DialogConnector.Obj.ConfigurationImagePath == null) ? Visibility.Collapsed : Visibility.Visible;
			__ConfigurationGlobalSettingsButtonTitle = Resources.ConfigurationGlobalSettingsTitle;
			__ConfigurationGlobalSettingsButtonText = Resources.ConfigurationGlobalInstallationPath;

			// With fixed target directories, the configure area looks inert: arrow cursor, no
			// logo, no click text, and it is disabled. Otherwise it is fully active with a hand
			// cursor.
			if (DialogConnector.Obj.OnlyFixedTargetDirs)
			{
				__ConfigurePathCursor = Cursors.Arrow;
				__ConfigurationLogoVisibility = Visibility.Collapsed;
				__ConfigurationComment = Resources.ConfigurationCommentNotChangeable;
				__ConfigurationClickToConfigure = string.Empty;
				__ConfigurationEnabled = false;
			}
			else
			{
				__ConfigurePathCursor = Cursors.Hand;
				__ConfigurationLogoVisibility = Visibility.Visible;
				__ConfigurationComment = Resources.ConfigurationComment;
				__ConfigurationClickToConfigure = Resources.ConfigurationClickToConfigure;
				__ConfigurationEnabled = true;
			}
			// The hint starts hidden and empty in both branches.
			__PathHintVisibility = Visibility.Collapsed;
			__PathHint = string.Empty;
		}
		#endregion
	}
}
