namespace torneTec.SetupGen.MasterSetup.Helper.ProgressHelper
{
    public static class MsProgress
    {
        /// <summary>
        /// Overall progress reached so far (0-1000), kept by the engine; lower reports are not shown.
        /// </summary>
        public static int CurrentOverAllProgress { get; set; }
    }
}
