// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Runtime.InteropServices;

namespace FirstFloor.ModernUI
{
    /// <summary>
    /// The DPI awareness of a process (shcore.dll values).
    /// </summary>
    public enum ProcessDpiAwareness
    {
        DpiUnaware = 0,
        SystemDpiAware = 1,
        PerMonitorDpiAware = 2
    }

    /// <summary>
    /// Reads and sets the process DPI awareness; on systems without shcore.dll the process counts as DPI unaware.
    /// </summary>
    public static class ModernUIHelper
    {
        [DllImport("Shcore.dll")]
        private static extern int GetProcessDpiAwareness(IntPtr hprocess, out ProcessDpiAwareness value);

        [DllImport("Shcore.dll")]
        private static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);

        public static ProcessDpiAwareness GetDpiAwareness()
        {
            try
            {
                ProcessDpiAwareness value;
                return GetProcessDpiAwareness(IntPtr.Zero, out value) == 0 ? value : ProcessDpiAwareness.DpiUnaware;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return ProcessDpiAwareness.DpiUnaware;
            }
        }

        /// <summary>
        /// False when the awareness cannot be set, for example because the process already has one.
        /// </summary>
        public static bool TrySetPerMonitorDpiAware()
        {
            try
            {
                return SetProcessDpiAwareness(ProcessDpiAwareness.PerMonitorDpiAware) == 0;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
