// Stand-in for the ModernUI library, written from the program's calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A named navigation target.
    /// </summary>
    public class Link : INotifyPropertyChanged
    {
        private string displayName;
        private Uri source;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; OnPropertyChanged(nameof(DisplayName)); }
        }

        public Uri Source
        {
            get { return source; }
            set { source = value; OnPropertyChanged(nameof(Source)); }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }

    /// <summary>
    /// A named group of links, shown by the <see cref="Windows.Controls.ModernMenu"/>.
    /// </summary>
    public class LinkGroup
    {
        public string DisplayName { get; set; }

        public LinkCollection Links { get; } = new LinkCollection();
    }

    public class LinkGroupCollection : ObservableCollection<LinkGroup>
    {
    }
}
