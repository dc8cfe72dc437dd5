/*
 * View model for the license page. It shows the agreement text and tooltips from resources and
 * tracks the agree check box. Once LoadDocumentName is set, Init builds print, save and reload
 * commands for that file in the application's Resources folder. DocumentSaveName inserts "_" plus
 * DvdId before the last four characters of the name. LoadDocumentName must be set before Init,
 * because the commands receive the paths only at that moment.
 */
namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq.Expressions;
    using System.Resources;
    using System.Windows;
    using System.Windows.Input;
    using torneTec.SetupGen.MasterSetup.Commands;
    using torneTec.SetupGen.MasterSetup.DialogConfiguration;
    using torneTec.SetupGen.MasterSetup.Helper;
    using torneTec.SetupGen.MasterSetup.Helper.Validation;
    using torneTec.SetupGen.MasterSetup.Properties;
    using torneTec.SetupGen.Logging;

    public class EulaViewModel2 : BaseViewModel, INotifyPropertyChanged
    {

        private bool checkBoxAgreeChecked;
        /// <summary>
        /// Set once in the constructor from resources.
        /// </summary>
        public string __EulaAgreementText { get; private set; }


        /// <summary>
        /// Null until Init runs, as are the save and reload commands.
        /// </summary>
        public ICommand __PrintCommand { get; set; }

        public ICommand __SaveCommand { get; set; }

        public ICommand __RtfReloadCommand { get; set; }

        /// <summary>
        /// Full path of the document, filled in by Init.
        /// </summary>
        public string ReadFileFullPathName { get; private set; }

        private string loadDocumentName;

        /// <summary>
        /// Equal values are ignored, so nothing is notified twice; the commands keep the old name
        /// until Init is called again.
        /// </summary>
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
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Wir modifizieren den Dateinamen und setzen hinter den base Name die DvdId ein
        /// </summary>
        public string DocumentSaveName
        {
            get
            {
                // Computed on every read and never announced through PropertyChanged.
                return CreateSaveName(LoadDocumentName);
            }
        }

        /// <summary>
        /// Assumes a dot plus a three-letter extension at the end. Example: "eula.rtf" (length 8)
        /// gets the insert at position 4, giving "eula_" + DvdId + ".rtf". Null, empty or names of
        /// four characters or fewer return LoadDocumentName unchanged.
        /// </summary>
        string CreateSaveName(string documentName)
        {
            string fileNameWithExtension = LoadDocumentName;

            int positionBeforeExtension = 4; // Wir gehen davon aus, dass die Datei immer mindestens einen Punkt und eine Dateinameerweiterung hat
            if (!String.IsNullOrEmpty(documentName) && documentName.Length > positionBeforeExtension)
            {
                // DvdId comes from the shared DialogConnector.Obj.
                fileNameWithExtension = documentName.Insert(documentName.Length - positionBeforeExtension, "_" + DialogConnector.Obj.DvdId);
            }
            return fileNameWithExtension;
        }



        string _nextButtonTooltip;
        /// <summary>
        /// Set from resources in the constructor; the setter notifies only on a real change.
        /// </summary>
        public string  __NextButtonTooltip
        {
            get { return _nextButtonTooltip; }
            set
            {
                if (_nextButtonTooltip == value)
                {
                    return;
                }

                _nextButtonTooltip = value;
                OnPropertyChanged();
            }
        }

        string _eulaPrintTooltip;
        public string __EulaPrintTooltip
        {
            get { return _eulaPrintTooltip; }
            set
            {
                if (_eulaPrintTooltip == value)
                {
                    return;
                }

                _eulaPrintTooltip = value;
                OnPropertyChanged();
            }
        }

        string _eulaSaveTooltip;
        public string __EulaSaveTooltip
        {
            get { return _eulaSaveTooltip; }
            set
            {
                if (_eulaSaveTooltip == value)
                {
                    return;
                }

                _eulaSaveTooltip = value;
                OnPropertyChanged();
            }
        }


        private string dialogTitle = "";
        public string DialogTitle
        {
            get { return this.dialogTitle; }
            set
            {
                if (this.dialogTitle == value)
                {
                    return;
                }

                this.dialogTitle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the checked state actually flips.
        /// </summary>
        public bool CheckBoxAgreeChecked
        {
            get { return checkBoxAgreeChecked; }
            set
            {
                if (checkBoxAgreeChecked == value)
                {
                    return;
                }

                checkBoxAgreeChecked = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The tooltips are assigned through their setters, so PropertyChanged fires for them even
        /// during construction.
        /// </summary>
        public EulaViewModel2()
        {
            __EulaAgreementText = Properties.Resources.EulaAgreementText;
            __NextButtonTooltip = Properties.Resources.Agree_to_the_license_informations_to_proceed;
            __EulaPrintTooltip = Properties.Resources.Click_to_print_the_eula;
            __EulaSaveTooltip = Properties.Resources.Click_to_save_the_eula;

        }

        /// <summary>
        /// BaseDirectory normally ends with a separator, so the path becomes the Resources
        /// subfolder plus the document name; FileInfo.FullName gives the normalized form.
        /// </summary>
        public void Init()
        {
            FileInfo fileInfo = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + @"Resources\" + this.LoadDocumentName);
            this.ReadFileFullPathName = fileInfo.FullName;

            // Commands fuellen
            this.__PrintCommand = new PrintCommand(this.ReadFileFullPathName);
            // DocumentSaveName is evaluated here once, so later changes to LoadDocumentName do not
            // reach this command.
            this.__SaveCommand = new SaveCommand(this.ReadFileFullPathName, this.DocumentSaveName);  // Alternativer Save Name
            this.__RtfReloadCommand = new ReloadCommand(fileInfo);
        }
    }
}
