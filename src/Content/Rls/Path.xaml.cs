/*
 * Runs the target path page. On the first arrival it asks DialogConnector to reset an invalid
 * target directory, shows a hint when the path may not be the user's own, and copies the global
 * installation path into the view model. Leaving the page sets PathDialogLeft and logs the current
 * path.
 */
namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    using System.Windows;
    using torneTec.SetupGen.MasterSetup.ViewModels;
    using torneTec.SetupGen.MasterSetup.DialogConfiguration;
    using torneTec.SetupGen.MasterSetup.Core;
    using torneTec.SetupGen.MasterSetup.Properties;
    using torneTec.SetupGen.Logging;
    using Commands;
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.ModernUI.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Navigation;

    /// <summary>
    /// Interaction logic for Path.xaml
    /// </summary>
    public partial class Path : ContentBase
    {
        /// <summary>
        /// Keeps the first-arrival setup from running again, so returning to the page does not
        /// overwrite a path the user has edited.
        /// </summary>
        private bool _checkedOnce;
        public static Path Obj { get; private set; }

        public Path()
        {
            InitializeComponent();
            _checkedOnce = false;

            DataContext = new PathViewModel();
            Obj = this;
        }

        public override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (!_checkedOnce)
            {
                // When the directory was reset, the default-value hint is shown and the
                // unchangeable-directory hint is not checked.
                if (DialogConnector.Obj.ResetInvalidTargetDir())
                {
                    ((PathViewModel)DataContext).__PathHintVisibility = Visibility.Visible;
                    ((PathViewModel)DataContext).__PathHint = Properties.Resources.Path_has_been_set_to_default_value;
                }
                else
                {
                    // Applies only when a load file was given on the command line and the target
                    // directory cannot be changed.
                    if (!string.IsNullOrEmpty(Core.CommandParameters.MsCmdLineStates.LoadFileName) && DialogConnector.Obj.UnchangeableTargetDir)
                    {
                        ((PathViewModel)DataContext).__PathHintVisibility = Visibility.Visible;
                        ((PathViewModel)DataContext).__PathHint = Properties.Resources.Ignoring_TargetDirectory_all_Setups_have_unchangeable_target_directories_;
                    }
                }
                ((PathViewModel)DataContext).__GlobalInstallationPath = DialogConnector.Obj.GlobalInstallationPath;
                _checkedOnce = true;
            }
        }

        public override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            DialogConnector.Obj.PathDialogLeft = true;
            Logger.Instance.LogTraceMessage("Leaving path dialog page. Current GlobalInstallationPath: '" + ((PathViewModel)DataContext).__GlobalInstallationPath + "'");
        }
    }
}
