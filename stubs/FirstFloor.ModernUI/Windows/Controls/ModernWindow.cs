// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A window whose template holds a title bar with title links and window buttons, a back button, a menu
    /// and the page of <see cref="ContentSource"/> under the window's own content.
    /// </summary>
    public class ModernWindow : DpiAwareWindow
    {
        public static readonly DependencyProperty ContentSourceProperty = DependencyProperty.Register(nameof(ContentSource),
            typeof(Uri), typeof(ModernWindow), new PropertyMetadata(OnContentSourceChanged));

        public static readonly DependencyProperty MenuLinkGroupsProperty = DependencyProperty.Register(nameof(MenuLinkGroups),
            typeof(LinkGroupCollection), typeof(ModernWindow));

        public static readonly DependencyProperty TitleLinksProperty = DependencyProperty.Register(nameof(TitleLinks),
            typeof(LinkCollection), typeof(ModernWindow));

        private readonly ContentNavigator navigator = new ContentNavigator();

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            SetCurrentValue(MenuLinkGroupsProperty, new LinkGroupCollection());
            SetCurrentValue(TitleLinksProperty, new LinkCollection());
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
            // The title links navigate the content.
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (s, e) => ContentSource = e.Parameter as Uri));
        }

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        public LinkGroupCollection MenuLinkGroups
        {
            get { return (LinkGroupCollection)GetValue(MenuLinkGroupsProperty); }
            set { SetValue(MenuLinkGroupsProperty, value); }
        }

        public LinkCollection TitleLinks
        {
            get { return (LinkCollection)GetValue(TitleLinksProperty); }
            set { SetValue(TitleLinksProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            navigator.SetHost(GetTemplateChild("PART_Frame") as ContentControl, () => ContentSource);
        }

        private static void OnContentSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ModernWindow)o).navigator.Navigate((Uri)e.NewValue);
        }
    }
}
