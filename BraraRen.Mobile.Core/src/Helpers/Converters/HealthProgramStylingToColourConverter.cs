/*
 * Maps a health-program styling record to a Color for XAML binding. The styling's identifier, or
 * else its foreground colour, is looked up in a name table and otherwise parsed as hex. The table
 * is built by reflection from the app colour set plus five semantic names. Anything else,
 * including any exception, gives the primary colour. The table is cached and rebuilt whenever the
 * colour set's hash code changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using BraraRen.DTO.HealthProgram;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Helpers.Converters
{
    public partial class HealthProgramStylingToColourConverter : IValueConverter
    {
        private static readonly Lazy<HealthProgramStylingToColourConverter> _instance = new Lazy<HealthProgramStylingToColourConverter>(() => new HealthProgramStylingToColourConverter());
        public static HealthProgramStylingToColourConverter Instance => _instance.Value;
        public Styles Styles { get; }

        /// <summary>
        /// Hash of the colour set the cached table was built from; because the table is also
        /// checked for null, the first call always builds it.
        /// </summary>
        private int _lastColoursHashCode = 0;

        public HealthProgramStylingToColourConverter(Styles? style = null)
        {
            Styles = style ?? Styles.Instance;
        }

        public Color ColorForStyling(BraraRen.DTO.HealthProgram.HealthProgram.Styling? styling)
        {
            // A non-null StyleIdentifier wins even if it names no colour; ForegroundColor is read
            // only when the identifier is null.
            var colourString = styling?.StyleIdentifier ?? styling?.ForegroundColor ?? string.Empty;
            
            try
            {
                if (GetColoursDictionary().TryGetValue(colourString, out var colour))
                {
                    return colour;
                }
                // Anything not in the table is parsed as a hex code; a string that is not
                // valid hex yields the primary colour.
                if (!colourString.IsHexColour())
                {
                    return Styles.AppColours.Primary;
                }
                return Color.FromHex(colourString);
            } 
            catch (Exception)
            {
                return Styles.AppColours.Primary;
            }
        }
        
        private Dictionary<string, Color> GetColoursDictionary()
        {
            // A colour set with a different hash, such as one set after a theme change, triggers a
            // rebuild.
            if (_colourDictionary != null && Styles.AppColours.GetHashCode() == _lastColoursHashCode) { return _colourDictionary; }

            _lastColoursHashCode = Styles.AppColours.GetHashCode();

            // Keys are the slugged property names with "t-w-c" replaced by "selrefen" and any
            // "-colour" suffix removed, so XAML can refer to theme colours by short names.
            var appColours = typeof(AppColourSet).GetProperties()
                .Where(p => p.PropertyType == typeof(Color))
                .Select(x => new KeyValuePair<string, Color>(x.Name.GetSluggedString().Replace("t-w-c", "selrefen").Replace("-colour", ""), (Color)x.GetValue(Styles.AppColours)!));

            var ordinaryColours = new Dictionary<string, Color>
            {
                { "information", Color.FromHex("#3478F6")},
                { "positive", Styles.AppColours.Accent },
                { "warning", Styles.AppColours.SELREFENOrange },
                { "negative", Styles.AppColours.SELREFENRed },
                { "disabled", Styles.AppColours.GreyWeb }
            };

            // On duplicate keys the first entry wins, and the reflected colours come first, so a
            // colour-set property overrides a semantic name that has the same key.
            var union = appColours.Concat(ordinaryColours)
                .GroupBy(x => x.Key)
                .ToDictionary(
                    x => x.Key,
                    x => x.First().Value
                );

            _colourDictionary = union;

            return _colourDictionary;
        }

        /// <summary>
        /// A value that is not a Styling becomes null and resolves through an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ColorForStyling(value as BraraRen.DTO.HealthProgram.HealthProgram.Styling);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
