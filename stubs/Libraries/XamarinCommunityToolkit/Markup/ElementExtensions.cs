// Stand-in for Xamarin.CommunityToolkit.Markup: padding, font and text colour setters on elements.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class ElementExtensions
    {
        public static TPaddingElement Padding<TPaddingElement>(this TPaddingElement element, Thickness padding)
            where TPaddingElement : Element, IPaddingElement
        {
            element.SetValue(Layout.PaddingProperty, padding);
            return element;
        }

        public static TPaddingElement Padding<TPaddingElement>(this TPaddingElement element, double uniformSize)
            where TPaddingElement : Element, IPaddingElement
            => element.Padding(new Thickness(uniformSize));

        public static TPaddingElement Padding<TPaddingElement>(this TPaddingElement element, double horizontalSize, double verticalSize)
            where TPaddingElement : Element, IPaddingElement
            => element.Padding(new Thickness(horizontalSize, verticalSize));

        public static TPaddingElement Paddings<TPaddingElement>(this TPaddingElement element,
            double left = 0, double top = 0, double right = 0, double bottom = 0)
            where TPaddingElement : Element, IPaddingElement
            => element.Padding(new Thickness(left, top, right, bottom));

        // style and weight are the callers' other names for the family: the app's fonts are
        // families named by weight ("Regular", "Semibold", "Bold").
        public static TFontElement Font<TFontElement>(this TFontElement element,
            string family = null, double? size = null, bool? bold = null, bool? italic = null,
            string style = null, string weight = null)
            where TFontElement : Element, IFontElement
        {
            family ??= style ?? weight;
            if (family != null)
                element.SetValue(Label.FontFamilyProperty, family);
            if (size.HasValue)
                element.SetValue(Label.FontSizeProperty, size.Value);
            if (bold.HasValue || italic.HasValue)
            {
                var attributes = FontAttributes.None;
                if (bold == true) attributes |= FontAttributes.Bold;
                if (italic == true) attributes |= FontAttributes.Italic;
                element.SetValue(Label.FontAttributesProperty, attributes);
            }
            return element;
        }

        public static TFontElement FontSize<TFontElement>(this TFontElement element, double size)
            where TFontElement : Element, IFontElement
        {
            element.SetValue(Label.FontSizeProperty, size);
            return element;
        }

        public static TFontElement FontFamily<TFontElement>(this TFontElement element, string fontName)
            where TFontElement : Element, IFontElement
        {
            element.SetValue(Label.FontFamilyProperty, fontName);
            return element;
        }

        // Sets the element type's TextColorProperty (Label, Button, Span, Entry, ... and app controls).
        public static TElement TextColor<TElement>(this TElement element, Color textColor) where TElement : Element
        {
            // The property is found by reflection when the code runs, so a type without a public
            // static TextColorProperty compiles and then throws ArgumentException. The toolkit's
            // method only accepts ITextElement types and sets the shared TextElement property.
            // FlattenHierarchy lets a subclass of Label find Label.TextColorProperty.
            var field = element.GetType().GetField("TextColorProperty",
                BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field?.GetValue(null) is not BindableProperty property)
                throw new ArgumentException($"{element.GetType()} has no TextColor property.");
            element.SetValue(property, textColor);
            return element;
        }
    }
}
