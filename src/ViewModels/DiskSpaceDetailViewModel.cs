using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.Core.Enums;


namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    /// <summary>
    /// DiskSpaceDetailViewModel is used in DiskSpaceDetailControl.xaml for binding.
    /// DiskSpaceDetailViewModel is derived from BaseViewModel and provides <see cref="INotifyDataErrorInfo"/>
    /// </summary>
    public class DiskSpaceDetailViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        #region events
        /// <summary>
        /// These explicit members only forward to the HasErrors, GetErrors and ErrorsChanged
        /// members inherited from BaseViewModel, so bindings see the same error state the path
        /// setter reports.
        /// </summary>
        bool INotifyDataErrorInfo.HasErrors => HasErrors;

        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => GetErrors(propertyName);

        event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
        {
            add => ErrorsChanged += value;
            remove => ErrorsChanged -= value;
        }
        #endregion
        #region fields

        private List<IDiskSpaceItemLong> _diskSpaceItemsLong;
        private System.Windows.Visibility _diskSpaceItemsLongVisible;
        private List<IDiskSpaceItemShort> _diskSpaceItemsShort;
        private System.Windows.Visibility _diskSpaceItemsShortVisible;

        // true if all inputs are valid and all paths are allowed.
        public static bool IsValid = true;

        /// <summary>
        /// Both __GlobalInstallationPath and __GlobalInstallationPathBrowse read and write this
        /// field, so a write through either one changes the value of both.
        /// </summary>
        private string _globalInstallationPath;

        private bool _isEnabled;

        #endregion


        #region View Model Property


        /// <summary>
        /// Gets the OpenFolderCommand. The command is used in DiskSpaceDetailControl.xaml for creating a open file dialog to 
        /// which is used to set the global installation path.
        /// </summary>
        public ICommand __OpenFolderCommand { get; private set; }


        /// <summary>
        /// The DiskSpaceItemsLong property
        /// is used in the DiskSpaceDetailControl.xaml file for the InstallationPathDetailControl control.
        /// This property is a reference to <see cref="_diskSpaceItemsLong">_diskSpaceItemsLong</see> field.
        /// </summary>
        public List<IDiskSpaceItemLong> __DiskSpaceItemsLong
        {
            get => _diskSpaceItemsLong;
            set
            {
                if (Equals(_diskSpaceItemsLong, value))
                {
                    return;
                }
                _diskSpaceItemsLong = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsLong));
            }
        }


        /// <summary>
        /// The DiskSpaceItemsLongVisible property
        /// is used in the DiskSpaceDetailControl.xaml file for the InstallationPathDetailControl control.
        /// This property is a reference to <see cref="_diskSpaceItemsLongVisible">_diskSpaceItemsLongVisible</see> field.
        /// </summary>
        public Visibility __DiskSpaceItemsLongVisible
        {
            get => _diskSpaceItemsLongVisible;
            set
            {
                if (Equals(_diskSpaceItemsLongVisible, value))
                {
                    return;
                }
                _diskSpaceItemsLongVisible = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsLongVisible));
            }
        }


        /// <summary>
        /// The DiskSpaceItemsShort property
        /// is used in the DiskSpaceDetailControl.xaml file for the InstallationPathDetailControl control.
        /// This property is a reference to <see cref="_diskSpaceItemsShort">_diskSpaceItemsShort</see> field.
        /// </summary>
        public List<IDiskSpaceItemShort> __DiskSpaceItemsShort
        {
            get => _diskSpaceItemsShort;
            set
            {
                if (Equals(_diskSpaceItemsShort, value))
                {
                    return;
                }
                _diskSpaceItemsShort = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsShort));
            }
        }


        /// <summary>
        /// The DiskSpaceItemsShortVisible property
        /// is used in the DiskSpaceDetailControl.xaml file for the InstallationPathDetailControl control.
        /// This property is a reference to <see cref="_diskSpaceItemsShortVisible">_diskSpaceItemsShortVisible</see> field.
        /// </summary>
        public Visibility __DiskSpaceItemsShortVisible
        {
            get => _diskSpaceItemsShortVisible;
            set
            {
                if (Equals(_diskSpaceItemsShortVisible, value))
                {
                    return;
                }
                _diskSpaceItemsShortVisible = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsShortVisible));
            }
        }
        /// <summary>
        /// Gets the InstallationPathTitle which represents the title of the 
        /// node "Global installation path".
        /// </summary>
        public string __InstallationPathTitle { get; private set; }


        /// <summary>
        /// Gets the InstallationPathComment which represents the comment 
        /// under node "Global installation path".
        /// </summary>
        public string __InstallationPathComment { get; private set; }


        /// <summary>
        /// Gets the DiskSpaceTitle which represents the title of the group of nodes 'Disk space'
        /// </summary>
        public string __DiskSpaceTitle { get; private set; }

        /// <summary>
        /// Gets the InstallationPath_Node_Value which represents the value of the node
        /// '3.1 Global installation path'. This property is a reference to the field <see cref="_globalInstallationPath"/>.
        /// On each set operation the field <see cref="_globalInstallationPath"/> is validated.
        /// </summary>
        [IsValidGlobalInstallPath]
        public string __GlobalInstallationPath
        {
            get => _globalInstallationPath;
            set
            {
                // An unchanged path returns here, so setting the same path again neither
                // revalidates it nor refreshes the disk space lists.
                if (_globalInstallationPath == value)
                {
                    return;
                }

                // The field is stored before validation, so an invalid path is still kept and
                // shown; only the disk space lists keep their previous contents.
                _globalInstallationPath = value;
                // IsValid is static, so it is shared by every instance and holds the result of the
                // last path validated by any of them.
                IsValid = Validate(value, this, nameof(__GlobalInstallationPath));
                if (IsValid)
                {
                    SetDiskSpaceItems(value);
                    if (DsModernDialog.BtnMessage != null)
                    {
                        DsModernDialog.BtnMessage.Content = string.Empty;
                        DsModernDialog.BtnMessage.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // The cast requires GetErrors to return a List<ValidationResult> for this
                    // property name; only the first error is shown.
                    List<ValidationResult> listErrors = (List<ValidationResult>)GetErrors(nameof(__GlobalInstallationPath));
                    ValidationResult error = listErrors.FirstOrDefault();
                    if (DsModernDialog.BtnMessage != null && error != null)
                    {
                        DsModernDialog.BtnMessage.Content = error.ErrorMessage;
                    }
                }

                // This is raised for valid and invalid paths alike, so the view always shows the
                // text that was entered.
                OnPropertyChanged(nameof(__GlobalInstallationPath));
            }
        }

        /// <summary>
        /// Callback from the browsing option in the ModalDialog.
        /// No validation -> starting the installation is blocked in
        /// the ModalDialog control.
        /// </summary>
        public string __GlobalInstallationPathBrowse
        {
            // This setter does no validation and does not refresh the disk space lists. It raises
            // both property names so bindings on either one see the new path.
            get => _globalInstallationPath;
            set
            {
                if (_globalInstallationPath == value)
                {
                    return;
                }

                _globalInstallationPath = value;
                OnPropertyChanged(nameof(__GlobalInstallationPathBrowse));
                OnPropertyChanged(nameof(__GlobalInstallationPath));
            }
        }



        /// <summary>
        /// Gets or sets the is enabled.
        /// </summary>
        /// <value>
        /// The is enabled.
        /// </value>
        public bool __IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (Equals(_isEnabled, value))
                {
                    return;
                }

                _isEnabled = value;
                OnPropertyChanged(nameof(__IsEnabled));
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// The DiskSpaceDetailViewModel constructor.
        /// </summary>
        public DiskSpaceDetailViewModel()
        {
            // This goes through the validating setter, so the configured path is checked and the
            // lists are filled during construction. The field starts as null, so this is skipped
            // only when the configured path is null.
            __GlobalInstallationPath = DialogConnector.Obj.GlobalInstallationPath;
            __InstallationPathComment = DialogConnector.Obj.InstallationPathComment;
            __InstallationPathTitle = Resources.ConfigurationGlobalSettingsTitle;
            __DiskSpaceTitle = Resources.Disk_spaces;
            // Editing is enabled only for a normal installing run mode or when
            // MsCmdLineStates.Configonly is set.
            __IsEnabled = DialogConnector.Obj.RunMode == InstallStateEnum.Install
                          || MsCmdLineStates.Configonly;
            __OpenFolderCommand = new OpenFolderDialogCommand();
            // Handler checks if new path is valid. 
            ((OpenFolderDialogCommand)__OpenFolderCommand).PropertyChanged += (sender, args) =>
            {
                // The handler does not filter on the property name, so every change raised by the
                // command copies its Path through the validating setter. A picked folder is
                // therefore checked like a typed one.
                __GlobalInstallationPath = ((OpenFolderDialogCommand) sender).Path;
            };
        }

        #endregion

        #region View Model helper

        /// <summary>
        /// Sets the disk space items.
        /// </summary>
        /// <param name="path">The path.</param>
        private void SetDiskSpaceItems(string path)
        {
            // This is a second guard after IsValid, so the lists are never replaced while errors
            // are recorded.
            if (HasErrors)
            {
                return;
            }

            // New lists are built on every call because the setters compare references. Filling
            // the existing lists in place would raise no PropertyChanged.
            List<IDiskSpaceItemLong> listLong = new List<IDiskSpaceItemLong>();
            List<IDiskSpaceItemShort> listShort = new List<IDiskSpaceItemShort>();

            // Each DiskSpaceItem goes into both lists, so the long and short views show the same
            // items in the same order. The foreach casts each element to DiskSpaceItem.
            foreach (DiskSpaceItem diskSpaceItem in DialogConnector.Obj.GetDiskSpace(path))
            {
                listLong.Add(diskSpaceItem);
                listShort.Add(diskSpaceItem);
            }

            __DiskSpaceItemsLong = listLong;
            __DiskSpaceItemsShort = listShort;
        }
        #endregion
    }
}
