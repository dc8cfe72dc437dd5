// Stand-in for the ModernUI library, written from the program's calls.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// Base of the ModernUI windows.
    /// </summary>
    public class DpiAwareWindow : Window
    {
    }
}
