// Stand-in for Xamarin.CommunityToolkit.Helpers.XCT: Init, which the app calls at start. The real one
// only keeps the toolkit from being trimmed away; nothing here needs setting up.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}

// Imported by the app's code, nothing used from it.
namespace Xamarin.CommunityToolkit.LocalizationResources
{
    internal static class Placeholder
    {
    }
}
