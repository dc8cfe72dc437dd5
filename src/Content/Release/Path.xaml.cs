/*
 * Code-behind for the target folder page, which gets a PathViewModel and keeps the newest instance
 * in a static property. The first navigation to the page may show a hint, either that an invalid
 * target directory was reset or that the target directory is ignored because all setups have fixed
 * directories, and then copies the global installation path into the view model. Later visits
 * leave the view model alone, and leaving the page logs the current path.
 */
using torneTec.SetupGen.MasterSetup.Core.CommandParameters;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using System.Windows.Controls;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Path.xaml
    /// </summary>
    public partial class Path : ContentBase, IContent
    {
        /// <summary>
        /// Set to the newest instance in the constructor, so it refers to the last page created.
        /// </summary>
        public static Path Obj { get; private set; }

        public Path()
        {
            InitializeComponent();
            _checkedOnce = false;
            DataContext = new PathViewModel();
            Obj = this;
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // After the first visit the hint and path are not reloaded, so a path the user has
            // changed is not overwritten with the DialogConnector value.
            if (_checkedOnce)
            {
                return;
            }

            // A true result from ResetInvalidTargetDir selects the hint that the path was set to
            // its default; only otherwise is the fixed-directory hint considered, and that one
            // needs both a load file name and only fixed target directories.
            if (DialogConnector.Obj.ResetInvalidTargetDir())
            {
                ((PathViewModel)DataContext).__PathHintVisibility = Visibility.Visible;
                ((PathViewModel)DataContext).__PathHint = Properties.Resources.Path_has_been_set_to_default_value;
            }
            else if (!string.IsNullOrEmpty(MsCmdLineStates.LoadFileName) &&
                     DialogConnector.Obj.OnlyFixedTargetDirs)
            {
                ((PathViewModel)DataContext).__PathHintVisibility = Visibility.Visible;
                ((PathViewModel)DataContext).__PathHint =
                    Properties.Resources
                              .Ignoring_TargetDirectory_all_Setups_have_unchangeable_target_directories_;
            }

            ((PathViewModel)DataContext).__GlobalInstallationPath =
                DialogConnector.Obj.GlobalInstallationPath;
            // Set at the end, so the check above runs in full on the first visit only.
            _checkedOnce = true;
        }

        private bool _checkedOnce;

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // The logged value is the view model's path, which includes any edit the user made on
            // this page.
            torneTec.SetupGen.Logging.Logger.Instance.LogTraceMessage("Leaving path dialog page. Current GlobalInstallationPath: '" + ((PathViewModel)DataContext).__GlobalInstallationPath+ "'");
        }
    }
}
