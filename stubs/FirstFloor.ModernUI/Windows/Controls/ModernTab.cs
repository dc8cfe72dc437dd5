// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A list of links beside the page of the selected link's source.
    /// </summary>
    public class ModernTab : Control
    {
        public static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register(nameof(SelectedSource),
            typeof(Uri), typeof(ModernTab), new PropertyMetadata(OnSelectedSourceChanged));

        private readonly ContentNavigator navigator = new ContentNavigator();
        private ListBox linkList;
        private bool selectingLink;

        static ModernTab()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernTab), new FrameworkPropertyMetadata(typeof(ModernTab)));
        }

        public ModernTab()
        {
            // The list updates its items first, so the selection follows afterwards.
            Links.CollectionChanged += (s, e) => Dispatcher.BeginInvoke(new Action(SelectLink));
        }

        public event EventHandler<SourceEventArgs> SelectedSourceChanged;

        public LinkCollection Links { get; } = new LinkCollection();

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (linkList != null)
            {
                linkList.SelectionChanged -= OnLinkListSelectionChanged;
            }
            linkList = GetTemplateChild("PART_LinkList") as ListBox;
            if (linkList != null)
            {
                linkList.ItemsSource = Links;
                linkList.SelectionChanged += OnLinkListSelectionChanged;
                SelectLink();
            }
            navigator.SetHost(GetTemplateChild("PART_Frame") as ContentControl, () => SelectedSource);
        }

        private void OnLinkListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var link = linkList.SelectedItem as Link;
            if (!selectingLink && link != null)
            {
                SelectedSource = link.Source;
            }
        }

        private void SelectLink()
        {
            if (linkList != null)
            {
                selectingLink = true;
                linkList.SelectedItem = Links.FirstOrDefault(l => l.Source == SelectedSource);
                selectingLink = false;
            }
        }

        private static void OnSelectedSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // As in the library, the change is reported before the page is shown; a handler that
            // chose another source has navigated there already.
            var tab = (ModernTab)o;
            tab.SelectLink();
            tab.SelectedSourceChanged?.Invoke(tab, new SourceEventArgs());
            if (tab.SelectedSource == (Uri)e.NewValue)
            {
                tab.navigator.Navigate((Uri)e.NewValue);
            }
        }
    }
}
