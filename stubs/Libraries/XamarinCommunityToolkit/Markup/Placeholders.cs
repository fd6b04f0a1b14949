// Stand-in for Xamarin.CommunityToolkit.Markup: names the app's code imports with `using` or
// `using static` and otherwise uses little or nothing of.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class Markup
    {
    }

    public static class XamlHelpers
    {
    }
}

namespace Xamarin.CommunityToolkit.Markup.Internals
{
    public static class InternalsExtensions
    {
        public static TBindable Set<TBindable>(this TBindable bindable, Action<TBindable> action) where TBindable : BindableObject
        {
            action(bindable);
            return bindable;
        }
    }
}
