namespace BraraRen.Mobile.Core.Extensions;

public static class FormattedStringExtensions
{
    /// <summary>
    /// Converts text with markdown format (between * for semibold and _ for italic) to a formatted text for a Form's label
    /// </summary>
    public static FormattedString ToFormattedStringFromMarkdownString(this string text, int fontSize)
    {
        var formattedString = new FormattedString();

        // Both markers split the same way, so an even index is always plain text and an odd index
        // is text that sat between two markers.
        var fragments = text.Split(new[] {"*", "_"}, StringSplitOptions.None);

        for (var i = 0; i < fragments.Length; i++)
        {
            var fragment = fragments[i];

            // An even index is plain text, and so is an odd fragment that matches neither marker
            // pair, such as "*x_". An unclosed marker still flips every later fragment to an odd
            // index, so in "a*b" "b" is checked against the pairs and comes out plain.
            if (i % 2 == 0 || !text.Contains("*" + fragment + "*") && !text.Contains("_" + fragment + "_"))
            {
                formattedString.Spans.Add(new Span
                {
                    Text = fragment,
                    FontFamily = "Regular",
                    FontSize = fontSize,
                });
                continue;
            }

            // The style is taken from whichever marker pair wraps this text anywhere in the
            // string, so the same words under both markers always come out semibold.
            if (text.Contains("*" + fragment + "*"))
            {
                formattedString.Spans.Add(new Span
                {
                    Text = fragment,
                    FontFamily = "Semibold",
                    FontSize = fontSize,
                });
            }
            else
            {
                formattedString.Spans.Add(new Span
                {
                    Text = fragment,
                    FontAttributes = FontAttributes.Italic,
                    FontSize = fontSize,
                });
            }
        }

        return formattedString;
    }
}
