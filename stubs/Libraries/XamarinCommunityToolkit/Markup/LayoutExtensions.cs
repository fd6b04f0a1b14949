// Stand-in for Xamarin.CommunityToolkit.Markup: content, children, spacing and definitions of layouts,
// set fluently.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class LayoutExtensions
    {
        public static TLayout Children<TLayout>(this TLayout layout, params View[] children) where TLayout : Layout<View>
        {
            foreach (var child in children)
                layout.Children.Add(child);
            return layout;
        }

        public static TContentView Content<TContentView>(this TContentView contentView, View content) where TContentView : ContentView
        {
            contentView.Content = content;
            return contentView;
        }

        public static TStackLayout Spacing<TStackLayout>(this TStackLayout layout, double spacing) where TStackLayout : StackLayout
        {
            layout.Spacing = spacing;
            return layout;
        }

        public static TGrid RowDefinitions<TGrid>(this TGrid grid, RowDefinitionCollection rows) where TGrid : Grid
        {
            grid.RowDefinitions = rows;
            return grid;
        }

        public static TGrid ColumnDefinitions<TGrid>(this TGrid grid, ColumnDefinitionCollection columns) where TGrid : Grid
        {
            grid.ColumnDefinitions = columns;
            return grid;
        }

        public static TIndicator Color<TIndicator>(this TIndicator indicator, Color color) where TIndicator : ActivityIndicator
        {
            indicator.Color = color;
            return indicator;
        }
    }
}
