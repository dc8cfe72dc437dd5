using System;
using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Helper.Errors;
using torneTec.SetupGen.MasterSetup.Helper.LogFiles;

namespace torneTec.SetupGen.MasterSetup.Helper.Exceptions
{
    public static class MsExceptions
    {
        /// <summary>
        /// AppDomain handler: logs the exception (to the fallback log while the Logger has no
        /// file) and counts an error.
        /// </summary>
        public static void HandleUnknownException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            string text = "Unhandled exception: " + (ex != null ? Logger.Instance.GetFullStackTrace(ex) : Convert.ToString(e.ExceptionObject));
            if (Logger.Instance.LogFile != null)
            {
                Logger.Instance.LogErrorMessage(text);
            }
            else
            {
                FallBackLogger.LogPlainText(text);
            }
            DsErrorState.IncrementErrorCount();
        }
    }
}
