using Microsoft.Win32;

namespace torneTec.SetupGen.Helpers
{
    /// <summary>
    /// Finds a restart that earlier installations left pending.
    /// </summary>
    public static class RebootRequired
    {
        /// <summary>The machine's entries run once at the next logon.</summary>
        public const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";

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

            using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RunOnceKey))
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
