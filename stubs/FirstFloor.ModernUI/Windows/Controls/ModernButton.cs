// Stand-in for the ModernUI library, written from the program's calls.
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// The back button of the <see cref="ModernWindow"/> template.
    /// </summary>
    public class ModernButton : Button
    {
    }
}
