// Stand-in for Xamarin.CommunityToolkit.Markup: layout options and margins of views. Left/Right live
// in the LeftToRight and RightToLeft namespaces; the app also calls them with neither imported.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ViewExtensions
    {
        public static TView Start<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.Start);

        public static TView CenterHorizontal<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.Center);

        public static TView End<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.End);

        public static TView FillHorizontal<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.Fill);

        public static TView FillExpandHorizontal<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.FillAndExpand);

        public static TView Top<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.Start);

        public static TView Bottom<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.End);

        public static TView CenterVertical<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.Center);

        public static TView FillVertical<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.Fill);

        public static TView CenterExpandVertical<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.CenterAndExpand);

        public static TView FillExpandVertical<TView>(this TView view) where TView : View
            => view.Vertical(LayoutOptions.FillAndExpand);

        public static TView Center<TView>(this TView view) where TView : View
            => view.CenterHorizontal().CenterVertical();

        public static TView Fill<TView>(this TView view) where TView : View
            => view.FillHorizontal().FillVertical();

        public static TView FillExpand<TView>(this TView view) where TView : View
            => view.FillExpandHorizontal().FillExpandVertical();

        // Left and Right for a flow direction, left-to-right unless told otherwise. Having a parameter
        // (with a default) makes C# pick the LeftToRight or RightToLeft ones when a file imports either.
        public static TView Left<TView>(this TView view, FlowDirection flowDirection = FlowDirection.LeftToRight) where TView : View
            => view.Horizontal(flowDirection == FlowDirection.RightToLeft ? LayoutOptions.End : LayoutOptions.Start);

        public static TView Right<TView>(this TView view, FlowDirection flowDirection = FlowDirection.LeftToRight) where TView : View
            => view.Horizontal(flowDirection == FlowDirection.RightToLeft ? LayoutOptions.Start : LayoutOptions.End);

        public static TView Margin<TView>(this TView view, Thickness margin) where TView : View
        {
            view.Margin = margin;
            return view;
        }

        public static TView Margin<TView>(this TView view, double uniformSize) where TView : View
            => view.Margin(new Thickness(uniformSize));

        public static TView Margin<TView>(this TView view, double horizontal, double vertical = 0) where TView : View
            => view.Margin(new Thickness(horizontal, vertical));

        public static TView Margins<TView>(this TView view, double left = 0, double top = 0, double right = 0, double bottom = 0)
            where TView : View
            => view.Margin(new Thickness(left, top, right, bottom));

        internal static TView Horizontal<TView>(this TView view, LayoutOptions options) where TView : View
        {
            view.HorizontalOptions = options;
            return view;
        }

        internal static TView Vertical<TView>(this TView view, LayoutOptions options) where TView : View
        {
            view.VerticalOptions = options;
            return view;
        }
    }
}

namespace Xamarin.CommunityToolkit.Markup.LeftToRight
{
    public static class ViewExtensions
    {
        public static TView Left<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.Start);

        public static TView Right<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.End);

        public static TView LeftExpand<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.StartAndExpand);
    }
}

namespace Xamarin.CommunityToolkit.Markup.RightToLeft
{
    public static class ViewExtensions
    {
        public static TView Left<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.End);

        public static TView Right<TView>(this TView view) where TView : View
            => view.Horizontal(LayoutOptions.Start);
    }
}
