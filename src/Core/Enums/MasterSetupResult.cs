namespace torneTec.SetupGen.MasterSetup.Core.Enums
{
    /// <summary>
    /// Exit codes beyond the 0-3 that App sets itself.
    /// </summary>
    public enum MasterSetupResult
    {
        /// <summary>The session was cancelled after it had been loaded.</summary>
        RetryRestartCancel = 4
    }
}
