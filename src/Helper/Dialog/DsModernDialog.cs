using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FirstFloor.ModernUI.Windows.Controls;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;

namespace torneTec.SetupGen.MasterSetup.Helper.Dialog
{
    /// <summary>
    /// The setup's modal messages. Until <see cref="Visible"/> is set (command line parsed, run not
    /// unattended) no dialog is shown and every ShowMessage returns None.
    /// </summary>
    public class DsModernDialog : ModernDialog
    {
        private static readonly List<DsModernDialog> OpenDialogs = new List<DsModernDialog>();

        private readonly Button messageButton = new Button { Visibility = Visibility.Collapsed, Focusable = false };
        private Func<bool> validate;

        #region static properties

        public static bool Visible { get; set; }

        /// <summary>
        /// The dialog opened last and still open, or null.
        /// </summary>
        public static DsModernDialog Dialog => OpenDialogs.LastOrDefault();

        /// <summary>
        /// The message button in the button row of <see cref="Dialog"/> (collapsed until used), or null.
        /// </summary>
        public static Button BtnMessage => Dialog?.messageButton;

        /// <summary>
        /// Which button of the next dialogs Enter presses.
        /// </summary>
        public static MessageBoxDefaultButton DefaultButton { get; set; } = MessageBoxDefaultButton.Button1;

        /// <summary>
        /// The button clicked in the last dialog; None is set when it opens, and a caller closing it
        /// may set its own value first.
        /// </summary>
        public static MessageBoxResult ExecuteResult { get; set; }

        #endregion

        /// <summary>
        /// The open dialog with this title, or null.
        /// </summary>
        public static DsModernDialog SearchDialog(string title)
        {
            return OpenDialogs.LastOrDefault(d => d.Title == title);
        }

        #region ShowMessage

        public static MessageBoxResult ShowMessage(string text, string title)
        {
            return ShowMessage(text, title, MessageBoxButton.OK);
        }

        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button)
        {
            return ShowMessage(text, title, button, false);
        }

        /// <param name="resizable">True opens a large dialog that can be resized; false sizes it to the text.</param>
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, bool resizable)
        {
            return Show(Text(text), title, button, resizable, null, null);
        }

        /// <summary>
        /// The text followed by the log path as a link that shows the log file in the explorer.
        /// </summary>
        public static MessageBoxResult ShowMessage(string text, string logPath, string title, MessageBoxButton button)
        {
            var panel = new StackPanel();
            panel.Children.Add(Text(text));
            var link = new Hyperlink(new Run(logPath));
            link.Click += (s, e) => Process.Start("explorer.exe", "/select,\"" + logPath + "\"");
            panel.Children.Add(new TextBlock(link) { Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap });
            return Show(panel, title, button, false, null, null);
        }

        /// <summary>
        /// The RTF document in a read-only RichTextBox.
        /// </summary>
        public static MessageBoxResult ShowMessage(FileInfo rtfFile, string title, MessageBoxButton button, bool resizable)
        {
            var box = new RichTextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            using (FileStream stream = rtfFile.OpenRead())
            {
                new TextRange(box.Document.ContentStart, box.Document.ContentEnd).Load(stream, DataFormats.Rtf);
            }
            return Show(box, title, button, resizable, null, null);
        }

        public static MessageBoxResult ShowMessage(object content, string title, MessageBoxButton button, bool resizable)
        {
            return Show(content, title, button, resizable, null, null);
        }

        /// <summary>
        /// OK or Yes closes the dialog only once <paramref name="validate"/> returns true; it may explain
        /// a false through <see cref="BtnMessage"/>.
        /// </summary>
        public static MessageBoxResult ShowMessage(object content, string title, MessageBoxButton button, Func<bool> validate)
        {
            return Show(content, title, button, false, validate, null);
        }

        public static MessageBoxResult ShowMessageScrollable(string text, string title)
        {
            var viewer = new ScrollViewer { Content = Text(text), MaxHeight = 400, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            return Show(viewer, title, MessageBoxButton.OK, false, null, null);
        }

        #endregion

        /// <summary>
        /// Shows a dialog modally and returns the clicked button (None when closed otherwise or not visible).
        /// </summary>
        internal static MessageBoxResult Show(object content, string title, MessageBoxButton button, bool resizable,
            Func<bool> validate, Action<DsModernDialog> prepare)
        {
            if (!Visible)
            {
                return MessageBoxResult.None;
            }

            var dialog = new DsModernDialog { Title = title, Content = content, validate = validate };
            if (resizable)
            {
                dialog.ResizeMode = ResizeMode.CanResize;
                dialog.SizeToContent = SizeToContent.Manual;
                dialog.MaxWidth = double.PositiveInfinity;
                dialog.Width = 800;
                dialog.Height = 600;
            }

            Button[] buttons = dialog.ButtonsOf(button);
            int defaultIndex = (int)DefaultButton / (int)MessageBoxDefaultButton.Button2;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].IsDefault = i == defaultIndex;
            }
            dialog.Buttons = new[] { dialog.messageButton }.Concat(buttons).ToList();
            prepare?.Invoke(dialog);

            ExecuteResult = MessageBoxResult.None;
            OpenDialogs.Add(dialog);
            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                OpenDialogs.Remove(dialog);
            }

            if (dialog.MessageBoxResult != MessageBoxResult.None)
            {
                ExecuteResult = dialog.MessageBoxResult;
            }
            return dialog.MessageBoxResult;
        }

        /// <summary>
        /// Keeps the dialog open while OK or Yes was clicked and the validation fails.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (validate != null && (MessageBoxResult == MessageBoxResult.OK || MessageBoxResult == MessageBoxResult.Yes) && !validate())
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private static TextBlock Text(string text)
        {
            return new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap };
        }
    }
}
