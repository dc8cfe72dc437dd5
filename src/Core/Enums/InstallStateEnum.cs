namespace torneTec.SetupGen.MasterSetup.Core.Enums
{
    /// <summary>
    /// Run mode of the setup: the install state detected at start, the mode the user chose and the
    /// state reached at the end.
    /// </summary>
    public enum InstallStateEnum
    {
        Unknown,
        Undefined,
        InvalidState,
        Virgin,
        Maintenance,
        ModifyMaintenance,
        UninstallMaintenance,
        ModifyIncomplete,
        UninstallIncomplete,
        InstallationAborted,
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
        Cancel,
        Installed,
        Modified,
        Repaired,
        Removed,
        Normal,
        NormalInstalling,
        Minimal,
        Custom,
        Admin,
        Path,
        ScriptBased
    }
}
