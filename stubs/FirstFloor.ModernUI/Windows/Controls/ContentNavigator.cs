// Stand-in for the ModernUI library, written from the program's calls: page loading shared by ModernWindow and ModernTab.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// Shows the page of a source URI in a host and calls the IContent methods of the old and new page.
    /// A page is loaded once per URI (without fragment) and kept for later visits.
    /// </summary>
    internal sealed class ContentNavigator
    {
        private readonly Dictionary<string, object> pages = new Dictionary<string, object>();
        private ContentControl host;
        private Uri current;

        /// <summary>
        /// Takes the host from the applied template; the source set before is shown once the dispatcher is free,
        /// so that no page starts inside a layout pass.
        /// </summary>
        public void SetHost(ContentControl frame, Func<Uri> source)
        {
            host = frame;
            if (host != null)
            {
                host.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (current == null)
                    {
                        Navigate(source());
                    }
                }));
            }
        }

        public void Navigate(Uri source)
        {
            if (host == null || source?.OriginalString == current?.OriginalString)
            {
                return;
            }

            string fragment;
            string page = PagePath(source, out fragment);
            string ignored;
            if (page != null && page == PagePath(current, out ignored))
            {
                current = source;
                if (fragment != null)
                {
                    (host.Content as IContent)?.OnFragmentNavigation(new FragmentNavigationEventArgs { Fragment = fragment });
                }
                return;
            }

            var oldPage = host.Content as IContent;
            oldPage?.OnNavigatingFrom(new NavigatingCancelEventArgs());

            current = source;
            object content = null;
            if (page != null && !pages.TryGetValue(page, out content))
            {
                content = Application.LoadComponent(new Uri(page, UriKind.Relative));
                pages[page] = content;
            }
            host.Content = content;

            var args = new NavigationEventArgs();
            oldPage?.OnNavigatedFrom(args);
            var newPage = content as IContent;
            newPage?.OnNavigatedTo(args);
            if (fragment != null)
            {
                newPage?.OnFragmentNavigation(new FragmentNavigationEventArgs { Fragment = fragment });
            }
        }

        /// <summary>
        /// The page path of a relative or pack URI, without its '#fragment'.
        /// </summary>
        private static string PagePath(Uri uri, out string fragment)
        {
            fragment = null;
            if (uri == null)
            {
                return null;
            }

            string path = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) + uri.Fragment : uri.OriginalString;
            int hash = path.IndexOf('#');
            if (hash >= 0)
            {
                fragment = path.Substring(hash + 1);
                path = path.Substring(0, hash);
            }
            return path;
        }
    }
}
