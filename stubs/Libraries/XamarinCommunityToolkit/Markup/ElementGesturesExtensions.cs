// Stand-in for Xamarin.CommunityToolkit.Markup: tap gestures added to elements.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ElementGesturesExtensions
    {
        // Adds a tap gesture whose Command is bound to commandPath (on commandSource, else the
        // BindingContext) and, when parameterPath is given, whose CommandParameter is bound too.
        public static TGestureElement BindTapGesture<TGestureElement>(this TGestureElement element,
            string commandPath, object commandSource = null, string parameterPath = null, object parameterSource = null)
            where TGestureElement : Element, IGestureRecognizers
        {
            var gesture = new TapGestureRecognizer();
            gesture.BindCommand(commandPath, commandSource, parameterPath, parameterSource);
            element.GestureRecognizers.Add(gesture);
            return element;
        }

        // The command source passed under the name "source".
        public static TGestureElement BindTapGesture<TGestureElement>(this TGestureElement element, string commandPath, object source)
            where TGestureElement : Element, IGestureRecognizers
            => element.BindTapGesture(commandPath, commandSource: source);

        public static TGestureElement TapGesture<TGestureElement>(this TGestureElement element, Action<TapGestureRecognizer> init)
            where TGestureElement : Element, IGestureRecognizers
        {
            var gesture = new TapGestureRecognizer();
            init?.Invoke(gesture);
            element.GestureRecognizers.Add(gesture);
            return element;
        }
    }
}
