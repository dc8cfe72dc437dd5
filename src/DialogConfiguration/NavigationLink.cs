using System.Windows;
using FirstFloor.ModernUI.Presentation;

namespace torneTec.SetupGen.MasterSetup.DialogConfiguration
{
    /// <summary>One step of the wizard's left navigation.</summary>
    public class NavigationLink : Link
    {
        private Visibility _checked = Visibility.Hidden;

        /// <summary>The step's name ("Welcome", "Summary", "Finish", the selection page title, a EULA title).</summary>
        public string Name { get; internal set; }

        /// <summary>Visibility of the step's check mark.</summary>
        public Visibility Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }
    }
}
