namespace torneTec.SetupGen.MasterSetup.Core.Enums
{
    /// <summary>
    /// Action state of a product set instance. The value is the index of the item in the product
    /// combo box; names that stand for the same item share its value.
    /// </summary>
    public enum InstallationActionStateEnum
    {
        /// <summary>Not selected, nothing to do.</summary>
        DoNotInstall = 0,
        None = 0,
        NoneAction = 0,
        /// <summary>Selected for installation.</summary>
        Install = 1,
        Update = 1,
        /// <summary>Installed, left as it is.</summary>
        Leave = 2,
        Installed = 2,
        /// <summary>Selected because a selected set depends on it.</summary>
        Required = 3,
        /// <summary>Installed, marked for repair.</summary>
        Repair = 4,
        RepairUninstall = 4,
        /// <summary>Installed, marked for the run mode's action (removal, configuration).</summary>
        Uninstall = 5,
        Remove = 5,
        RemoveAction = 5,
        Configure = 5,
        Reconfigure = 5,
        /// <summary>Locked by the manufacturer (lock message).</summary>
        LockedManufacturer = 6,
        /// <summary>
        /// Locked, the selection cannot be changed; without a lock message it is the forced action
        /// of a set the page selects by default (after an aborted run), which NextButtonCommand counts.
        /// </summary>
        Lockeddisabled = 7,
        UninstallForced = 7,
        /// <summary>Kept because a set that stays depends on it.</summary>
        LockedDependency = 8,
        /// <summary>Update is mandatory.</summary>
        ModifyLocked = 9,
        /// <summary>Installed instance that is to be removed.</summary>
        ModifyUninstall = 10,
        ProductIncomplete = 11,
        Suggested = 12
    }
}
