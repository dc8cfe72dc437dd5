namespace torneTec.SetupGen.Helpers.SystemRestart
{
    /// <summary>
    /// Shuts down or restarts the machine (through the host stand-in, stubs/WindowsHost).
    /// </summary>
    public static class WindowsController
    {
        public static void InitiateSystemShutdownNow() => WindowsHost.Machine.Shutdown();

        public static void InitiateSystemRebootNow() => WindowsHost.Machine.Reboot();
    }
}
