/*
 * Wraps the static XCT.Init in an instance method that callers can invoke.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit() => XCT.Init();
    }
}
