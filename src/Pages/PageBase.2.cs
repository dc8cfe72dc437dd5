/*
 * Abstract base for the wizard's WPF pages that drives step-by-step navigation through a ModernTab
 * link list. The constructor stores the newest page in the static _obj, so the static controller
 * methods always act on the tab of the most recently constructed page. SetNavigation rebuilds the
 * tab's links from DialogConnector.Obj.NavigationConfiguration and selects the entry at
 * SelectedIndex. SetNextUri, SetUriPath and SetPreviousUri then move the shared CurrentUri, and on
 * an exception they restore the tab's previous source. While a page is shown, a
 * SelectedSourceChanged handler snaps the tab back to CurrentUri, so clicking a link cannot jump
 * steps. Ctrl+C clears the clipboard and F5 is swallowed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Helper.Extensions;
using torneTec.SetupGen.Logging;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace torneTec.SetupGen.MasterSetup.Pages
{
    public abstract class PageBase : UserControl
    {
        #region Abstract

        /// <summary>
        /// Tab whose links list the wizard steps; each derived page supplies it, and the static
        /// methods reach it only through _obj.
        /// </summary>
        protected abstract ModernTab LeftMainNavigationModernTab { get; }

        #endregion

        #region Private fields

        /// <summary>
        /// Source of the step the wizard currently shows, shared by all pages because it is static;
        /// OnNavigatedToSelectedSourceChanged forces the tab back to this value.
        /// </summary>
        internal static Uri CurrentUri;
        /// <summary>
        /// Remembers the LayoutUpdated delegate installed by SetUriPath so the next call can detach
        /// it before adding a new one.
        /// </summary>
        private static EventHandler layoutUpdatedHandler;

        /// <summary>
        /// Most recently constructed page; the static controller methods dereference it, so calling
        /// them before any page exists throws NullReferenceException.
        /// </summary>
        private static PageBase _obj;

        #endregion

        #region Construction

        protected PageBase()
        {
            _obj = this;

            // Registered on the routed KeyDown event of this control, so unhandled key presses
            // from child elements also reach OnKeyPressed.
            AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(OnKeyPressed));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Index into NavigationConfiguration that SetNavigation selects; only the value on _obj is
        /// read, so it is 0 unless a derived page sets it.
        /// </summary>
        protected int SelectedIndex { get; set; }

        #endregion


        #region Methodes

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }


        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Pairs with the += in OnNavigatedTo; without it every visit would leave one more
            // handler attached to the tab.
            LeftMainNavigationModernTab.SelectedSourceChanged -= OnNavigatedToSelectedSourceChanged;
        }


        public void OnNavigatingFrom(NavigatingCancelEventArgs e) { }


        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // With no argument this uses _obj's tab, which is the newest page's tab and need not
            // be this page's.
            SetNavigation();

            // From here on, any selection change on the tab is reverted to CurrentUri until
            // OnNavigatedFrom runs.
            LeftMainNavigationModernTab.SelectedSourceChanged += OnNavigatedToSelectedSourceChanged;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// The sender must be a ModernTab or the cast throws InvalidCastException.
        /// </summary>
        public static void OnNavigatedToSelectedSourceChanged(object sender, SourceEventArgs e)
        {
            ((ModernTab)sender).SelectedSource = CurrentUri;
        }

        /// <summary>
        ///     Disable some functions.
        ///     Copy - Clipboard (Strg-C, Cut, Copy from menu, ...)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // The bitwise test also matches Ctrl+C pressed together with Shift or Alt.
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Clearing empties the clipboard entirely, including content copied before this
                // key press.
                Clipboard.Clear();
                e.Handled = true;
            }

            // Disable reload (F5)
            if (e.Key == Key.F5)
            {
                // Marked handled so F5 travels no further along the event route.
                e.Handled = true;
            }
        }

        #endregion

        #region Controller

        /// <summary>
        /// false steps to the link after CurrentUri; true rebuilds the links and jumps to the
        /// second one through SetUriPath.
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
        /// Each entry's Checked is reset to Hidden before it is added. If the configuration has
        /// fewer than SelectedIndex + 1 entries, the lookups at the end throw.
        /// </summary>
        public static void SetNavigation(ModernTab modernTab = null)
        {
            if (modernTab == null)
            {
                modernTab = _obj.LeftMainNavigationModernTab;
            }

            modernTab.Links.Clear();

            for (var i = 0; i < DialogConnector.Obj.NavigationConfiguration.Count(); i++)
            {
                DialogConnector.Obj.NavigationConfiguration[i].Checked = Visibility.Hidden;
                modernTab.Links.Add(DialogConnector.Obj.NavigationConfiguration[i]);
            }

            // CurrentUri gets the same source as the tab, so the SelectedSourceChanged handler
            // keeps this selection.
            CurrentUri = DialogConnector.Obj.NavigationConfiguration[_obj.SelectedIndex].Source;
            modernTab.SelectedSource = DialogConnector.Obj.NavigationConfiguration[_obj.SelectedIndex].Source;
        }

        /// <summary>
        /// Reads ModernTab's non-public "linkList" field by reflection to get its ListBox, then
        /// shows the check boxes before index and hides the rest. Example: index 2 shows boxes 0
        /// and 1 and hides box 2 onward. If the field is not found, nothing changes.
        /// </summary>
        private static void setNavigationIndex(ModernTab modernTab, int index)
        {
            var linkListField = typeof(ModernTab).GetField(
                "linkList",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance
                                                      | System.Reflection.BindingFlags.NonPublic
                                                      | System.Reflection.BindingFlags.Static);
            if (linkListField != null)
            {
                var listBox = linkListField.GetValue(modernTab) as ListBox;

                // Check boxes are matched to steps only by their order in the returned list.
                var children = listBox.GetAllChilds<CheckBox>();

                for (var i = 0; i < children.Count; i++)
                {
                    children[i].Visibility = i < index ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// With fewer than two links, ToArray()[1] throws IndexOutOfRangeException, which is logged
        /// as a warning, and the old source is restored. CurrentUri, set by SetNavigation, is then
        /// overwritten with the second link's source.
        /// </summary>
        public static void SetUriPath(ModernTab currentTab)
        {
            if (currentTab != null)
            {
                // Kept so that either catch block can put the tab back where it was.
                var oldCurrentUri = currentTab.SelectedSource;

                try
                {
                    PageBase.SetNavigation(currentTab);

                    var newCurrentUri = currentTab.Links.ToArray()[1].Source;

                    CurrentUri = newCurrentUri;
                    currentTab.SelectedSource = CurrentUri;

                    // Runs on every layout pass, so the check marks follow the selected source.
                    // The handler of an earlier call is removed first.
                    currentTab.LayoutUpdated -= layoutUpdatedHandler;
                    // The handler finds the configuration entry whose source equals the tab's
                    // current selection and passes its position, so the check boxes of all earlier
                    // steps become visible on every layout pass.
                    layoutUpdatedHandler = (sender, args) =>
                    {
                        var linkList = DialogConnector.Obj.NavigationConfiguration.ToList();

                        var link = linkList.FirstOrDefault(ee => ee.Source == currentTab.SelectedSource);

                        int i = linkList.IndexOf(link);

                        setNavigationIndex(currentTab, i);
                    };
                    currentTab.LayoutUpdated += layoutUpdatedHandler;
                }
                catch (IndexOutOfRangeException e1)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogWarningMessage(e1.Message);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
                catch (Exception e2)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogErrorException(e2);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
            }
        }

        public static void SetNextUri(ModernTab currentTab)
        {
            if (currentTab != null)
            {
                var oldCurrentUri = currentTab.SelectedSource;

                try
                {
                    // SetNavigation has just set CurrentUri to the entry at SelectedIndex, so the
                    // search below finds that entry. Example: SelectedIndex 0 moves the selection
                    // to link 1.
                    PageBase.SetNavigation(currentTab);

                    var link = currentTab.Links.FirstOrDefault(e => e.Source == PageBase.CurrentUri);

                    // If no link matches, IndexOf returns -1 and the result is 0, the first link.
                    // On the last link the result equals Count, so the guard leaves the selection
                    // unchanged.
                    int index = Array.IndexOf(currentTab.Links.ToArray(), link) + 1;

                    if (currentTab.Links.Count > index)
                    {
                        var newCurrentUri = currentTab.Links.ToArray()[index].Source;

                        CurrentUri = newCurrentUri;
                        currentTab.SelectedSource = CurrentUri;
                    }
                }
                catch (IndexOutOfRangeException e1)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogWarningMessage(e1.Message);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
                catch (Exception e2)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogErrorException(e2);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
            }
        }

        /// <summary>
        /// The links are not rebuilt here. Example: CurrentUri at link 3 moves to link 2. On link 0
        /// the index becomes -1, which throws IndexOutOfRangeException; it is logged and the old
        /// source is restored.
        /// </summary>
        public static void SetPreviousUri(ModernTab currentTab)
        {
            if (currentTab != null)
            {
                var oldCurrentUri = currentTab.SelectedSource;

                try
                {
                    var link = currentTab.Links.FirstOrDefault(e => e.Source == PageBase.CurrentUri);

                    int index = Array.IndexOf(currentTab.Links.ToArray(), link);

                    var newCurrentUri = currentTab.Links.ToArray()[index - 1].Source;

                    CurrentUri = newCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
                catch (IndexOutOfRangeException e1)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogWarningMessage(e1.Message);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
                catch (Exception e2)
                {
                    torneTec.SetupGen.Logging.Logger.Instance.LogErrorException(e2);
                    CurrentUri = oldCurrentUri;
                    currentTab.SelectedSource = CurrentUri;
                }
            }
        }

        #endregion
    }
}
