/*
 * Holds an installation path for a disk-space detail view and validates it on every change. When
 * the path is valid, it rebuilds two lists of disk-space entries from
 * DialogConnector.Obj.GetDiskSpace(path); when it is not, it shows the first validation error in
 * DsModernDialog.BtnMessage. The path comes from DialogConnector.Obj.GlobalInstallationPath in the
 * constructor, from the folder dialog command (whose Path is fed back into the validating setter),
 * or from __GlobalInstallationPathBrowse, which writes the same field without validation. The
 * outcome is kept in the static IsValid flag and in HasErrors/GetErrors, which the explicit
 * INotifyDataErrorInfo members forward to.
 */
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.DialogConfiguration.DataTypeAttributes;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.ViewModels {
    public class DiskSpaceDetailViewModel : BaseViewModel, INotifyPropertyChanged, INotifyDataErrorInfo {

        /// <summary>
        /// Static, so every instance shares it, and it holds the result of the most recent Validate
        /// call made by any of them. It starts true before any path is checked.
        /// </summary>
        public static bool IsValid = true;

        public ICommand __OpenFolderCommand { get; private set; }

        private List<IDiskSpaceItemLong> _diskSpaceItemsLong;
        /// <summary>
        /// Equals on two lists compares references, so assigning a freshly built list always raises
        /// PropertyChanged, even when its contents match.
        /// </summary>
        public List<IDiskSpaceItemLong> __DiskSpaceItemsLong {
            get => _diskSpaceItemsLong;
            set {
                if (Equals(_diskSpaceItemsLong, value))
                    return;

                _diskSpaceItemsLong = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsLong));
            }
        }

        /// <summary>
        /// Never assigned here, so it keeps the Visibility default, Visible, unless it is set from
        /// outside.
        /// </summary>
        private Visibility _diskSpaceItemsLongVisible;
        public Visibility __DiskSpaceItemsLongVisible {
            get => _diskSpaceItemsLongVisible;
            set {
                if (Equals(_diskSpaceItemsLongVisible, value))
                    return;

                _diskSpaceItemsLongVisible = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsLongVisible));
            }
        }

        private List<IDiskSpaceItemShort> _diskSpaceItemsShort;
        public List<IDiskSpaceItemShort> __DiskSpaceItemsShort {
            get => _diskSpaceItemsShort;
            set {
                if (Equals(_diskSpaceItemsShort, value))
                    return;

                _diskSpaceItemsShort = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsShort));
            }
        }

        private Visibility _diskSpaceItemsShortVisible;
        public Visibility __DiskSpaceItemsShortVisible {
            get => _diskSpaceItemsShortVisible;
            set {
                if (Equals(_diskSpaceItemsShortVisible, value))
                    return;

                _diskSpaceItemsShortVisible = value;
                OnPropertyChanged(nameof(__DiskSpaceItemsShortVisible));
            }
        }

        public String __InstallationPathTitle { get; private set; }

        public String __InstallationPathComment { get; private set; }

        public String __DiskSpaceTitle { get; private set; }

        private String _globalInstallationPath;
        [IsValidGlobalInstallPath(ErrorMessage = null)]
        public String __GlobalInstallationPath {
            get => _globalInstallationPath;
            set {
                // Identical text returns early, so no validation, disk-space refresh or
                // notification runs for it.
                if (_globalInstallationPath == value)
                    return;
                _globalInstallationPath = value;
                // The validation result is stored first, so the branches below and any other
                // reader of the static flag see the verdict for this path.
                IsValid = Validate(value, this);
                if (IsValid) {
                    // When the path is invalid, the previously computed disk-space lists are left
                    // in place.
                    SetDiskSpaceItems(value);
                    // The message control may not exist yet; when it does, a valid path empties it
                    // and hides it.
                    if(DsModernDialog.BtnMessage != null) {
                        DsModernDialog.BtnMessage.Content = string.Empty;
                        DsModernDialog.BtnMessage.Visibility = Visibility.Hidden;
                    }
                } else {
                    // Only the first error recorded for this property is shown, and this branch
                    // changes only the control's text, not its visibility.
                    ValidationResult validationResult = GetErrors(nameof(__GlobalInstallationPath)).Cast<ValidationResult>().FirstOrDefault();
                    if (DsModernDialog.BtnMessage != null && validationResult != null) {
                        DsModernDialog.BtnMessage.Content = validationResult.ErrorMessage;
                    }
                }
                // Raised in both branches, so the bound text reflects the entered value even when
                // it is invalid.
                OnPropertyChanged(nameof(__GlobalInstallationPath));
            }
        }

        /// <summary>
        /// Shares the backing field with __GlobalInstallationPath but skips validation and the
        /// disk-space refresh. Both names are raised so that bindings to either property re-read
        /// the new path.
        /// </summary>
        public String __GlobalInstallationPathBrowse {
            get => _globalInstallationPath;
            set {
                if (_globalInstallationPath == value)
                    return;
                _globalInstallationPath = value;
                OnPropertyChanged(nameof(__GlobalInstallationPathBrowse));
                OnPropertyChanged(nameof(__GlobalInstallationPath));
            }
        }

        private Boolean _isEnabled;
        public Boolean __IsEnabled {
            get => _isEnabled;
            set {
                if (Equals(_isEnabled, value))
                    return;
                _isEnabled = value;
                OnPropertyChanged(nameof(__IsEnabled));
            }
        }

        public DiskSpaceDetailViewModel() {
            __GlobalInstallationPath = DialogConnector.Obj.GlobalInstallationPath;
            __InstallationPathComment = DialogConnector.Obj.InstallationPathComment;
            __InstallationPathTitle = Resources.ConfigurationGlobalSettingsTitle;
            __DiskSpaceTitle = Resources.Disk_spaces;
            // Editing is enabled only in the configuration run mode or when the Configonly
            // command-line state is set.
            __IsEnabled = DialogConnector.Obj.RunMode == Core.Enums.InstallStateEnum.Configuration || MsCmdLineStates.Configonly;
            // A change to any property of the command, not only Path, sends the command's Path
            // through the validating setter below.
            __OpenFolderCommand = new OpenFolderDialogCommand();
            ((OpenFolderDialogCommand)__OpenFolderCommand).PropertyChanged += (sender, args) => {
                __GlobalInstallationPath = ((OpenFolderDialogCommand)(sender)).Path;
            };
        }

        private void SetDiskSpaceItems(String path) {
            // Checked again here, so if errors are still recorded after Validate, the rebuild is
            // skipped.
            if (!HasErrors) {
                List<IDiskSpaceItemLong> diskSpaceItemLongs = new List<IDiskSpaceItemLong>();
                List<IDiskSpaceItemShort> diskSpaceItemShorts = new List<IDiskSpaceItemShort>();
                // Each returned entry goes into both lists, so it must implement both
                // IDiskSpaceItemLong and IDiskSpaceItemShort. The new list instances make both
                // setters notify.
                foreach (var diskSpace in DialogConnector.Obj.GetDiskSpace(path)) {
                    diskSpaceItemLongs.Add(diskSpace);
                    diskSpaceItemShorts.Add(diskSpace);
                }

                __DiskSpaceItemsLong = diskSpaceItemLongs;
                __DiskSpaceItemsShort = diskSpaceItemShorts;
            }
        }

        bool INotifyDataErrorInfo.HasErrors => HasErrors;

        IEnumerable INotifyDataErrorInfo.GetErrors(String propertyName) {
            return GetErrors(propertyName);
        }

        event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged {
            add => ErrorsChanged += value;
            remove => ErrorsChanged -= value;
        }
    }
}
