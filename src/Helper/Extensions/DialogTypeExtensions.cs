using System.IO;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

namespace torneTec.SetupGen.MasterSetup.Helper.Extensions
{
    /// <summary>
    /// The common file and folder dialogs, started at the given file or folder.
    /// </summary>
    public static class DialogTypeExtensions
    {
        /// <summary>
        /// Asks for a file to save, suggesting <paramref name="fileInfo"/> (may be null); null when cancelled.
        /// </summary>
        public static FileInfo OpenSaveFileDialog(this FileInfo fileInfo, string filter)
        {
            var dialog = new SaveFileDialog { Filter = filter, OverwritePrompt = true };
            if (fileInfo != null)
            {
                dialog.InitialDirectory = fileInfo.DirectoryName;
                dialog.FileName = fileInfo.Name;
            }
            return dialog.ShowDialog() == true ? new FileInfo(dialog.FileName) : null;
        }

        /// <summary>
        /// Asks for one or more existing files, starting in <paramref name="fileInfo"/> if it is a folder,
        /// else in its folder; null when cancelled.
        /// </summary>
        public static string[] OpenFileDialogMultiselect(this FileInfo fileInfo, string filter)
        {
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = true,
                InitialDirectory = Directory.Exists(fileInfo.FullName) ? fileInfo.FullName : fileInfo.DirectoryName
            };
            return dialog.ShowDialog() == true ? dialog.FileNames : null;
        }

        /// <summary>
        /// Asks for a folder, starting at <paramref name="directoryInfo"/>; false when cancelled.
        /// </summary>
        public static bool OpenFolderDialog(this DirectoryInfo directoryInfo, out string path, bool showNewFolderButton)
        {
            using (var dialog = new Forms.FolderBrowserDialog { SelectedPath = directoryInfo.FullName, ShowNewFolderButton = showNewFolderButton })
            {
                bool chosen = dialog.ShowDialog() == Forms.DialogResult.OK;
                path = chosen ? dialog.SelectedPath : directoryInfo.FullName;
                return chosen;
            }
        }
    }
}
