// Stand-in for the ModernUI library, written from the program's calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A modal window showing its content above a row of buttons; a button stores its result and closes.
    /// </summary>
    public class ModernDialog : DpiAwareWindow
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(nameof(Buttons),
            typeof(IEnumerable<Button>), typeof(ModernDialog));

        static ModernDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernDialog), new FrameworkPropertyMetadata(typeof(ModernDialog)));
        }

        public ModernDialog()
        {
            OkButton = CreateButton("OK", MessageBoxResult.OK, true, false);
            CancelButton = CreateButton("Cancel", MessageBoxResult.Cancel, false, true);
            YesButton = CreateButton("Yes", MessageBoxResult.Yes, true, false);
            NoButton = CreateButton("No", MessageBoxResult.No, false, true);

            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            MaxWidth = 640;
            ShowInTaskbar = false;
            // A hidden main window cannot own the dialog.
            Window main = Application.Current?.MainWindow;
            if (main != null && main != this && main.IsVisible)
            {
                Owner = main;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public Button OkButton { get; private set; }

        public Button CancelButton { get; private set; }

        public Button YesButton { get; private set; }

        public Button NoButton { get; private set; }

        /// <summary>
        /// The result of the clicked button; None when the dialog was closed otherwise.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; private set; }

        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button)
        {
            var dialog = new ModernDialog
            {
                Title = title,
                Content = new BBCodeBlock { BBCode = text, TextWrapping = TextWrapping.Wrap }
            };
            dialog.Buttons = dialog.ButtonsOf(button);
            dialog.ShowDialog();
            return dialog.MessageBoxResult;
        }

        /// <summary>
        /// A cancelled close forgets the clicked button.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                MessageBoxResult = MessageBoxResult.None;
            }
        }

        protected Button[] ButtonsOf(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    return new[] { OkButton, CancelButton };
                case MessageBoxButton.YesNo:
                    return new[] { YesButton, NoButton };
                default:
                    return new[] { OkButton };
            }
        }

        private Button CreateButton(string caption, MessageBoxResult result, bool isDefault, bool isCancel)
        {
            var button = new Button { Content = caption, IsDefault = isDefault, IsCancel = isCancel, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                MessageBoxResult = result;
                Close();
            };
            return button;
        }
    }
}
