/*
 * Prints rich text through WordPad after the user confirms. If a file was given to the
 * constructor, that file is printed. Otherwise the RichTextBox passed as parameter is saved to a
 * time-stamped RTF file in the temp folder, and that file is printed. WordPad is started with "/p"
 * and waited for, and the temporary file is deleted in a finally block whether printing worked or
 * not.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using torneTec.SetupGen.MasterSetup.Commands.Base;
using torneTec.SetupGen.MasterSetup.Helper.Dialog;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.Logging;
using Path = System.IO.Path;

namespace torneTec.SetupGen.MasterSetup.Commands
{
    /// <summary>
    /// Prints document either from given path or from parameter container inside the command triggered (parameter: richtextbox)
    /// </summary>
    public class PrintCommand : BaseCommand, ICommand
    {
        private string Src { get; set; }

        /// <summary>
        /// Fixed at construction: true when no file name was given, meaning the content is taken
        /// from the parameter on every run.
        /// </summary>
        private bool DynamicContent { get; }

        public PrintCommand(string printFile)
        {
            if (string.IsNullOrEmpty(printFile))
            {
                DynamicContent = true;
            }
            else
            {
                DynamicContent = false;
            }

            this.Src = printFile;
        }

        //#################################################################
        // Button Methods Implementation
        //#################################################################

        public void Execute(object parameter)
        {
            var result = DsModernDialog.ShowMessage(Resources._Are_you_shure_to_print, Resources.Print_command, MessageBoxButton.YesNo, false);

            if (DynamicContent)
            {
                // In dynamic mode Src is cleared on every run, so the branch below writes fresh
                // content instead of reusing the previous run's temp path, whose file has already
                // been deleted.
                Src = string.Empty;
            }

            if (result == MessageBoxResult.Yes)
            {
                const string tempFileName = "_temp_SummaryPrint_torneTec_Setup.rtf";
                // The time stamp makes the file name unique per second, for example
                // "2024-01-31_14-05-09_temp_SummaryPrint_torneTec_Setup.rtf".
                var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                var tempName = timeStamp + tempFileName;
                var tempDir = Path.GetTempPath();
                var fileNameTempPath = Path.Combine(tempDir, tempName);

                // Only dynamic mode reaches this branch, and the parameter must then be a
                // RichTextBox.
                if (string.IsNullOrEmpty(Src))
                {
                    Src = Path.Combine(fileNameTempPath);
                    RichTextBox resultText = (RichTextBox) parameter;
                    // A file left with the same name is made writable and deleted first.
                    // OpenOrCreate does not truncate, so this keeps an older, longer file's tail
                    // out of the new content.
                    if (File.Exists(fileNameTempPath))
                    {
                        File.SetAttributes(fileNameTempPath, FileAttributes.Normal);
                        File.Delete(fileNameTempPath);
                    }

                    using (var fs = File.Open(Src, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
                    {
                        // Selecting all before saving the selection writes the whole document, and
                        // leaves it selected in the control.
                        resultText.SelectAll();
                        resultText.Selection.Save(fs, DataFormats.Rtf);
                        fs.Close();
                    }
                }

                if (!string.IsNullOrEmpty(Src))
                {
                    try
                    {
                        // WordPad is looked up under the folder named by ProgramW6432. If that
                        // variable is unset or wordpad.exe is missing, nothing is printed and
                        // nothing is logged.
                        string envWinFolder = Environment.GetEnvironmentVariable("ProgramW6432");
                        if (envWinFolder != null)
                        {
                            string installPath = Path.Combine(envWinFolder, @"Windows NT\Accessories\wordpad.exe");

                            if (!string.IsNullOrEmpty(installPath))
                            {
                                if (File.Exists(installPath))
                                {
                                    using (Process printJob = new Process())
                                    {
                                        string arg = Src;
                                        // A path with spaces is quoted so WordPad receives it as
                                        // one argument, for example /p "C:\My Files\a.rtf".
                                        if (arg.Contains(" "))
                                        {
                                            arg = "\"" + arg + "\"";
                                        }

                                        printJob.StartInfo.FileName = installPath;
                                        printJob.StartInfo.Arguments = "/p " + arg;
                                        printJob.StartInfo.CreateNoWindow = false;
                                        printJob.Start();
                                        // Blocks the calling thread until WordPad exits, so the
                                        // temp file is not deleted while it is still being
                                        // printed.
                                        printJob.WaitForExit();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged as warnings; the user sees no message.
                        Logger.Instance.LogWarningMessage(
                            $"Could not print document <{Src}>. Reason: <{ex.Message}>");
                    }
                    finally
                    {
                        // Only the generated temp path is deleted; a file given to the constructor
                        // is never removed.
                        if (File.Exists(fileNameTempPath))
                        {
                            File.SetAttributes(fileNameTempPath, FileAttributes.Normal);
                            File.Delete(fileNameTempPath);
                        }
                    }
                }
            }
        }
    }
}
