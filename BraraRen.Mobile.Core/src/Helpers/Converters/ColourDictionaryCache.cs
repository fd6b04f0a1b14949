using System.Collections.Generic;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Helpers.Converters
{
    public partial class HealthProgramStylingToColourConverter
    {
        /// <summary>
        /// The colour names table, built for the colour set whose hash is _lastColoursHashCode.
        /// </summary>
        private Dictionary<string, Color> _colourDictionary;
    }

    public partial class StyleColourResolver
    {
        /// <summary>
        /// The colour names table, built for the colour set whose hash is _lastColoursHashCode.
        /// </summary>
        private Dictionary<string, Color> _colourDictionary;
    }
}
