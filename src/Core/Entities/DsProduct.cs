namespace torneTec.SetupGen.MasterSetup.Core.Entities
{
    /// <summary>
    /// One product of a product set and the package that installs it.
    /// </summary>
    public class DsProduct
    {
        /// <summary>Unique name of the product (its product code).</summary>
        public string Name { get; set; }
        public string Version { get; set; }
        /// <summary>Package file, relative to the release folder.</summary>
        public string Package { get; set; }
        /// <summary>Bytes the product needs on disk.</summary>
        public long Size { get; set; }
        /// <summary>Sub-folder below the installation path.</summary>
        public string Folder { get; set; }
    }
}
