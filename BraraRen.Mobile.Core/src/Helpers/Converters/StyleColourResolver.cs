/*
 * Resolves a colour name or hex string to a Color for XAML binding. Names are looked up in a table
 * reflected from the app colour set's Color properties, keyed as in the health-program converter.
 * Other strings are parsed as hex. Anything else, or any exception, gives black. The table is
 * cached and rebuilt whenever the colour set's hash code changes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Helpers.Converters
{
    public partial class StyleColourResolver : IValueConverter
    {
        private static readonly Lazy<StyleColourResolver> _instance = new Lazy<StyleColourResolver>(() => new StyleColourResolver());
        public static StyleColourResolver Instance => _instance.Value;
        public Styles Styles { get; }

        private int _lastColoursHashCode = 0;

        public StyleColourResolver(Styles? style = null)
        {
            Styles = style ?? Styles.Instance;
        }

        public Color ColorForString(string colourString)
        {
            // Null becomes an empty string, so the lookup and the hex check always get a string.
            colourString ??= string.Empty;
            
            try
            {
                if (GetColoursDictionary().TryGetValue(colourString, out var colour))
                {
                    return colour;
                }
                if (!colourString.IsHexColour())
                {
                    return Color.Black;
                }
                return Color.FromHex(colourString);
            } 
            catch (Exception)
            {
                return Color.Black;
            }
        }
        
        private Dictionary<string, Color> GetColoursDictionary()
        {
            if (_colourDictionary != null && Styles.AppColours.GetHashCode() == _lastColoursHashCode) { return _colourDictionary; }

            _lastColoursHashCode = Styles.AppColours.GetHashCode();

            // Unlike the health-program converter, this table has no semantic names and no merge
            // step; it comes straight from the reflected properties.
            _colourDictionary = typeof(AppColourSet).GetProperties()
                .Where(p => p.PropertyType == typeof(Color))
                .ToDictionary(x => x.Name.GetSluggedString().Replace("t-w-c", "selrefen").Replace("-colour", ""), x => (Color)x.GetValue(Styles.AppColours)!);

            return _colourDictionary;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast to string, so a null binding arrives here as null and is mapped to
            // an empty string above.
            return ColorForString((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
