// Stand-in for the ModernUI library, written from the program's calls.
using System;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class SourceEventArgs : EventArgs
    {
    }
}
