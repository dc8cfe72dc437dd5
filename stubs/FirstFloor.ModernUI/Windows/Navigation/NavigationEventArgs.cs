// Stand-in for the ModernUI library, written from the program's calls.
using System;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public Uri Source { get; internal set; }

        public object Content { get; internal set; }
    }

    /// <summary>
    /// Setting <see cref="Cancel"/> keeps the current page.
    /// </summary>
    public class NavigatingCancelEventArgs : EventArgs
    {
        public Uri Source { get; internal set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The part after '#' of the navigated source.
    /// </summary>
    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; internal set; }
    }
}
