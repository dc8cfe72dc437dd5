using System.IO;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    /// <summary>
    /// Unlike EulaViewModel, the document name is supplied through LoadDocumentName, and the print,
    /// save and reload commands stay null until Init runs.
    /// </summary>
    public class EulaViewModel2 : BaseViewModel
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


        /// <summary>
        /// Gets the read file full path name.
        /// This a the file used for the flow document reader.
        /// </summary>
        /// <value>
        /// The read file full path name.
        /// </value>
        public string ReadFileFullPathName { get; private set; }



        /// <summary>
        /// Gets or sets the name of the unique eula.
        /// </summary>

        public string UniqueEulaName { get; set; }



        /// <summary>
        /// Gets or sets the eula2 BTN next parameter.
        /// </summary>
        /// <value>
        /// The eula2 BTN next parameter.
        /// </value>
        public string Eula2BtnNextParam { get; set; }



        /// <summary>
        /// Defines name of eula document to load from this .exe's subfolder "Resources"
        /// </summary>
        /// <value>
        /// Name of eula document.
        /// </value>
        public string LoadDocumentName
        {
            get { return loadDocumentName; }
            set
            {
                if (loadDocumentName == value)
                {
                    return;
                }

                loadDocumentName = value;
                // Only LoadDocumentName is announced here. DocumentSaveName is derived from it but
                // raises no change, and the commands keep the names captured by the last Init.
                OnPropertyChanged(nameof(LoadDocumentName));
            }
        }

        private string loadDocumentName;


        /// <summary>
        /// Defines name under which the eula document is saved. Created from <see cref="LoadDocumentName"/>.
        /// </summary>
        /// <value>
        /// Name under which the eula document is saved.
        /// </value>
        public string DocumentSaveName { get { return CreateSaveName(LoadDocumentName); } }


        /// <summary>
        /// Creates the name of the save.
        /// </summary>
        /// <param name="documentName">The document name.</param>
        /// <returns></returns>
        private string CreateSaveName(string documentName)
        {
            // The fallback is LoadDocumentName unchanged, which is returned when documentName is null or
            // empty, or no longer than ".rtf".
            string saveName = this.LoadDocumentName;
            int len = ".rtf".Length;
            // The length test keeps the insert position above zero. The DvdId is put before the
            // last four characters whether or not the name ends in ".rtf", so "torneTec_EULA2.rtf"
            // with DvdId 42 becomes "torneTec_EULA2_42.rtf".
            if (!string.IsNullOrEmpty(documentName) && documentName.Length > len)
                saveName = documentName.Insert((documentName.Length - len), "_" + DialogConnector.Obj.DvdId); // e.g. "torneTec_EULA2_{DVDID}.rtf"
            return saveName;
        }

        /// <summary>
        /// Tooltip for the "Agreement" button.
        /// </summary>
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

        /// <summary>
        /// Tooltip for the "Print" button.
        /// </summary>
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

        /// <summary>
        /// Tooltip for the "Save" button.
        /// </summary>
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


        /// <summary>
        /// Text for the dialog title, used in "EULA" area's header title
        /// </summary>
        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                if (dialogTitle == value)
                {
                    return;
                }
                dialogTitle = value;
                OnPropertyChanged(nameof(DialogTitle));
            }
        }


        /// <summary>
        /// Check box for agreement of second Eula.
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
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EulaViewModel2" /> class.
        /// </summary>
        public EulaViewModel2()
        {
            __EulaAgreementText = Resources.EulaAgreementText;
            __NextButtonTooltip = Resources.Agree_to_the_license_informations_to_proceed;
            __EulaPrintTooltip = Resources.Click_to_print_the_eula;
            __EulaSaveTooltip = Resources.Click_to_save_the_eula;
        }
        #endregion


        /// <summary>
        /// Init must be called after LoadDocumentName is set, because Path.Combine throws
        /// ArgumentNullException for a null name. Calling it again replaces the commands without
        /// raising PropertyChanged, so earlier bindings keep the old commands.
        /// </summary>
        public void Init()
        {
            FileInfo fileInfo = new FileInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                "Resources", LoadDocumentName));

            this.ReadFileFullPathName = fileInfo.FullName;

            this.__PrintCommand = new PrintCommand(ReadFileFullPathName);
            // DocumentSaveName is computed at this point, so the save command keeps this name even
            // if LoadDocumentName changes later.
            this.__SaveCommand = new SaveCommand(ReadFileFullPathName, DocumentSaveName);
            this.__RtfReloadCommand = new ReloadCommand(fileInfo);
        }

        #region fields

        private string dialogTitle = "";
        private bool checkBoxAgreeChecked;
        private string _nextButtonTooltip;
        private string _eulaPrintTooltip;
        private string _eulaSaveTooltip;

        #endregion
    }
}
