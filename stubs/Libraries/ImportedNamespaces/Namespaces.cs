// Stand-in for namespaces the app imports but uses nothing from, whose libraries are not served and
// belong to no other stand-in: Essential.* (a utility library), XamarinCommunityToolkitStyles.State.*
// (state views) and Xamarin.Forms.Markup (the Xamarin.Forms 4 markup namespace, gone in 5). Each holds
// one internal placeholder so that the namespace exists and `using` it compiles; nothing is public.
// (Branch.Xamarin and Branch.Abstract are deliberately not here: a global `Branch` namespace would
// hide the BranchXamarinSDK.Branch class that the app calls as `Branch.GetInstance()`.)
namespace Essential.Interfaces
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Essential.Interfaces.Connectivity
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Essential.Interfaces.UtilityServices
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Essential.Services
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Essential.Localization
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace XamarinCommunityToolkitStyles.State
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace XamarinCommunityToolkitStyles.State.StateCardView
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace XamarinCommunityToolkitStyles.State.StateViews
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.Forms.Markup
{
    internal static class NamespacePlaceholder
    {
    }
}
