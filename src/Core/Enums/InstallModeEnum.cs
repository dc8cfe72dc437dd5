namespace torneTec.SetupGen.MasterSetup.Core.Enums
{
    /// <summary>
    /// Mode shown in the window's title label; only the names are used.
    /// </summary>
    public enum InstallModeEnum
    {
        Install,
        Custom,
        Configure,
        ConfigurationOnly,
        Repair,
        Uninstall,
        Update,
        UpdateOnLatestRelease,
        PrepareUpdate,
        ScriptBased,
        Help
    }
}
