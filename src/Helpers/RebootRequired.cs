using Microsoft.Win32;

namespace torneTec.SetupGen.Helpers
{
    /// <summary>
    /// Finds a restart that earlier installations left pending.
    /// </summary>
    public static class RebootRequired
    {
        /// <summary>0: none; 1: restart; 2: restart, then log on as administrator (machine RunOnce entries wait).</summary>
        public static int CheckIsPreviousRebootRequiredEx()
        {
            bool pending = KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending")
                           || KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"))
            {
                pending |= key?.GetValue("PendingFileRenameOperations") != null;
            }

            if (!pending)
            {
                return 0;
            }

            using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce"))
            {
                return runOnce != null && runOnce.ValueCount > 0 ? 2 : 1;
            }
        }

        private static bool KeyExists(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key != null;
            }
        }
    }
}
