/*
 * String and value helpers: splitting camel case into words, building hyphenated lower-case slugs,
 * formatting as US dollars with optional trimming of whole cents, and fluent helpers that run an
 * action or add the value to a list and then hand the value back for chaining.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class MiscExtensions
{
    public static string ToHumanString(this string s)
    {
        var result = new StringBuilder();

        char? previousChar = null;
        foreach (var currentChar in s)
        {
            // A space goes in only when an upper-case letter follows a non-upper-case one, so
            // "OrderId" becomes "Order Id" while "HTMLPage" stays unsplit. The first character
            // never gets a space.
            if (previousChar.HasValue && char.IsUpper(currentChar) && !char.IsUpper(previousChar.Value))
                result.Append(" ");
            result.Append(currentChar);
            previousChar = currentChar;
        }
        return result.ToString();
    }
        
    /// <summary>
    /// Returns the item so it can be added to the list and used in the same expression.
    /// </summary>
    public static T AddTo<T>(this T item, List<T> addTo)
    {
        addTo.Add(item);
        return item;
    }
        
    public static string? GetSluggedString(this string? text)
    {
        if (text == null)
        {
            return null;
        }

        StringBuilder sb = new();
        foreach (var ch in text)
        {
            // A hyphen goes before every upper-case letter except a leading one, so "OrderStatus"
            // becomes "order-status" and "ID" becomes "i-d".
            if (char.IsUpper(ch) && sb.Length > 0)
            {
                sb.Append('-');
            }
            sb.Append(char.ToLower(ch));
        }

        return sb.ToString();
    }

    /// <summary>
    /// The en-US culture fixes the dollar sign and separators whatever the device culture is, so
    /// 1234.5 becomes "$1,234.50".
    /// </summary>
    public static string ToDollarCurrencyString(this decimal value) => value.ToString("C2", new CultureInfo("en-US"));
    public static string ToDollarCurrencyString(this double value) => value.ToString("C2", new CultureInfo("en-US"));

    public static string ToDollarCurrencyStringWithoutCentsIfWhole(this decimal value)
    {
        string current = value.ToDollarCurrencyString();
        // "$12.00" becomes "$12", while "$12.50" is left unchanged.
        return current.EndsWith(".00") ? current.Substring(0, current.Length - 3) : current;
    }
        
    public static string ToDollarCurrencyStringWithoutCentsIfWhole(this double value)
    {
        string current = value.ToDollarCurrencyString();
        return current.EndsWith(".00") ? current.Substring(0, current.Length - 3) : current;
    }

    public static T Do<T>(this T self, Action<T> action)
    {
        action(self);
        return self;
    }

    /// <summary>
    /// Runs the action on the value and returns the value, for use inside initialisers.
    /// </summary>
    public static T Apply<T>(this T self, Action<T> action) => self.Do(action);
}
