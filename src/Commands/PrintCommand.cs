/*
 * Prints either a fixed file or the current contents of a RichTextBox by starting WordPad with its
 * print switch. The user is asked first, and nothing happens unless they answer Yes. Dynamic
 * content is saved as RTF to a timestamped file in the temp folder. That file is deleted after
 * WordPad exits or when printing fails. Printing is skipped without a message when WordPad cannot
 * be found.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using torneTec.SetupGen.Logging;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Print setup summary command.
    /// </summary>
    public class PrintCommand : BaseCommand, ICommand
    {
        /// <summary>
        /// Gets the print file.
        /// </summary>
        private string Src { get; set; }

        /// <summary>
        /// Gets a value indicating whether [dynamic content].
        /// </summary>
        private bool DynamicContent { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintCommand"/> class.
        /// </summary>
        /// <param name="printFile">The print file.</param>
        public PrintCommand(string printFile)
        {
            // A null or empty file name at construction means the RichTextBox passed to Execute is
            // printed instead.
            DynamicContent = string.IsNullOrEmpty(printFile);
            Src = printFile;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            var result = DsModernDialog.ShowMessage(Resources._Are_you_shure_to_print, Resources.Print_command,
                System.Windows.MessageBoxButton.YesNo);

            // Clearing Src before each run makes dynamic content be saved again to a new temp file
            // rather than reusing the last one.
            if (DynamicContent)
            {
                Src = string.Empty;
            }

            if (result == MessageBoxResult.Yes)
            {
                // The name has a resolution of one second, so two prints within the same second
                // share a file name.
                var tempFileName = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "_temp_SummaryPrint_torneTec_Setup.rtf";
                var tempPath = Path.GetTempPath();
                var printFile = Path.Combine(tempPath, tempFileName);
                #region Dynamic Content creation
                if (string.IsNullOrEmpty(this.Src))
                {
                    this.Src = Path.Combine(printFile);
                    // In dynamic mode the parameter must be a RichTextBox, or this cast throws.
                    var body = (RichTextBox)parameter;

                    // A leftover file of the same name is removed first, because OpenOrCreate does
                    // not truncate, and older, longer content would otherwise remain after the new
                    // RTF.
                    if (File.Exists(printFile))
                    {
                        File.SetAttributes(printFile, FileAttributes.Normal);
                        File.Delete(printFile);
                    }

                    if (this.Src != null)
                    {
                        using (
                            var fileStream = File.Open(this.Src, FileMode.OpenOrCreate, FileAccess.Write,
                                FileShare.Write))
                        {
                            body.SelectAll();
                            body.Selection.Save(fileStream, DataFormats.Rtf);
                            fileStream.Close();
                        }
                    }
                }

                #endregion

                if (string.IsNullOrEmpty(Src)) //prüfe on ein Name verfübar ist
                {
                    return;
                }

                try
                {
                    // WordPad is looked up under the 64-bit Program Files folder. If the variable
                    // is unset or the executable is missing, nothing is printed and nothing is
                    // logged.
                    var systemSoftwarePath = Environment.GetEnvironmentVariable("ProgramW6432");
                    if (systemSoftwarePath != null)
                    {
                        var wordpadPath = Path.Combine(systemSoftwarePath, "Windows NT", "Accessories", "wordpad.exe");

                        if (!string.IsNullOrEmpty(wordpadPath) && File.Exists(wordpadPath))
                        {
                            var wordpadProcess = new Process();
                            var destPath = this.Src;
                            // Paths with spaces are quoted so that WordPad receives them as one
                            // argument after "/p".
                            if (destPath.Contains(" "))
                            {
                                destPath = "\"" + destPath + "\"";
                            }

                            wordpadProcess.StartInfo.FileName = wordpadPath;
                            wordpadProcess.StartInfo.Arguments = "/p " + destPath;
                            wordpadProcess.StartInfo.CreateNoWindow = false;
                            wordpadProcess.Start();
                            // Waiting for WordPad to exit keeps the temp file in place until
                            // printing is done, before the finally block deletes it.
                            wordpadProcess.WaitForExit();
                            wordpadProcess.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogWarningMessage("Could not print document <" + Src + ">. Reason: <" + ex.Message + ">");
                }
                finally
                {
                    // Only the temp file is deleted; a fixed print file given to the constructor
                    // is never touched.
                    if (File.Exists(printFile))
                    {
                        File.SetAttributes(printFile, FileAttributes.Normal);
                        File.Delete(printFile);
                    }
                }
            }
        }
    }
}
