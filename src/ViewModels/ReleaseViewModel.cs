/*
 * Backs the release page. It holds two disk-space bars whose required and used widths are set as
 * percentages and stored scaled to a 140-unit bar, together with their brushes and descriptions.
 * It also holds display labels for the two target drives, and the shutdown and
 * start-installation-manager check boxes, whose setters write straight to DialogConnector.Obj. The
 * constructor does its work only when Release.SessionLoaded is true; otherwise
 * __DiskSpaceDetailCommand stays null and the brush fields stay unset.
 */
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.Controls;
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace torneTec.SetupGen.MasterSetup.ViewModels {
    public class ReleaseViewModel : BaseViewModel, INotifyPropertyChanged {
        /// <summary>
        /// A float, so the per-percent factor 140f / 100 is 1.4 rather than the integer 1.
        /// </summary>
        private const Single _diskSpaceFullWidth = 140f;

        private int _firstDiskSpaceRequiredWidth;
        private int _secondDiskSpaceRequiredWidth;
        private int _firstDiskSpaceUsedWidth;
        private int _secondDiskSpaceUsedWidth;

        private SolidColorBrush _firstDiskSpaceRequiredBackground;
        private SolidColorBrush _firstDiskSpaceUsedBackground;
        private SolidColorBrush _secondDiskSpaceRequiredBackground;
        private SolidColorBrush _secondDiskSpaceUsedBackground;

        private String _firstDiskSpaceDescription;
        private String _secondDiskSpaceDescription;

        /// <summary>
        /// The defaults carry a trailing backslash, which the getters strip for display.
        /// </summary>
        private String _firstDiskSpacePathLetter = @"C:\";
        private String _secondDiskSpacePathLetter = @"D:\";
        /// <summary>
        /// Defaults to Visible, the zero value of Visibility, until the setter changes it.
        /// </summary>
        private Visibility _secondDiskSpaceVisible;

        private String _cbxShutdownText;
        private String _cbxStartIMText;

        private Boolean _cbxShutdownChecked;
        private Boolean _cbxStartInstallationManagerChecked;
        private Visibility _cbxStartInstallationManagerVisibility;
        private Visibility diskSpaceConfigureVisibility;

        /// <summary>
        /// Looked up in the application resources on every read; a missing key, or a resource that
        /// is not a SolidColorBrush, gives null.
        /// </summary>
        public static SolidColorBrush DefaultDiskSpaceRequiredBackground {
            get { return Application.Current.Resources["CorporateIdentityBrush1"] as SolidColorBrush; }
        }

        public static SolidColorBrush DefaultDiskSpaceUsedBackground {
            get { return Application.Current.Resources["AccentBrush"] as SolidColorBrush; }
        }

        public static SolidColorBrush ErrorDiskSpaceRequiredBackground {
            get { return Application.Current.Resources["ErrorBrush1"] as SolidColorBrush; }
        }

        public static SolidColorBrush ErrorDiskSpaceUsedBackground {
            get { return Application.Current.Resources["ErrorBrush2"] as SolidColorBrush; }
        }

        /// <summary>
        /// Takes a percentage and stores the scaled width, so the getter returns units, not the
        /// percent that was set: 33 is stored as 46. Reading the value and assigning it back scales
        /// it a second time. No clamping is done, so values above 100 exceed 140 units.
        /// </summary>
        public int __FirstDiskSpaceRequiredWidth {
            get => _firstDiskSpaceRequiredWidth;
            set {
                if (_firstDiskSpaceRequiredWidth == CalculateWidth(value))
                    return;

                _firstDiskSpaceRequiredWidth = CalculateWidth(value);
                OnPropertyChanged(nameof(__FirstDiskSpaceRequiredWidth));
            }
        }

        public int __SecondDiskSpaceRequiredWidth {
            get => _secondDiskSpaceRequiredWidth;
            set {
                if (_secondDiskSpaceRequiredWidth == CalculateWidth(value))
                    return;

                _secondDiskSpaceRequiredWidth = CalculateWidth(value);
                OnPropertyChanged(nameof(__SecondDiskSpaceRequiredWidth));
            }
        }

        public int __FirstDiskSpaceUsedWidth {
            get => _firstDiskSpaceUsedWidth;
            set {
                if (_firstDiskSpaceUsedWidth == CalculateWidth(value))
                    return;

                _firstDiskSpaceUsedWidth = CalculateWidth(value);
                OnPropertyChanged(nameof(__FirstDiskSpaceUsedWidth));
            }
        }

        public int __SecondDiskSpaceUsedWidth {
            get => _secondDiskSpaceUsedWidth;
            set {
                if (_secondDiskSpaceUsedWidth == CalculateWidth(value))
                    return;

                _secondDiskSpaceUsedWidth = CalculateWidth(value);
                OnPropertyChanged(nameof(__SecondDiskSpaceUsedWidth));
            }
        }

        /// <summary>
        /// Brushes are compared by reference, so a different brush instance of the same color still
        /// raises a notification.
        /// </summary>
        public SolidColorBrush __FirstDiskSpaceRequiredBackground {
            get => _firstDiskSpaceRequiredBackground;
            set {
                if (Equals(_firstDiskSpaceRequiredBackground, value))
                    return;

                _firstDiskSpaceRequiredBackground = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush __FirstDiskSpaceUsedBackground {
            get => _firstDiskSpaceUsedBackground;
            set {
                if (Equals(_firstDiskSpaceUsedBackground, value))
                    return;

                _firstDiskSpaceUsedBackground = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush __SecondDiskSpaceRequiredBackground {
            get => _secondDiskSpaceRequiredBackground;
            set {
                if (Equals(_secondDiskSpaceRequiredBackground, value))
                    return;

                _secondDiskSpaceRequiredBackground = value;
                OnPropertyChanged();
            }
        }

        public SolidColorBrush __SecondDiskSpaceUsedBackground {
            get => _secondDiskSpaceUsedBackground;
            set {
                if (Equals(_secondDiskSpaceUsedBackground, value))
                    return;

                _secondDiskSpaceUsedBackground = value;
                OnPropertyChanged();
            }
        }

        public String __FirstDiskSpaceDescription {
            get { return _firstDiskSpaceDescription; }
            set {
                if (_firstDiskSpaceDescription == value)
                    return;

                _firstDiskSpaceDescription = value;

                OnPropertyChanged("__FirstDiskSpaceDescription");
            }
        }

        public String __SecondDiskSpaceDescription {
            get { return _secondDiskSpaceDescription; }
            set {
                if (_secondDiskSpaceDescription == value)
                    return;

                _secondDiskSpaceDescription = value;

                OnPropertyChanged("__SecondDiskSpaceDescription");
            }
        }

        public String __FirstDiskSpacePathLetter {
            get {
                // Strips one trailing backslash for display, so "C:\" becomes "C:". The stored
                // value must not be null, because EndsWith is called on it.
                if (_firstDiskSpacePathLetter.EndsWith(@"\")) {
                    return _firstDiskSpacePathLetter.Substring(0, _firstDiskSpacePathLetter.Length - 1);
                } else {
                    return _firstDiskSpacePathLetter;
                }
            }
            set {
                if (_firstDiskSpacePathLetter == value)
                    return;

                _firstDiskSpacePathLetter = value;

                OnPropertyChanged("__FirstDiskSpacePathLetter");
            }
        }

        public String __SecondDiskSpacePathLetter {
            get {
                // A path starting with two backslashes returns its first two characters plus a
                // colon, and the full path is shown through __SecondDiskSpacePathLetterExtension.
                // Otherwise one trailing backslash is stripped, so "D:\" becomes "D:".
                if (_secondDiskSpacePathLetter.StartsWith(@"\\")) {
                    return _secondDiskSpacePathLetter.Substring(0, 2) + ":";
                } else if (_secondDiskSpacePathLetter.EndsWith(@"\")) {
                    return _secondDiskSpacePathLetter.Substring(0, _secondDiskSpacePathLetter.Length - 1);
                } else {
                    return _secondDiskSpacePathLetter;
                }
            }
            set {
                if (_secondDiskSpacePathLetter == value)
                    return;

                _secondDiskSpacePathLetter = value;

                OnPropertyChanged("__SecondDiskSpacePathLetter");
                // The extension is derived from the same field, so it is announced again whenever
                // the path changes.
                OnPropertyChanged("__SecondDiskSpacePathLetterExtension");
            }
        }

        /// <summary>
        /// Read-only text: "\\srv\data" yields "on '\\srv\data'", and any path not starting with
        /// two backslashes yields an empty string.
        /// </summary>
        public String __SecondDiskSpacePathLetterExtension {
            get {
                if (_secondDiskSpacePathLetter.StartsWith(@"\\")) {
                    return @"on '" + _secondDiskSpacePathLetter + @"'";
                } else
                    return String.Empty;
            }
        }

        public Visibility __SecondDiskSpaceVisible {
            get { return _secondDiskSpaceVisible; }
            set {
                if (_secondDiskSpaceVisible == value)
                    return;

                _secondDiskSpaceVisible = value;

                OnPropertyChanged("__SecondDiskSpaceVisible");
            }
        }

        public String __CbxShutdownText {
            get => _cbxShutdownText;
            set {
                if (_cbxShutdownText == value)
                    return;
                _cbxShutdownText = value;
                OnPropertyChanged("__CbxShutdownText");
            }
        }

        public String __CbxStartIMText {
            get => _cbxStartIMText;
            set {
                if (_cbxStartIMText == value)
                    return;
                _cbxStartIMText = value;
                OnPropertyChanged("__CbxStartIMText");
            }
        }

        public Boolean __CbxShutdownChecked {
            get => _cbxShutdownChecked;
            set {
                if (_cbxShutdownChecked == value)
                    return;
                _cbxShutdownChecked = value;
                // Writes through to DialogConnector.Obj only when the value actually changes.
                DialogConnector.Obj.ShutdownAfterInstallation = value;
                OnPropertyChanged("__CbxShutdownChecked");
            }
        }

        public Boolean __CbxStartInstallationManagerChecked {
            get => _cbxStartInstallationManagerChecked;
            set {
                // There is no equality check, so every assignment, even of the same value, writes
                // to DialogConnector.Obj and raises PropertyChanged.
                _cbxStartInstallationManagerChecked = value;
                DialogConnector.Obj.StartInstallationManager = value;
                OnPropertyChanged(nameof(__CbxStartInstallationManagerChecked));
            }
        }

        public Visibility __CbxStartInstallationManagerVisibility {
            get => _cbxStartInstallationManagerVisibility;
            set {
                if (_cbxStartInstallationManagerVisibility == value)
                    return;
                _cbxStartInstallationManagerVisibility = value;
                OnPropertyChanged(nameof(__CbxStartInstallationManagerVisibility));
            }
        }

        public Visibility __DiskSpaceConfigureVisibility { 
            get => diskSpaceConfigureVisibility;
            set {
                if (diskSpaceConfigureVisibility == value)
                    return;
                diskSpaceConfigureVisibility = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set only when the session is loaded; otherwise it stays null.
        /// </summary>
        public ICommand __DiskSpaceDetailCommand { get; private set; }

        public ReleaseViewModel() {
            if (Release.SessionLoaded is true) {
                // A change to any property of the command triggers the handler. The path is stored
                // before GetDiskSpace is called without arguments, so the re-query runs with the
                // new path already in place.
                __DiskSpaceDetailCommand = new DiskSpaceDetailCommand();
                ((DiskSpaceDetailCommand)__DiskSpaceDetailCommand).PropertyChanged += (sender, args) => {
                    DialogConnector.Obj.GlobalInstallationPath = ((DiskSpaceDetailCommand)(sender)).Path;
                    Release.SetDiskSpaceItems(DialogConnector.Obj.GetDiskSpace());
                };


                // Assigned to the fields directly, so no PropertyChanged is raised for the
                // starting brushes.
                _firstDiskSpaceRequiredBackground = DefaultDiskSpaceRequiredBackground;
                _firstDiskSpaceUsedBackground = DefaultDiskSpaceUsedBackground;

                _secondDiskSpaceRequiredBackground = DefaultDiskSpaceRequiredBackground;
                _secondDiskSpaceUsedBackground = DefaultDiskSpaceUsedBackground;

                // The configure control is hidden when DialogConnector.Obj.OnlyFixedTargetDirs is
                // set.
                __DiskSpaceConfigureVisibility = DialogConnector.Obj.OnlyFixedTargetDirs ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private int CalculateWidth(int value) {
            // Multiplies by 1.4 and truncates toward zero: 33 gives 46.2, stored as 46; 1 gives 1;
            // 0 gives 0; a negative input gives a negative width.
            return (int)(value * (_diskSpaceFullWidth / 100));
        }
    }
}
