// Stand-in for the ModernUI library, written from the program's calls.
using System;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigatingCancelEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The part after '#' of the navigated source.
    /// </summary>
    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; internal set; }
    }
}
