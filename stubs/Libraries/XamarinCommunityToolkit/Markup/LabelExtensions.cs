// Stand-in for Xamarin.CommunityToolkit.Markup: text alignment and text setters of labels. TextLeft and
// TextRight live in the LeftToRight and RightToLeft namespaces; the app also calls them with neither
// imported.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class LabelExtensions
    {
        public static TLabel TextCenterHorizontal<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.Center);

        // TextLeft and TextRight for a flow direction, left-to-right unless told otherwise. Having a
        // parameter (with a default) makes C# pick the LeftToRight or RightToLeft ones when a file imports either.
        public static TLabel TextLeft<TLabel>(this TLabel label, FlowDirection flowDirection = FlowDirection.LeftToRight) where TLabel : Label
            => label.TextHorizontal(flowDirection == FlowDirection.RightToLeft ? TextAlignment.End : TextAlignment.Start);

        public static TLabel TextRight<TLabel>(this TLabel label, FlowDirection flowDirection = FlowDirection.LeftToRight) where TLabel : Label
            => label.TextHorizontal(flowDirection == FlowDirection.RightToLeft ? TextAlignment.Start : TextAlignment.End);

        public static TLabel TextEnd<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.End);

        public static TLabel TextTop<TLabel>(this TLabel label) where TLabel : Label
            => label.TextVertical(TextAlignment.Start);

        public static TLabel TextCenterVertical<TLabel>(this TLabel label) where TLabel : Label
            => label.TextVertical(TextAlignment.Center);

        public static TLabel TextBottom<TLabel>(this TLabel label) where TLabel : Label
            => label.TextVertical(TextAlignment.End);

        public static TLabel TextCenter<TLabel>(this TLabel label) where TLabel : Label
            => label.TextCenterHorizontal().TextCenterVertical();

        public static TLabel FormattedText<TLabel>(this TLabel label, params Span[] spans) where TLabel : Label
        {
            var text = new FormattedString();
            foreach (var span in spans)
                text.Spans.Add(span);
            label.FormattedText = text;
            return label;
        }

        public static TLabel LineBreakMode<TLabel>(this TLabel label, LineBreakMode mode) where TLabel : Label
        {
            label.LineBreakMode = mode;
            return label;
        }

        public static TLabel TextDecorations<TLabel>(this TLabel label, TextDecorations decorations) where TLabel : Label
        {
            label.TextDecorations = decorations;
            return label;
        }

        internal static TLabel TextHorizontal<TLabel>(this TLabel label, TextAlignment alignment) where TLabel : Label
        {
            label.HorizontalTextAlignment = alignment;
            return label;
        }

        internal static TLabel TextVertical<TLabel>(this TLabel label, TextAlignment alignment) where TLabel : Label
        {
            label.VerticalTextAlignment = alignment;
            return label;
        }
    }
}

namespace Xamarin.CommunityToolkit.Markup.LeftToRight
{
    public static class LabelExtensions
    {
        public static TLabel TextLeft<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.Start);

        public static TLabel TextRight<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.End);
    }
}

namespace Xamarin.CommunityToolkit.Markup.RightToLeft
{
    public static class LabelExtensions
    {
        public static TLabel TextLeft<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.End);

        public static TLabel TextRight<TLabel>(this TLabel label) where TLabel : Label
            => label.TextHorizontal(TextAlignment.Start);
    }
}
