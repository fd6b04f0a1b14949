// Stand-in for Prism.Core/Prism.Forms parameters: the key/value lists passed with navigation and
// dialogs (Prism.Common.IParameters, ParametersBase, Prism.Navigation.NavigationParameters) and
// the parsing of navigation URIs into segments and query parameters (UriParsingHelper).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Prism.Navigation;

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        IEnumerable<string> Keys { get; }
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>
    /// An ordered list of entries; keys compare ordinally and the first entry with a key is the
    /// one read. A value is handed back as the type asked for when it is one, otherwise it is
    /// converted (enums from their name or number, IConvertible values such as the strings of a
    /// query); a missing key gives the type's default.
    /// </summary>
    public abstract class ParametersBase : IParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        /// <summary>Reads "a=1&amp;b=x" (an optional leading '?'); keys and values are unescaped strings.</summary>
        protected ParametersBase(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;

            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? "" : pair.Substring(equals + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => string.Equals(e.Key, key, StringComparison.Ordinal));

        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (!string.Equals(entry.Key, key, StringComparison.Ordinal)) continue;

                if (ParameterValue.TryConvert(entry.Value, typeof(T), out var converted))
                    return converted == null ? default : (T)converted;

                throw new InvalidCastException(
                    $"The value of parameter '{key}' is a {entry.Value.GetType().FullName}, which can't be read as {typeof(T).FullName}");
            }
            return default;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (!string.Equals(entry.Key, key, StringComparison.Ordinal)) continue;

                if (ParameterValue.TryConvert(entry.Value, typeof(T), out var converted))
                {
                    value = converted == null ? default : (T)converted;
                    return true;
                }
                break;
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    static class ParameterValue
    {
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            if (value == null || type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.IsEnum)
                {
                    if (value is string name)
                    {
                        if (!Enum.TryParse(target, name, true, out result)) return false;
                    }
                    else
                    {
                        result = Enum.ToObject(target, value);
                    }
                    return true;
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
            }
            result = null;
            return false;
        }
    }

    /// <summary>
    /// Splits navigation URIs: "A/B?x=1" has the segments "A" and "B?x=1"; a segment's name is the
    /// part before '?', its parameters the query after it.
    /// </summary>
    public static class UriParsingHelper
    {
        /// <summary>
        /// A string starting with '/' is made absolute (on Unix .NET would otherwise read it as a
        /// file path); other strings are absolute only when they carry a scheme, e.g. "app:///A".
        /// </summary>
        public static Uri Parse(string uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            return uri.StartsWith("/", StringComparison.Ordinal)
                ? new Uri("http://localhost" + uri, UriKind.Absolute)
                : new Uri(uri, UriKind.RelativeOrAbsolute);
        }

        public static Queue<string> GetUriSegments(Uri uri)
        {
            var text = uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString;
            return new Queue<string>(text.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(s => s.Length > 0 && s != "."));
        }

        public static string GetSegmentName(string segment)
        {
            var query = segment.IndexOf('?');
            return Uri.UnescapeDataString(query < 0 ? segment : segment.Substring(0, query)).Trim();
        }

        public static INavigationParameters GetSegmentParameters(string segment)
        {
            var query = segment?.IndexOf('?') ?? -1;
            return query < 0 ? new NavigationParameters() : new NavigationParameters(segment.Substring(query + 1));
        }

        /// <summary>
        /// The segment's own query parameters, then every entry of <paramref name="parameters"/>
        /// whose key the query did not give.
        /// </summary>
        public static INavigationParameters GetSegmentParameters(string uriSegment, INavigationParameters parameters)
        {
            var result = GetSegmentParameters(uriSegment);
            if (parameters == null) return result;

            var fromQuery = new HashSet<string>(result.Keys, StringComparer.Ordinal);
            foreach (var entry in parameters)
            {
                if (!fromQuery.Contains(entry.Key)) result.Add(entry.Key, entry.Value);
            }
            return result;
        }
    }
}

namespace Prism.Navigation
{
    using Prism.Common;

    public interface INavigationParameters : IParameters
    {
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query) : base(query)
        {
        }

        /// <summary>The navigation mode the navigation service keeps beside the caller's parameters.</summary>
        internal NavigationMode? Mode { get; set; }
    }

    public enum NavigationMode
    {
        Back,
        New,
        Forward,
        Refresh,
    }

    public static class NavigationParametersExtensions
    {
        /// <summary>How the page receiving these parameters was reached: New (pushed or shown) or Back.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode
            ?? throw new ArgumentException("These parameters did not come from the navigation service, so they carry no navigation mode", nameof(parameters));

        internal static INavigationParameters WithNavigationMode(this INavigationParameters parameters, NavigationMode mode)
        {
            if (parameters is NavigationParameters navigationParameters) navigationParameters.Mode = mode;
            return parameters;
        }
    }
}
