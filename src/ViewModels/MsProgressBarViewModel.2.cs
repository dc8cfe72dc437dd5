/*
 * Shared progress-bar state behind a lazily created single instance. It holds the status text, the
 * percent text and an integer progress value kept between 0 and 1000. Each setter notifies only
 * when the value changes, and ProgressAll also writes a timestamped line with both texts to the
 * console.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Presentation;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    public class MsProgressBarViewModel : BaseViewModel, INotifyPropertyChanged

    {
        #region Singelton

        private static MsProgressBarViewModel _instance;

        public static MsProgressBarViewModel Instance
        {
            // The instance is created on first access and reused after that.
            get { return _instance ?? (_instance = new MsProgressBarViewModel()); }
        }

        #endregion

        #region Variables and private fields

        private string installText = String.Empty;

        private string percentText = String.Empty;

        private int progressAll;

        #endregion

        #region Getter and Setter

        public string InstallText
        {
            get { return installText; }
            set
            {
                if (installText == value)
                {
                    return;
                }

                installText = value;
                OnPropertyChanged();
            }
        }

        public string PercentText
        {
            get { return percentText; }
            set
            {
                if (percentText == value)
                {
                    return;
                }

                percentText = value;
                OnPropertyChanged();
            }
        }

        public int ProgressAll
        {
            get { return progressAll; }
            set
            {
                if (progressAll == value)
                {
                    return;
                }

                // Values above 1000 or below 0 are dropped silently and the last value stays; for
                // example 1001 leaves the progress unchanged.
                if (value > 1000)
                {
                    return; // definierter Wert um Fehler abzufangen
                }

                if (value < 0)
                {
                    return;
                }

                // The line shows the texts as they stand before this update, so set InstallText
                // and PercentText first if they should appear with the new value.
                Console.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ": " + percentText + " " + installText);
                progressAll = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// The private constructor makes Instance the only way to get an object. ProgressAll = 0
        /// equals the default, so it raises no notification.
        /// </summary>
        private MsProgressBarViewModel()
        {
            ProgressAll = 0;
            InstallText = Properties.Resources.Starting;
            PercentText = "0%";
        }

        #endregion
    }
}
