namespace BraraRen.Mobile.Core.Services.Core.DeepLink;

using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.DeepLink.Models;

/// <summary>
/// Describes a service which can handle a deep link uri.
/// </summary>
public interface IDeepLinkHandler
{
    /// <summary>
    /// Handles a deep link uri.
    /// </summary>
    /// <param name="origin">The origin from which the deep link uri was received.</param>
    /// <param name="url">The url.</param>
    /// <returns>The deep link response.</returns>
    Task<HandleDeeplinkResponse> HandleUrl(string origin, Uri url);
}

/// <summary>
/// Describes a service which handles a deep link.
/// </summary>
public interface IHandleDeepLinks
{
    /// <summary>
    /// Handles a deep link, if possible and it's for this app.
    /// </summary>
    /// <param name="uri">The uri.</param>
    /// <param name="kind">The known deep link kind for the url.</param>
    /// <returns>The response. Potentially eithout a Url if it wasn't handled or couldn't be.</returns>
    HandleDeeplinkResponse Handle(string uri, KnownDeepLinkKind kind);
}

/// <summary>
/// A view model may implement this interface to be notified of GO Code redemption.
/// </summary>
public interface IRefreshOnRedemptionOfCGoCode
{
    /// <summary>
    /// Invoked when a GO code is redeemed.
    /// </summary>
    void OnGoCodeRedeemed();
}
