// Stand-in for Xamarin.CommunityToolkit.Markup: a typed Xamarin.Forms Style built from setters.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public class Style<T> where T : BindableObject
    {
        public static implicit operator Style(Style<T> style) => style?.FormsStyle;

        public Style FormsStyle { get; }

        public Style(params (BindableProperty Property, object Value)[] setters)
        {
            FormsStyle = new Style(typeof(T));
            foreach (var (property, value) in setters)
                FormsStyle.Setters.Add(property, value);
        }

        public Style<T> ApplyToDerivedTypes(bool value)
        {
            FormsStyle.ApplyToDerivedTypes = value;
            return this;
        }

        public Style<T> BasedOn(Style value)
        {
            FormsStyle.BasedOn = value;
            return this;
        }
    }
}
