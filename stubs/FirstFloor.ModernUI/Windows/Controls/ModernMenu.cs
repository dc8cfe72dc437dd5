// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// Shows link groups; a clicked link becomes the <see cref="SelectedSource"/>, which the window template
    /// binds to its content source.
    /// </summary>
    public class ModernMenu : Control
    {
        public static readonly DependencyProperty LinkGroupsProperty = DependencyProperty.Register(nameof(LinkGroups),
            typeof(LinkGroupCollection), typeof(ModernMenu));

        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register(nameof(SelectedSource),
            typeof(Uri), typeof(ModernMenu));

        static ModernMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernMenu), new FrameworkPropertyMetadata(typeof(ModernMenu)));
        }

        public ModernMenu()
        {
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (s, e) => SelectedSource = e.Parameter as Uri));
        }

        public LinkGroupCollection LinkGroups
        {
            get { return (LinkGroupCollection)GetValue(LinkGroupsProperty); }
            set { SetValue(LinkGroupsProperty, value); }
        }

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }
    }
}
