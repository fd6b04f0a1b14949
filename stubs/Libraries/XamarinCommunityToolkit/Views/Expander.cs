// Stand-in for Xamarin.CommunityToolkit.UI.Views.Expander: a header that, tapped, shows or hides the
// content below it (above it for ExpandDirection.Up). Content is built from ContentTemplate on first
// expansion when no Content is set. The animation settings are kept; the change is shown at once.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum ExpandDirection
    {
        Down,
        Up
    }

    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(ExpandDirection), typeof(Expander), ExpandDirection.Down,
            propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        readonly ContentView contentHolder = new ContentView { IsVisible = false };
        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            headerTap.Tapped += (_, _) => IsExpanded = !IsExpanded;
            Arrange();
            base.Content = layout;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ExpandDirection Direction
        {
            get => (ExpandDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        public uint AnimationLength { get; set; } = 250;

        public uint ExpandAnimationLength { get; set; } = 250;

        public uint CollapseAnimationLength { get; set; } = 250;

        public Easing AnimationEasing { get; set; }

        public Easing ExpandAnimationEasing { get; set; }

        public Easing CollapseAnimationEasing { get; set; }

        // Measures the expander again, e.g. after its content changed size.
        public void ForceUpdateSize() => InvalidateMeasure();

        void OnHeaderChanged(View oldHeader, View newHeader)
        {
            oldHeader?.GestureRecognizers.Remove(headerTap);
            newHeader?.GestureRecognizers.Add(headerTap);
            Arrange();
        }

        // Header first and content below it; for Up the content comes first.
        void Arrange()
        {
            layout.Children.Clear();
            if (Header != null)
                layout.Children.Add(Header);
            layout.Children.Insert(Direction == ExpandDirection.Up ? 0 : layout.Children.Count, contentHolder);
        }

        void UpdateContent()
        {
            if (IsExpanded && Content == null && ContentTemplate != null)
            {
                Content = (View)ContentTemplate.CreateContent();
                return;
            }
            if (contentHolder.Content != Content)
                contentHolder.Content = Content;
            contentHolder.IsVisible = IsExpanded;
        }
    }
}
