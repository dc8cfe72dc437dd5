namespace torneTec.SetupGen.MasterSetup.Helper.ProgressHelper
{
    /// <summary>
    /// One progress report of the installation sequence.
    /// </summary>
    public class ProgressState
    {
        /// <summary>Percentage as text, without the % sign.</summary>
        public string StatusPercentText { get; set; }

        /// <summary>Overall progress, 0-1000.</summary>
        public int StatusProgressValue { get; set; }

        public string StatusSetupNameText { get; set; }

        public string StatusActionText { get; set; }
    }
}
