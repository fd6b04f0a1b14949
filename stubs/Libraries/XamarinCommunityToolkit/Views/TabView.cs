// Stand-in for Xamarin.CommunityToolkit.UI.Views.TabView: a strip of tabs (TabViewItem, tapped to
// select) above or below the selected tab's Content. A BaseLazyView content is loaded when its tab is
// first shown. Tab transitions are not animated.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabView)b).UpdateSelection());

        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top,
            propertyChanged: (b, o, n) => ((TabView)b).Arrange());

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        readonly StackLayout tabStrip = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ContentView contentHolder = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };

        public TabView()
        {
            TabItems.CollectionChanged += OnTabItemsChanged;
            Arrange();
            base.Content = layout;
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        /// <summary>
        /// Nothing here reads this flag, so tabs switch at once whether it is true or false, unlike
        /// the library's TabView, which animates the change of tab when it is true.
        /// </summary>
        public bool IsTabTransitionEnabled { get; set; } = true;

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (TabViewItem item in e.OldItems)
                {
                    item.TabView = null;
                    tabStrip.Children.Remove(item);
                }
            if (e.NewItems != null)
                foreach (TabViewItem item in e.NewItems)
                {
                    item.TabView = this;
                    tabStrip.Children.Insert(TabItems.IndexOf(item), item);
                }
            if (e.Action == NotifyCollectionChangedAction.Reset)
                tabStrip.Children.Clear();
            UpdateSelection();
        }

        internal void Select(TabViewItem item) => SelectedIndex = TabItems.IndexOf(item);

        void Arrange()
        {
            layout.Children.Clear();
            layout.Children.Add(contentHolder);
            layout.Children.Insert(TabStripPlacement == TabStripPlacement.Top ? 0 : 1, tabStrip);
        }

        // Marks the selected item and shows its Content.
        void UpdateSelection()
        {
            for (var i = 0; i < TabItems.Count; i++)
                TabItems[i].IsSelected = i == SelectedIndex;
            UpdateContent();
        }

        internal void UpdateContent()
        {
            var content = SelectedIndex >= 0 && SelectedIndex < TabItems.Count ? TabItems[SelectedIndex].Content : null;
            contentHolder.Content = content;
            if (content is BaseLazyView lazyView && !lazyView.IsLoaded)
                _ = lazyView.LoadViewAsync();
        }
    }

    // A tab of a TabView: its header shows Text in the selected or unselected colour, font and size,
    // and a tap selects it.
    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem),
            propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateHeader());

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem),
            propertyChanged: (b, o, n) => ((TabViewItem)b).OnContentChanged());

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false,
            propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateHeader());

        public static readonly BindableProperty TextColorProperty = CreateStyle(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TextColorSelectedProperty = CreateStyle(nameof(TextColorSelected), typeof(Color), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = CreateStyle(nameof(FontFamily), typeof(string), null);
        public static readonly BindableProperty FontFamilySelectedProperty = CreateStyle(nameof(FontFamilySelected), typeof(string), null);
        public static readonly BindableProperty FontSizeProperty = CreateStyle(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontSizeSelectedProperty = CreateStyle(nameof(FontSizeSelected), typeof(double), 14d);

        static BindableProperty CreateStyle(string name, System.Type type, object defaultValue)
            => BindableProperty.Create(name, type, typeof(TabViewItem), defaultValue, propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateHeader());

        readonly Label header = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            Padding = new Thickness(12, 10)
        };

        public TabViewItem()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TabView?.Select(this)) });
            base.Content = header;
            UpdateHeader();
        }

        internal TabView TabView { get; set; }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color TextColorSelected
        {
            get => (Color)GetValue(TextColorSelectedProperty);
            set => SetValue(TextColorSelectedProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public string FontFamilySelected
        {
            get => (string)GetValue(FontFamilySelectedProperty);
            set => SetValue(FontFamilySelectedProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double FontSizeSelected
        {
            get => (double)GetValue(FontSizeSelectedProperty);
            set => SetValue(FontSizeSelectedProperty, value);
        }

        void OnContentChanged()
        {
            if (IsSelected)
                TabView?.UpdateContent();
        }

        void UpdateHeader()
        {
            header.Text = Text;
            header.TextColor = IsSelected ? TextColorSelected : TextColor;
            header.FontFamily = IsSelected ? FontFamilySelected ?? FontFamily : FontFamily;
            header.FontSize = IsSelected ? FontSizeSelected : FontSize;
        }
    }
}
