/*
 * View model for the progress dialog. It exposes a release label that notifies bindings when it
 * changes, and a static Obj property that only this class can set.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using torneTec.SetupGen.MasterSetup.Helper;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using FirstFloor.ModernUI.Windows.Controls;
using Image = System.Drawing.Image;

namespace torneTec.SetupGen.MasterSetup.ViewModels
{
    public class ProgressDlgViewModel : BaseViewModel, INotifyPropertyChanged
    {
        #region Variables and private fields

        private string releaseLabel = string.Empty;

        private DpiAwareWindow wnd;

        #endregion

        #region Getter and Setter

        /// <summary>
        /// Equal values are ignored, so bindings are notified only on a real change.
        /// </summary>
        public string ReleaseLabel
        {
            get { return this.releaseLabel; }
            set
            {
                if (this.releaseLabel == value)
                {
                    return;
                }

                this.releaseLabel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The private setter means only code inside this class can assign Obj.
        /// </summary>
        public static ProgressDlgViewModel Obj { get; private set; }

        #endregion
    }
}
