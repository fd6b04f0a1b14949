/*
 * Routes an incoming deep link to the right handler based on its URL and on the view model of the
 * page currently shown. HandleUrl wraps HandleUrlInternal, which finds the visible page's view
 * model and then checks for a script link, then a go-code link, then falls back to the view model
 * itself if it implements IHandleDeepLinks. Go-codes are either stashed for later through the
 * go-code service or redeemed at once through the user service, with a result dialog for kind "C"
 * codes. Script links are queued behind the PIN screen, offered to the current view model, or
 * opened as a modal lookup page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Essential.Interfaces;
using Essential.Services;
using BraraRen.DTO.Navigation;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.PIN;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Services.Core.DeepLink.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.DeepLink;

public class DeepLinkHandler : ServiceBase<DeepLinkHandler>,
    IDeepLinkHandler
{
    /// <summary>
    /// Matched as case-insensitive substrings anywhere in the URL, not as true prefixes, so a host
    /// plus path such as "app-links.example/go" also matches with any scheme or subdomain in front
    /// of it.
    /// </summary>
    private static readonly HashSet<string> WellKnownGoCodePrefixes =
        new()
        {
            "dev-links.example/go",
            "pharmacy-online.example/go",
            "app-links.example/go",
            "pharmacy-shop.example/go",
            // Where BranchService points the go-codes a Branch link carries.
            "short.example/go",
        };

    /// <summary>
    /// Checked before the go-code list in HandleUrlInternal, so a URL matching both lists is
    /// treated as a script link.
    /// </summary>
    private static readonly HashSet<string> WellKnownScriptPrefixes =
        new()
        {
            "dev-links.example/scripts",
            "ausscripts-int.medisecure.com.au",
            "ausscripts.medisecure.com.au",
            "ausscripts.erx.com.au",
            "egw-etp-int-qrcode-web-au-se.azurewebsites.net",
        };

    /// <summary>
    /// Every dependency is held as a Lazy and read through the properties below, so nothing is
    /// resolved when the handler is constructed, only on first use.
    /// </summary>
    private readonly Lazy<INavigationService> _navigationServiceFactory;
    private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
    private readonly Lazy<IGoCodeService> _goCodeServiceFactory;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    private readonly Lazy<IUserService> _userServiceFactory;

    protected INavigationService NavigationService => _navigationServiceFactory.Value;

    protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

    protected IGoCodeService GoCodeService => _goCodeServiceFactory.Value;

    protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;

    public IUserService UserService => _userServiceFactory.Value;

    public DeepLinkHandler(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<ILaunchRoutingService> launchRoutingServiceFactory,
        Lazy<IUserService> userServiceFactory,
        Lazy<IGoCodeService> goCodeServiceFactory,
        Lazy<IMobileDialogService> mobileDialogServiceFactory)
        : base(loggerFactory)
    {
        _navigationServiceFactory = navigationServiceFactory;
        _launchRoutingServiceFactory = launchRoutingServiceFactory;
        _goCodeServiceFactory = goCodeServiceFactory;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;
        _userServiceFactory = userServiceFactory;
    }

    /// <summary>
    /// Never throws: any exception from the inner handler is logged and turned into an Errored
    /// response carrying the original URL. The finally block logs the analytics event on success
    /// and on failure alike.
    /// </summary>
    public async Task<HandleDeeplinkResponse> HandleUrl(string origin, Uri url)
    {
        try
        {
            var response = await HandleUrlInternal(origin, url);
            Logger.Information("Handle deep link response: {@Response}", response);

            return response;
        }
        catch (Exception e)
        {
            Logger.Error(e, "An error occurred when attempting to {Action}", "lookup deep link");
            return new HandleDeeplinkResponse
            {
                Uri = url,
                Outcome = DeeplinkOutcome.Errored,
            };
        }
        finally
        {
            await AnalyticsService.Instance.LogEvent("deep_link_opened", ImmutableDictionary.ToImmutableDictionary(
                new Dictionary<string, object>
                {
                    { "url", url.AbsoluteUri },
                }));
        }
    }

    /// <summary>
    /// Works out the top-most visible page by unwrapping up to three layers. For example, if
    /// MainPage is a navigation page showing a tab host whose selected tab is itself a navigation
    /// page, the result is that inner navigation page's current page.
    /// </summary>
    private async Task<HandleDeeplinkResponse> HandleUrlInternal(string origin, Uri url)
    {
        string uri = url.AbsoluteUri;
        Logger.Information("Handle deep link: {Uri}", uri);
        try
        {
            Page? prismCurrentPage = (Prism.PrismApplicationBase.Current as Application)?.MainPage;
            if (prismCurrentPage is BraraRenNavigationPage selrefenNav)
            {
                prismCurrentPage = selrefenNav.CurrentPage;
            }

            if (prismCurrentPage is BraraRenTabHostPage tabHostPage)
            {
                // The cast to MultiPage<Page> reads the selected tab as its page.
                prismCurrentPage = ((MultiPage<Page>)tabHostPage).CurrentPage;
            }


            if (prismCurrentPage is BraraRenNavigationPage selrefenNav2)
            {
                prismCurrentPage = selrefenNav2.CurrentPage;
            }

            Logger.Information("Current page: {page}", prismCurrentPage);

            // currentVm is null when there is no page or its binding context is not a
            // ViewModelBase; the handlers below accept null.
            var maybeViewModel = prismCurrentPage?.BindingContext;
            var currentVm = maybeViewModel as ViewModelBase;
            Logger.Information("Current vm: {VM}", currentVm);

            if (IsProbablyScriptLink(uri))
            {
                return await HandleScriptDeepLink(currentVm, uri);
            }

            if (IsProbablyGoCodeLink(uri, out GoCodeService.GoCode? code))
            {
                // GoCode is a record, so the with expression builds a copy whose Origin is set to
                // the caller's origin, replacing any parsed value.
                return await HandleGoCodeDeepLink(currentVm, uri, code with { Origin = origin });
            }

            // Only reached for URLs that match neither prefix list; the view model is asked with
            // kind Unknown, and a null or not-Handled answer falls through to NotHandled.
            var possibleDeepLinkHandler = currentVm as IHandleDeepLinks;
            if (possibleDeepLinkHandler != null) // in lieu of pattern matching
            {
                var response = possibleDeepLinkHandler.Handle(uri, KnownDeepLinkKind.Unknown);
                if (response is not null && response.Outcome == DeeplinkOutcome.Handled)
                {
                    return response;
                }
            }

            return new HandleDeeplinkResponse
            {
                Uri = new Uri(uri),
                Outcome = DeeplinkOutcome.NotHandled,
            };
        }
        catch (Exception e)
        {
            Logger.Error(e, "Couldn't get current page path");
            return new HandleDeeplinkResponse
            {
                Outcome = DeeplinkOutcome.Errored,
            };
        }
    }

    /// <summary>
    /// Either stashes the code, if the current view model asks for that, or redeems it right away.
    /// Both paths report Handled, even when redemption fails, since failures are only logged.
    /// </summary>
    private async Task<HandleDeeplinkResponse> HandleGoCodeDeepLink(ViewModelBase? currentVm, string uri, GoCodeService.GoCode code)
    {
        if (currentVm is IRequireGoCodeToBeStashed todo && todo.ShouldStashGoCode())
        {
            // Stashed codes are pushed to the go-code service for later redemption, and the view
            // model's callback runs afterwards; callback exceptions are logged so the link still
            // counts as handled.
            ToastInDev($"Stashing go-code {code} to be redeemed when possible");

            GoCodeService.Push(code);

            try
            {
                await todo.OnGoCodeStashed(code.ToString());
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when executing callback for stashed go-code {Code}", code);
            }

            return new HandleDeeplinkResponse
            {
                Uri = new Uri(uri),
                Outcome = DeeplinkOutcome.Handled,
                HandledBy = "LaunchRoutingService",
            };
        }

        ToastInDev($"Redeeming go-code {code}");
        try
        {
            var response = await UserService.RedeemToken(new() { Code = code.ToString(), Origin = code.Origin }, default);
            Logger.Information("Redeemed go-code {Code}", code.ToString());

            if (code is not null && code.Kind == "C")
            {
                // A null Success counts as a failure here.
                var success = response.Success == true;

                // Takes extensions["store_name"] only if it is a JSON string, trimmed, and only if
                // something is left. For example "  Main St " gives "Main St", while "   " or a
                // number give null, and a null store name suppresses every dialog below.
                string? storeName = response.Extensions is {} extensions
                    && extensions.GetValueOrDefault("store_name") is { ValueKind: JsonValueKind.String } t
                    ? t.GetString()?.Trim() switch
                    {
                        { Length: > 0 } x => x,
                        _ => null,
                    } : null;

                // Success shows a dialog for any origin, but failure shows one only for origins
                // "branch" and "direct"; any other failing origin gets no dialog.
                switch (success, code.Origin)
                {
                    case (true, _) when storeName is not null:
                        await MobileDialogService.DisplayNativeAlertAsync(
                            "Nice one!",
                            $"You're linked with {storeName}.",
                            "Ok");
                        break;

                    case (false, "branch") when storeName is not null:
                        await MobileDialogService.DisplayNativeAlertAsync(
                            "Oh no!",
                            $"We couldn't link you to {storeName}, please try the SMS link again.",
                            "Ok");
                        break;
                    case (false, "direct") when storeName is not null:
                        await MobileDialogService.DisplayNativeAlertAsync(
                            "Oh no!",
                            $"We couldn't link you to {storeName}, please contact the store.",
                            "Ok");
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to redeem go-code {Code}", code);
        }

        // Runs whether or not redemption succeeded, so the page can refresh after any kind "C"
        // attempt.
        if (code.Kind == "C" && currentVm is IRefreshOnRedemptionOfCGoCode refreshable)
        {
            refreshable.OnGoCodeRedeemed();
        }

        return new HandleDeeplinkResponse
        {
            Uri = new Uri(uri),
            Outcome = DeeplinkOutcome.Handled,
            HandledBy = "DeepLinkHandler",
        };
    }

    /// <summary>
    /// Tries three routes in order: queue the lookup behind the PIN screen, let the current view
    /// model handle it as an electronic prescription, or open the lookup page modally.
    /// </summary>
    private async Task<HandleDeeplinkResponse> HandleScriptDeepLink(ViewModelBase? currentVm, string uri)
    {
        switch (currentVm)
        {
            case EnterPinViewModel:
                // On the PIN screen nothing navigates now; the request is handed to the launch
                // routing service to run later, embedded in a navigation controller.
                LaunchRoutingService.SetLaunchRoutingRequest(new NavigationRequestDTO
                {
                    Route = "LookupTokenPage",
                    NavigationParameters =
                    {
                        ["token"] = uri,
                        ["token-ingestion-method"] = TokenIngestionMethod.DeepLink,
                    },
                    EmbedInNavigationController = true,
                }, true);

                return new HandleDeeplinkResponse
                {
                    Uri = new Uri(uri),
                    Outcome = DeeplinkOutcome.Handled,
                    HandledBy = $"EnterPinViewModel",
                };
            // A view model that declines (null or not Handled) drops out of the switch to the
            // modal navigation below.
            case IHandleDeepLinks possibleDeepLinkHandler:
                var response = possibleDeepLinkHandler.Handle(uri, KnownDeepLinkKind.ElectronicPrescription);
                if (response is not null && response.Outcome == DeeplinkOutcome.Handled)
                {
                    return new HandleDeeplinkResponse
                    {
                        Uri = new Uri(uri),
                        Outcome = DeeplinkOutcome.Handled,
                        HandledBy = $"{currentVm.GetType().Name}",
                    };
                }

                break;
        }

        // Prefers the current view model's own navigation service so the modal opens from the
        // visible page; with no view model the injected service is used.
        await (currentVm?.NavigationService ?? NavigationService)
            .NavigateAsync(
                "BaseNavigationPage/LookupTokenPage",
                useModalNavigation: true,
                animated: true,
                parameters: new()
            {
                { "token", uri },
                { "token-ingestion-method", TokenIngestionMethod.DeepLink },
                {"modal-deeplink", true },
            }
            );

        return new HandleDeeplinkResponse
        {
            Uri = new Uri(uri),
            Outcome = DeeplinkOutcome.Handled,
            HandledBy = $"{currentVm?.GetType().Name ?? "NavigationService"}",
        };
    }

    private static bool IsProbablyGoCodeLink(string? uri, [NotNullWhen(true)] out GoCodeService.GoCode? code)
    {
        code = null;
        if (string.IsNullOrEmpty(uri))
        {
            return false;
        }

        if (!WellKnownGoCodePrefixes.Any(x => uri.Contains(x, StringComparison.InvariantCultureIgnoreCase)))
        {
            return false;
        }

        if (!Uri.TryCreate(uri, UriKind.Absolute, out _))
        {
            return false;
        }
        var fragment = uri.Split('/').LastOrDefault();
        return fragment is { Length: > 2 } && fragment[1] == '-' && Core.GoCodeService.GoCode.TryParse(fragment, out code);
    }

    private static bool IsProbablyScriptLink(string? uri)
    {
        if (string.IsNullOrEmpty(uri))
        {
            return false;
        }

        return WellKnownScriptPrefixes.Any(x => uri.Contains(x, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Toasts only appear in development builds; elsewhere the message is dropped.
    /// </summary>
    private void ToastInDev(string message)
    {
        if (App.IsDevelopmentBuild)
        {
            message.TryShowToast();
        }
    }
}
