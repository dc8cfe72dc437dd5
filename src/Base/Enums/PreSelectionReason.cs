namespace torneTec.SetupGen.MasterSetup.Base.Enums
{
    /// <summary>
    /// Why a product set is preselected on an update setup.
    /// </summary>
    public enum PreSelectionReason
    {
        /// <summary>Installed, but not on this media.</summary>
        NotOnMedia,
        /// <summary>Installed in an older version.</summary>
        PreSelectedByOutdated
    }
}
