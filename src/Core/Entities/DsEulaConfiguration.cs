namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// A licence of the release, shown as an RTF file from the resources folder.
    /// </summary>
    public class DsEulaConfiguration
    {
        public string UniqueEulaName { get; set; }
        public string DlgTitle { get; set; }
        /// <summary>RTF file name inside the resources folder.</summary>
        public string LoadFileName { get; set; }
        public bool EulaAccepted { get; set; }
        public bool SaveAsAccepted { get; set; }
    }
}
