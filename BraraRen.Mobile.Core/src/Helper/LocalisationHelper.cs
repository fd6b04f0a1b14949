using System.Collections.Generic;
using BraraRen.Mobile.Core.Localisation;

namespace BraraRen.Mobile.Core.Helper
{
    /// <summary>
    /// Looks up the text for a LocalisationResources key. The app ships one language (Australian
    /// English); an unknown key is returned as it is, so a missing text shows up as its key.
    /// </summary>
    public static class LocalisationHelper
    {
        private static readonly IReadOnlyDictionary<string, string> EnglishTexts = new Dictionary<string, string>
        {
            [LocalisationResources.AddAdded] = "Added",
            [LocalisationResources.HideScriptOnMySL] = "Hide on my MySL",
            [LocalisationResources.HideScriptOnMySLSub] = "Healthcare providers with access to your MySL won't see this script",
            [LocalisationResources.OtherScript] = "This medication has other scripts",
            [LocalisationResources.MultipleScript] = "Multiple scripts",
            [LocalisationResources.ViewAll] = "View all",
        };

        public static string Get(string key) =>
            key is not null && EnglishTexts.TryGetValue(key, out var text) ? text : key;
    }
}
