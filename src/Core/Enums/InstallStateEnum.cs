namespace torneTec.SetupGen.MasterSetup.Core.Enums
{
    /// <summary>
    /// Run mode of the setup: the install state detected at start and the mode the user chose.
    /// </summary>
    public enum InstallStateEnum
    {
        Unknown,
        Virgin,
        Maintenance,
        ModifyMaintenance,
        UninstallMaintenance,
        ModifyIncomplete,
        UninstallIncomplete,
        RunConfigonly,
        InstallByCmd,
        Install,
        Modify,
        Configure,
        Repair,
        Uninstall,
        BundleUninstallation,
        Update,
        PrepareUpdate,
        Setup,
        WriteFilesToLog,
        Normal,
        Minimal,
        Custom,
        Admin,
        Path,
        ScriptBased
    }
}
