// Stand-in for Xamarin.CommunityToolkit.Markup: size, opacity and background setters on visual elements.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class VisualElementExtensions
    {
        public static TElement Height<TElement>(this TElement element, double request) where TElement : VisualElement
        {
            element.HeightRequest = request;
            return element;
        }

        public static TElement Width<TElement>(this TElement element, double request) where TElement : VisualElement
        {
            element.WidthRequest = request;
            return element;
        }

        public static TElement Size<TElement>(this TElement element, double widthRequest, double heightRequest) where TElement : VisualElement
            => element.Width(widthRequest).Height(heightRequest);

        public static TElement Size<TElement>(this TElement element, double sizeRequest) where TElement : VisualElement
            => element.Width(sizeRequest).Height(sizeRequest);

        public static TElement Opacity<TElement>(this TElement element, double opacity) where TElement : VisualElement
        {
            element.Opacity = opacity;
            return element;
        }

        public static TElement BackgroundColor<TElement>(this TElement element, Color color) where TElement : VisualElement
        {
            element.BackgroundColor = color;
            return element;
        }
    }
}
