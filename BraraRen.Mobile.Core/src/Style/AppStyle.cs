/*
 * Builds a typed Style, turning each property-value pair into a setter.
 */
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Style;

public static class AppStyle
{
    public static Style<T> Create<T>(Dictionary<BindableProperty, object> components) where T : Element
        => new Style<T>(components.Select(kvp => (kvp.Key, kvp.Value)).ToArray());
}
