using System;
using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;
using MessageBox = System.Windows.MessageBox;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    /// <summary>
    /// EulaViewModel is used in the EulaControl.xaml for binding as controls DataContext.
    /// It provides a flow document properties (data) which is also bound in EulaControl.xaml file
    /// for a flow document reader.
    /// </summary>
    public class EulaViewModel : BaseViewModel
    {
        #region Propertys

        /// <summary>
        /// Gets the print command.
        /// This command is used to print the eula rtf file.
        /// Access to the property is granted in <see cref="EulaControl" />.
        /// </summary>
        public ICommand __PrintCommand { get; set; }


        /// <summary>
        /// Gets the save command.
        /// This command is used to save the eula rtf file.
        /// Access to the property is granted in <see cref="EulaControl" />.
        /// </summary>
        public ICommand __SaveCommand { get; set; }


        /// <summary>
        /// Gets the reload command.
        /// This command is used to create  flow document reader rtf file .
        /// </summary>
        public ICommand __RtfReloadCommand { get; set; }


        /// <summary>
        /// Gets the eula text used as tooltip for the EULA node of the tree view in <see cref="EulaControl" />.
        /// </summary>
        public string __EulaAgreementText { get; private set; }



        public string UniqueEulaName { get; set; }



        /// <summary>
        /// Gets or sets the check box agree checked.
        /// </summary>
        /// <value>
        /// The check box agree checked.
        /// </value>
        public bool CheckBoxAgreeChecked
        {
            get => checkBoxAgreeChecked;
            set
            {
                if (checkBoxAgreeChecked == value)
                {
                    return;
                }

                checkBoxAgreeChecked = value;
                OnPropertyChanged(nameof(CheckBoxAgreeChecked));
            }
        }


        /// <summary>
        /// Gets the read file full path name.
        /// This a the file used for the flow document reader.
        /// </summary>
        /// <value>
        /// The read file full path name.
        /// </value>
        public string ReadFileFullPathName { get; private set; }


        /// <summary>
        /// Gets or sets the eula btn next parameter text.
        /// </summary>
        /// <value>
        /// The eula BTN next parameter.
        /// </value>
        public string EulaBtnNextParam { get; set; }


        /// <summary>
        /// Gets or sets the save file path, which is used for saving the eula as rtf file.
        /// </summary>
        /// <value>
        /// The save file path.
        /// </value>
        public string __DocumentTargetName
        {
            get => __documentTargetName;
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

        private string __documentTargetName;

        public string __NextButtonTooltip
        {
            get => _nextButtonTooltip;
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
        public string __EulaPrintTooltip
        {
            get => _eulaPrintTooltip;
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
        public string __EulaSaveTooltip
        {
            get => _eulaSaveTooltip;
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

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EulaViewModel" /> class.
        /// </summary>
        public EulaViewModel()
        {
            // This next-button parameter is fixed for this screen. EulaViewModel2 takes its own
            // parameter from outside.
            EulaBtnNextParam = "#EULA2#torneTec_EULA";

            // The save name carries the DvdId, so a DvdId of 42 gives "torneTec_EULA_42.rtf".
            __DocumentTargetName = "torneTec_EULA_" + DialogConnector.Obj.DvdId + ".rtf";

            // The path is resolved against the application base directory, not the current working
            // directory. FileInfo does not require the file to exist, and existence is not checked
            // here.
            FileInfo fileInfo = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources",
                "torneTec_EULA.rtf"));
            ReadFileFullPathName = fileInfo.FullName;

            // The commands get the paths once, at construction. Changes made later to these
            // properties do not reach them.
            __PrintCommand = new PrintCommand(ReadFileFullPathName);
            __SaveCommand = new SaveCommand(ReadFileFullPathName, __DocumentTargetName);
            __RtfReloadCommand = new ReloadCommand(fileInfo);

            __EulaAgreementText = Resources.EulaAgreementText;
            // The field already defaults to false, so this setter returns early and raises no
            // PropertyChanged.
            CheckBoxAgreeChecked = false;
            __NextButtonTooltip = Resources.Agree_to_the_license_informations_to_proceed;
            __EulaPrintTooltip = Resources.Click_to_print_the_eula;
            __EulaSaveTooltip = Resources.Click_to_save_the_eula;
        }

        #endregion


        #region fields

        private bool checkBoxAgreeChecked;
        private string _nextButtonTooltip;
        private string _eulaPrintTooltip;
        private string _eulaSaveTooltip;

        #endregion
    }
}
