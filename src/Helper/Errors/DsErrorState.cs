using System.Threading;

namespace torneTec.SetupGen.MasterSetup.Helper.Errors
{
    /// <summary>
    /// Errors counted during the run (they decide the exit code) and the message to show for them.
    /// </summary>
    public static class DsErrorState
    {
        private static int errorCount;

        public static int ErrorCount
        {
            get { return Volatile.Read(ref errorCount); }
        }

        /// <summary>Text shown instead of the general start-up error, when set.</summary>
        public static string Message { get; set; }

        public static void IncrementErrorCount()
        {
            Interlocked.Increment(ref errorCount);
        }

        public static void ClearMessage()
        {
            Message = null;
        }
    }
}
