using System.Windows;

namespace torneTec.SetupGen.MasterSetup.Helper.Dialog
{
    /// <summary>
    /// The question at start whether to quit for a pending reboot (OK) or to go on without it.
    /// </summary>
    public static class DsPendingRebootDialog
    {
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, bool resizable)
        {
            return DsModernDialog.Show(new System.Windows.Controls.TextBlock { Text = text, TextWrapping = TextWrapping.Wrap },
                title, button, resizable, null, dialog =>
                {
                    dialog.OkButton.Content = "Quit setup";
                    dialog.CancelButton.Content = "Continue";
                });
        }
    }
}
