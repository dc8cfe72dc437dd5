/*
 * Code-behind for the progress page shown while a bundle installs or uninstalls. On arrival it
 * sets the abort button, the close button and the first tray menu item according to the run mode,
 * subscribes to DialogConnector events, and starts a slide show that cycles the .jpg files under
 * Resources\Images every 10 seconds with fade transitions. DisableAbort events can arrive on any
 * thread and are handled on the UI thread, closing an open quit dialog when abort becomes
 * impossible. Leaving the page stops the timer, clears the slide and removes the event handlers
 * again.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Base.Events;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Windows;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using Action = System.Action;
using Image = System.Windows.Controls.Image;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    /// <summary>
    /// Interaction logic for Install.xaml
    /// </summary>
    public partial class Install : ContentBase, IContent
    {
        /// <summary>
        /// Exposes the abort button of the most recently constructed page; it is null until an
        /// Install page has been constructed.
        /// </summary>
        public static Button BtnAbort
        {
            get
            {
                return _obj?.AbortButton;
            }
        }

        private static Install _obj;

        public Install()
        {
            // Field initializers run before the constructor body, so _imageSlidePath is already
            // set here.
            if (_imageSlidePath.Exists)
            {
                imageInfos = _imageSlidePath.GetFiles("*.jpg", SearchOption.TopDirectoryOnly);
                // Ordinal name order decides the slide order: 01.jpg, 02.jpg, 10.jpg show in that
                // order, while 2.jpg would come after 10.jpg.
                Array.Sort(imageInfos,
                    (f1, f2) => string.Compare(f1.Name, f2.Name, StringComparison.Ordinal));
            }
            else
            {
                // With no image folder the list is empty, and PlaySlideShow then always shows the
                // embedded Fallback.jpg.
                imageInfos = new FileInfo[0];
            }

            InitializeComponent();
            
            DataContext = new InstallViewModel();

            // The static reference is overwritten by each new instance, so BtnAbort follows the
            // latest page.
            _obj = this;
        }

        /// <summary>
        /// Undoes what OnNavigatedTo set up, so the timer and the DialogConnector handlers of this
        /// page stop firing after it is left.
        /// </summary>
        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            StopSlideShow();
            timer.Tick -= timer_Tick;
            timer.Stop();
            DialogConnector.Obj.DisableAbort -= OnDisableAbort;
            DialogConnector.Obj.InstallationFinished -= OnInstallationFinished;
        }

        private void StopSlideShow()
        {
            // Clearing the source first makes ChangeSource take its no-fade branch, so the image
            // is emptied at once instead of after a one-second fade-out.
            SlideImage.Source = null;
            ChangeSource(SlideImage, null, new TimeSpan(0, 0, 0, 1), new TimeSpan(0, 0, 0, 1));
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            AbortButton.IsEnabled = false;
            HelpViewModel.InstallVisible = Visibility.Visible;
            // During a bundle uninstallation the abort and close buttons stay disabled; in every
            // other run mode both are enabled.
            AbortButton.IsEnabled =
                !(DialogConnector.Obj.RunMode == InstallStateEnum.BundleUninstallation);
            MainWindow.CloseButton.IsEnabled =
                !(DialogConnector.Obj.RunMode == InstallStateEnum.BundleUninstallation);

            // disable Abort in Systray popup menu
            if (DialogConnector.Obj.RunMode == InstallStateEnum.BundleUninstallation)
            {
                // The first tray menu item is the abort entry; it is disabled only in uninstall
                // mode.
                App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = false;
            }

            // Each visit starts the slide show again from the first image.
            ctr = 0;

            // A new timer is created on every visit; the one from an earlier visit was stopped and
            // unhooked in OnNavigatedFrom.
            timer = new DispatcherTimer();
            timer.Tick += timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 10); // 10 seconds for the next image
            timer.Start();
            // A DispatcherTimer first ticks only after its interval, so the first image is shown
            // directly here instead of 10 seconds later.
            PlaySlideShow(ctr);

            if (DialogConnector.Obj.RunMode == InstallStateEnum.BundleUninstallation)
            {
                App.NotifyIcon.SetLongText(Properties.Resources.A_torneTec_deinstallation_is_running);
                // In uninstall mode the handler is removed instead of added, so abort cannot be
                // re-enabled by DisableAbort events.
                DialogConnector.Obj.DisableAbort -= OnDisableAbort;
            }
            else
            {
                App.NotifyIcon.SetLongText(Properties.Resources.A_torneTec_installation_is_running);
                DialogConnector.Obj.DisableAbort += OnDisableAbort;
            }
            // Both handlers are removed again in OnNavigatedFrom.
            DialogConnector.Obj.InstallationFinished += OnInstallationFinished;
        }

        /// <summary>
        /// Expects args.Value to hold a bool: true means abort must be blocked. The same steps run
        /// directly on the UI thread or are marshalled to it.
        /// </summary>
        private void OnDisableAbort(object sender, ValueEventArgs args)
        {
            // WPF controls and dialogs can only be touched from their dispatcher thread, so events
            // raised on other threads take the else branch.
            if (this.Dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                if ((bool) args.Value &&
                    DsModernDialog.Dialog != null)
                {
                    // When abort becomes impossible, an open quit dialog is looked up by its
                    // title.
                    var window = DsModernDialog.SearchDialog(Properties.Resources.Quit_setup);

                    if (window != null)
                    {
                        // The result is set to Cancel before closing, so the dialog ends as if the
                        // user declined to quit.
                        DsModernDialog.ExecuteResult = MessageBoxResult.Cancel;
                        window.Close();
                    }
                }

                // The button is enabled only when Value is false and no abort has happened yet;
                // e.g. Value false with InstallationAborted true still leaves it disabled.
                AbortButton.IsEnabled = !((bool) args.Value ||
                                              DialogConnector.Obj.
                                                  InstallationAborted);

                // The tray item follows the same rule, but only when a context menu with at least
                // one item exists.
                if (App.NotifyIcon.ContextMenu != null &&
                    App.NotifyIcon.ContextMenu.MenuItems.Count > 0)
                {
                    App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = !((bool) args.Value ||
                                                                          DialogConnector.Obj.
                                                                              InstallationAborted);
                }
            }
            else
            {
                // Invoke is synchronous, so the handler returns only after the UI thread has
                // applied the changes.
                this.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            if ((bool) args.Value &&
                                DsModernDialog.Dialog != null)
                            {
                                var window = DsModernDialog.SearchDialog(Properties.Resources.Quit_setup);

                                if (window != null)
                                {
                                    DsModernDialog.ExecuteResult = MessageBoxResult.Cancel;
                                    window.Close();
                                }
                            }

                            AbortButton.IsEnabled = !((bool) args.Value ||
                                                      DialogConnector.Obj.
                                                          InstallationAborted);

                            if (App.NotifyIcon.ContextMenu != null &&
                                App.NotifyIcon.ContextMenu.MenuItems.Count > 0)
                            {
                                App.NotifyIcon.ContextMenu.MenuItems[0].Enabled = !((bool) args.Value ||
                                                                                     DialogConnector.Obj.
                                                                                         InstallationAborted);
                            }
                        }));
            }
        }

        #region Slide Show

        private void timer_Tick(object sender, EventArgs e)
        {
            ctr++;
            // Wraps the index: with three images ctr runs 0, 1, 2, 0. With none, Length - 1 is -1,
            // so ctr resets to 0 and PlaySlideShow shows the fallback.
            if (ctr > imageInfos.Length - 1)
            {
                ctr = 0;
            }
            PlaySlideShow(ctr);
        }

        /// <summary>
        /// Loads the image at imageCounter and shows it, logging a warning when its pixel size
        /// differs from the first image shown; any failure falls back to the embedded image.
        /// </summary>
        private void PlaySlideShow(int imageCounter)
        {
            BitmapImage img = new BitmapImage();

            if (imageInfos.Length > 0)
            {
                try
                {
                    using (FileStream fs = File.OpenRead(imageInfos[imageCounter].FullName))
                    {
                        img.BeginInit();
                        img.StreamSource = fs;
                        // OnLoad reads the whole file during EndInit, so the bitmap stays usable
                        // after the using block closes the stream and the file is not kept open.
                        img.CacheOption = BitmapCacheOption.OnLoad;
                        img.EndInit();

                        // A zero height or width means no reference size has been stored yet, so
                        // the first loaded image sets it.
                        if (_imageHeight == 0 || _imageWidth == 0)
                        {
                            _imageHeight = img.PixelHeight;
                            _imageWidth = img.PixelWidth;
                        }

                        // A differing size is only logged; the image is still shown.
                        if (_imageHeight != img.PixelHeight ||
                            _imageWidth != img.PixelWidth)
                        {
                            Logger.Instance.LogWarningMessage(
                                "Image size on slide show differs in relation to the first one shown.");
                            Logger.Instance.LogWarningMessage(
                                string.Format("First Picture: Height:{0} px, Width:{1} px.",
                                    _imageHeight, _imageWidth));
                            Logger.Instance.LogWarningMessage(
                                "Picture: " + imageInfos[imageCounter].Name);
                            Logger.Instance.LogWarningMessage(
                                string.Format("This Picture: Height:{0} px, Width:{1} px.",
                                    img.PixelHeight, img.PixelWidth));
                        }
                    }

                    // A single image is set directly, so it does not fade out and back in on every
                    // tick.
                    if (imageInfos.Length == 1)
                    {
                        SlideImage.Source = img;
                    }
                    else
                    {
                        ChangeSource(SlideImage, img, new TimeSpan(0, 0, 0, 1),
                            new TimeSpan(0, 0, 0, 1));
                    }
                }
                catch (Exception)
                {
                    // Any exception from reading, decoding or changing the source is caught here
                    // and the embedded fallback image is shown instead.
                    SlideImage.Source =
                        new BitmapImage(new Uri("pack://application:,,,/Resources/Fallback.jpg"));
                }
            }
            else
            {
                SlideImage.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Fallback.jpg"));
            }
        }

        /// <summary>
        /// Swaps an image's source with an opacity transition: fade out to 0, swap, fade in to 1.
        /// </summary>
        private static void ChangeSource(Image image, System.Windows.Media.ImageSource source,
            TimeSpan fadeOutTime, TimeSpan fadeInTime)
        {
            var fadeInAnimation = new DoubleAnimation(1, fadeInTime);
            // The new source is assigned only in the Completed handler, so the old picture stays
            // visible while it fades out.
            if (image.Source != null)
            {
                var fadeOutAnimation = new DoubleAnimation(0, fadeOutTime);
                fadeOutAnimation.Completed += (o, s) =>
                {
                    image.Source = source;
                    image.BeginAnimation(OpacityProperty, fadeInAnimation);
                };
                image.BeginAnimation(OpacityProperty, fadeOutAnimation);
            }
            else
            {
                // With nothing shown there is nothing to fade out, so opacity drops to 0 at once
                // and the new source fades in from there.
                image.Opacity = 0.0;
                image.Source = source;
                image.BeginAnimation(OpacityProperty, fadeInAnimation);
            }
        }

        /// <summary>
        /// Resolved against the application's base directory, so the slides are read from the
        /// install folder next to the program, not the working directory.
        /// </summary>
        private readonly DirectoryInfo _imageSlidePath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @"\Resources\Images\");

        /// <summary>
        /// Index into imageInfos of the slide being shown.
        /// </summary>
        private int ctr;
        private readonly FileInfo[] imageInfos;
        private DispatcherTimer timer;
        /// <summary>
        /// Pixel size of the first image loaded; 0 means not yet known, and later images are
        /// compared with it.
        /// </summary>
        private int _imageHeight;
        private int _imageWidth;

        #endregion
    }
}
