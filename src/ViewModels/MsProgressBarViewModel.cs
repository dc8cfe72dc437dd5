/*
 * Holds the status text, percentage label and numeric progress shown by the progress bar view,
 * raising change notifications through the base view model so bound controls update. One shared
 * instance is created on first access to Instance and reused afterwards. Setters ignore unchanged
 * values, and the numeric progress also ignores values outside 0 to 1000 and logs each accepted
 * change to the console.
 */
namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    /// <summary>
    /// View Model for <see cref="torneTec.SetupGen.MasterSetup.Views.ProgressBarView"/>
    /// </summary>
    public class MsProgressBarViewModel : BaseViewModel
    {
        #region Constructor

        // Singleton pattern 
        private static MsProgressBarViewModel _instance = null;
        public static MsProgressBarViewModel Instance
        {
            get
            {
                // Created on first read; every later read returns the same object.
                return _instance ?? (_instance = new MsProgressBarViewModel());
            }
        }

        private MsProgressBarViewModel()
        {
            // Progress already defaults to 0, so this assignment hits the unchanged check and
            // neither logs nor notifies.
            this.ProgressAll = 0;
            this.InstallText = torneTec.SetupGen.MasterSetup.Properties.Resources.Starting;
            this.PercentText = "0%";
        }


        #endregion

        #region Properties
        /// <summary>
        /// Progress text to be shown in <see cref="torneTec.SetupGen.MasterSetup.Views.ProgressBarView"/>
        /// </summary>
        string installText = string.Empty;
        public string InstallText
        {
            get
            {
                return installText;
            }
            set
            {
                // Skipping equal values avoids redundant notifications to bound controls.
                if (installText == value)
                {
                    return;
                }

                installText = value;
                this.OnPropertyChanged("InstallText");
            }
        }

        /// <summary>
        /// Progress percent text to be shown in <see cref="torneTec.SetupGen.MasterSetup.Views.ProgressBarView"/>
        /// </summary>
        string percentText = string.Empty;
        public string PercentText
        {
            get
            {
                return percentText;
            }
            set
            {
                if (percentText == value)
                {
                    return;
                }

                percentText = value;
                this.OnPropertyChanged("PercentText");
            }
        }


        /// <summary>
        /// Progress variable to be shown in <see cref="torneTec.SetupGen.MasterSetup.Views.ProgressBarView"/>
        /// </summary>
        int progressAll;
        public int ProgressAll
        {
            get { return progressAll; }

            set
            {
                if (progressAll == value)
                {
                    return;
                }
                // Accepted range is 0 to 1000 inclusive; for example, 1001 or -1 is dropped
                // without notice and the previous value stays.
                if (value > 1000)
                {
                    return;
                }
                if (value < 0)
                {
                    return;
                }

                // Logs the texts as they are at this moment, so set PercentText and InstallText
                // before ProgressAll for the log line to match the new step.
                System.Console.WriteLine(string.Format("{0:dd.MM.yyyy HH:mm:ss}: {1} {2}", System.DateTime.Now, this.percentText, this.installText));
                this.progressAll = value;
                this.OnPropertyChanged("ProgressAll");
            }
        }
        #endregion
    }
}
