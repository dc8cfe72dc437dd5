using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torneTec.SetupGen.MasterSetup.Pages
{
    /// <summary>
    /// Provide general methods that are used by all (see derived classes) pages’ code-behind files.
    /// </summary>
    /// <remarks>
    /// If you inherit from this class, please notice that you
    /// have have to overwrite the <see cref="LeftMainNavigationModernTab"/> property to provide
    /// the appropriate <see cref="ModernTab"/>.<br/>
    /// Moreover, you can set the visibility of the <see cref="ModernTab.Links"/> via the index (<see cref="SelectedIndex"/> property).<br/>
    /// An additional hint to avoid errors at any time:<br/>
    /// The first <see cref="ModernTab.Links"/> entry should always reference to a Welcome page
    /// and the last one to a Final page.
    /// No tab is selected if the current uri (<seealso cref="CurrentUri"/>) is null.
    /// </remarks>
    public abstract class PageBase : UserControl
    {
        /// <summary>
        /// Set by every constructor, so the static navigation methods always act on the tab of the
        /// most recently created page.
        /// </summary>
        private static PageBase _obj = null;
        internal static Uri CurrentUri;
        private static EventHandler layoutUpdatedHandler;

        protected abstract ModernTab LeftMainNavigationModernTab { get; }
        protected int SelectedIndex { get; set; }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            LeftMainNavigationModernTab.SelectedSourceChanged -= OnNavigatedToSelectedSourceChanged;
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            SetNavigation();
            // Subscribed here and removed in OnNavigatedFrom, so each visit adds the handler once.
            LeftMainNavigationModernTab.SelectedSourceChanged += OnNavigatedToSelectedSourceChanged;
        }

        public static void OnNavigatedToSelectedSourceChanged(object sender,
            SourceEventArgs e)
        {
            // Forces the selection back to CurrentUri, so clicking a link in the side list cannot
            // change the step; only the Goto and Set methods move CurrentUri.
            ((ModernTab)sender).SelectedSource = CurrentUri;
        }

        protected PageBase()
        {
            _obj = this;
            AddHandler(KeyDownEvent,
                (KeyEventHandler)OnKeyPressed);
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // Ctrl+C empties the clipboard and marks the key handled, so nothing is copied from
            // the page.
            if (e.Key == Key.C && (Keyboard.Modifiers &
                                   ModifierKeys.Control) == ModifierKeys.Control)
            {
                Clipboard.Clear();
                e.Handled = true;
            }

            //Refresh via F5 has been disabled
            if (e.Key == Key.F5)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// True restarts the path from the rebuilt configuration; false moves one step forward.
        /// </summary>
        public static void GotoNextUri(bool pathChanged)
        {
            if (!pathChanged)
            {
                SetNextUri(_obj.LeftMainNavigationModernTab);
            }
            else
            {
                SetUriPath(_obj.LeftMainNavigationModernTab);
            }
        }

        public static void GotoPreviousUri()
        {
            SetPreviousUri(_obj.LeftMainNavigationModernTab);
        }

        /// <summary>
        /// Set the correct navigation (from the <see cref="DialogConfiguration.DialogConnector.NavigationConfiguration"/>) based
        /// on the root element.<br/>
        /// All <see cref="ModernTab.Links"/> will be cleared and repopulated according to the user's decisions.<br/>
        /// The current source is chosen via the <see cref="PageBase._obj.SelectedIndex"/> property of the <see cref="PageBase"/> object.
        /// </summary>
        public static void SetNavigation(ModernTab modernTab = null, bool resetEulaNavigation = false)
        {
            if (modernTab == null)
            {
                modernTab = _obj.LeftMainNavigationModernTab;
            }

            modernTab.Links.Clear();
            // The configuration must be updated before its entries are counted and copied into the
            // links.
            DialogConnector.Obj.UpdateNavigationConfiguration(resetEulaNavigation);
            var linkCount = DialogConnector.Obj.NavigationConfiguration.Count();
            for (var n = 0; n < linkCount; n++)
            {
                DialogConnector.Obj.NavigationConfiguration[n].Checked = Visibility.Visible;
                modernTab.Links.Add(DialogConnector.Obj.NavigationConfiguration[n]);
            }

            // SelectedIndex must be a valid index into the rebuilt configuration.
            CurrentUri = DialogConnector.Obj.NavigationConfiguration[_obj.SelectedIndex].Source;
            modernTab.SelectedSource = DialogConnector.Obj.NavigationConfiguration[_obj.SelectedIndex].Source;
        }

        private static void setNavigationIndex(ModernTab modernTab, int index)
        {
            // Reads the private "linkList" field of ModernTab by reflection; if the field is not
            // found, no check mark changes.
            var linkListField = typeof(ModernTab).GetField("linkList",
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
            if (linkListField != null)
            {
                var linkList = linkListField.GetValue(modernTab) as ListBox;
                var checkboxes = linkList.GetAllChilds<CheckBox>();
                for (var i = 0; i < checkboxes.Count; i++)
                {
                    // Only steps before the current one show a check mark, e.g. index 2 shows the
                    // first two check boxes and hides the rest.
                    checkboxes[i].Visibility = i < index ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Sets the uri path by using the check states of the navigation tabs.
        /// </summary>
        /// <param name="currentTab">The current modern tab.</param>
        public static void SetUriPath(ModernTab currentTab)
        {
            if (currentTab == null) return;
            var uri = currentTab.SelectedSource;
            try
            {
                // While on the Welcome or Eula page, the EULA part of the navigation is reset when
                // the configuration is rebuilt.
                var resetEulaNavigation = uri.ToString().Contains("Welcome.xaml") || uri.ToString().Contains("Eula.xaml");
                SetNavigation(currentTab, resetEulaNavigation);
                // After the rebuild the path restarts at the second link, the step after the
                // Welcome page. With fewer than two links the array index throws
                // IndexOutOfRangeException and the old selection is restored.
                var source = currentTab.Links.ToArray()[1];
                CurrentUri = source.Source;
                currentTab.SelectedSource = CurrentUri;
                // Runs on every layout pass, so the check marks follow whichever source is
                // selected at that moment. The handler of an earlier call is removed first.
                currentTab.LayoutUpdated -= layoutUpdatedHandler;
                layoutUpdatedHandler = (sender, args) =>
                {
                    var navigationLinks = DialogConnector.Obj.NavigationConfiguration.ToList();
                    var currentNavigation = navigationLinks.FirstOrDefault(ee => ee.Source == currentTab.SelectedSource);
                    var index = navigationLinks.IndexOf(currentNavigation);
                    setNavigationIndex(currentTab, index);
                };
                currentTab.LayoutUpdated += layoutUpdatedHandler;
            }
            catch (IndexOutOfRangeException e)
            {
                // On any failure the source that was selected before the call is selected again.
                Logger.Instance.LogWarningMessage(e.Message);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
            catch (Exception e)
            {
                Logger.Instance.LogErrorException(e);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
        }

        public static void SetNextUri(ModernTab currentTab)
        {
            if (currentTab == null) return;
            var uri = currentTab.SelectedSource;
            try
            {
                var resetEulaNavigation = uri.ToString().Contains("Welcome.xaml") || uri.ToString().Contains("Eula.xaml");
                SetNavigation(currentTab, resetEulaNavigation);
                // If CurrentUri is not among the rebuilt links, ind is -1 and nextInd 0, which
                // moves to the first link.
                var source = currentTab.Links.FirstOrDefault(e => e.Source == CurrentUri);
                var ind = Array.IndexOf(currentTab.Links.ToArray(), source);
                var nextInd = ind + 1;
                // On the last link nextInd equals Count, so the selection does not change, e.g.
                // five links with the current one at index 4.
                if (currentTab.Links.Count > nextInd)
                {
                    var sourceNext = currentTab.Links.ToArray()[nextInd];
                    CurrentUri = sourceNext.Source;
                    currentTab.SelectedSource = CurrentUri;
                }
            }
            catch (IndexOutOfRangeException e)
            {
                Logger.Instance.LogWarningMessage(e.Message);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
            catch (Exception e)
            {
                Logger.Instance.LogErrorException(e);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
        }

        public static void SetPreviousUri(ModernTab currentTab)
        {
            if (currentTab == null) return;
            var uri = currentTab.SelectedSource;
            try
            {
                var source = currentTab.Links.FirstOrDefault(e => e.Source == CurrentUri);
                var ind = Array.IndexOf(currentTab.Links.ToArray(), source);
                // On the first link ind is 0 and the index -1 throws IndexOutOfRangeException, so
                // the selection stays put; an unknown CurrentUri gives -2 and the same result.
                var sourcePrevious = currentTab.Links.ToArray()[ind - 1];
                CurrentUri = sourcePrevious.Source;
                currentTab.SelectedSource = CurrentUri;
            }
            catch (IndexOutOfRangeException e)
            {
                Logger.Instance.LogWarningMessage(e.Message);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
            catch (Exception e)
            {
                Logger.Instance.LogErrorException(e);
                CurrentUri = uri;
                currentTab.SelectedSource = CurrentUri;
            }
        }
    }
}
