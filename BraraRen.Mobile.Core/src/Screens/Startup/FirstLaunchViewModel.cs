/*
 * Runs the first-launch screen. The get-started command checks for a mandatory app update, clears
 * any earlier session, signs the user in, and then navigates either to the destination the login
 * result supplies or to the one launch routing picks. Failures are sent to Sentry and the log. If
 * an error message says the file is not a database, the cache deletes and rebuilds its backing
 * file and the whole sequence starts again. When the sequence ends by break rather than return,
 * the login state is read again and launch routing navigates if the user is signed in. Deep links
 * and stashed go codes only change the welcome text.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.Core.DeepLink.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Screens.MandatoryUpdate;
using Serilog;
using ReactiveUI;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.AppVersion;
using Prism.Services.Dialogs;
using Prism.Navigation;
using Sentry;

namespace BraraRen.Mobile.Core.Screens.Startup;

/// <summary>
/// Takes part in deep-link handling and go-code stashing, and both only affect WelcomeMessage.
/// </summary>
public class FirstLaunchViewModel : ViewModelBase, IHandleDeepLinks, IRequireGoCodeToBeStashed
{
    private bool _isLoggedIn;
    /// <summary>
    /// Each service is wrapped in Lazy and resolved on first use through the properties below, so
    /// building the view model does not create them.
    /// </summary>
    private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
    private readonly Lazy<ILaunchRoutingService> _launchRoutingService;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    private readonly Lazy<IAppVersionService> _appVersionService;
    private readonly Lazy<ICache> _cache;

    public ReactiveCommand<Unit, Unit> GetStartedCommand { get; set; }
    
    public ReactiveCommand<Unit, Unit> CheckIsLoggedInCommand { get; set; }
    
    public ReactiveCommand<Unit, Unit> LogOutCommand { get; set; }

    /// <summary>
    /// Written by CheckIsLoggedInImpl, and change notification fires only when the value actually
    /// differs.
    /// </summary>
    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        set => this.RaiseAndSetIfChanged(ref _isLoggedIn, value);
    }

    protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;

    protected ILaunchRoutingService LaunchRoutingService => _launchRoutingService.Value;

    protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
    
    public IAppVersionService AppVersionService => _appVersionService.Value;
    
    public ICache Cache => _cache.Value;
    
    private string _welcomeMessage;
    public string WelcomeMessage
    {
        get => _welcomeMessage;
        set => this.RaiseAndSetIfChanged(ref _welcomeMessage, value);
    }

    public FirstLaunchViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IAuthenticationService> authenticationServiceFactory,
        Lazy<ILaunchRoutingService> launchRoutingService,
        Lazy<IMobileDialogService> mobileDialogServiceFactory,
        Lazy<IAppVersionService> appVersionService,
        Lazy<ICache> cache
    ) : base(loggerFactory, navigationServiceFactory)
    {
        _authenticationServiceFactory = authenticationServiceFactory;
        _launchRoutingService = launchRoutingService;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;
        _appVersionService = appVersionService;
        _cache = cache;

        // Starts empty. Handle and OnGoCodeStashed may replace it before sign-in, and each login
        // attempt clears it again.
        WelcomeMessage = "";
        
        GetStartedCommand = CreateCommand(AuthenticateExternal);
        CheckIsLoggedInCommand = CreateCommand(CheckIsLoggedInImpl);
        // After logging out, the state is checked again so IsLoggedIn updates. Navigation follows
        // only if the service still reports a session.
        LogOutCommand = CreateCommand(async (ct) =>
        {
            await AuthenticationService.Logout(new LogoutRequest(true), default);
            await CheckIsLoggedInImpl(ct);
        });
    }

    /// <summary>
    /// Updates IsLoggedIn from the authentication service and, only when logged in, hands
    /// navigation to launch routing. The token is not used.
    /// </summary>
    private async Task CheckIsLoggedInImpl(CancellationToken arg)
    {
        IsLoggedIn = await AuthenticationService.IsLoggedIn();
        if (IsLoggedIn)
        {
            await LaunchRoutingService.DetermineLaunchDestination().Navigate(NavigationService);
        }
    }

    public const string CustomerServicePhone = "1800 555 010 (Monday - Friday, 8:30am - 5pm AEST)";
    
    public async Task AuthenticateExternal(CancellationToken ct)
    {
        // Only the continue statements after a successful cache rebuild repeat the loop, and they
        // restart from the version check. Every other path returns or breaks.
        while (true)
        {
            try
            {
                // A null response makes Status null, so the update check is skipped and sign-in
                // goes ahead.
                var appVersionStatus = (await AppVersionService.FetchAppVersionStatus(new GetAppVersionStatusRequestDTO(), ct))?.Status;
                // If a mandatory update is flagged but there is no alert to show, the code falls
                // through to normal sign-in.
                if (appVersionStatus is { MandatoryUpdateAvailable: true })
                {
                    var mandatoryAlert = appVersionStatus.MandatoryAlert;
                    if (mandatoryAlert != null)
                    {
                        if (App.IsDevelopmentBuild)
                        {
                            TryShowToast("Mandatory update is required");
                        }
                        
                        await LaunchDestination.ForAbsoluteRoute(nameof(MandatoryUpdatePage), ps: new Dictionary<string, object> { ["Alert"] = mandatoryAlert }).Navigate(NavigationService);
                        return;
                    }
                }
            }
            catch (Exception e) 
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "Failed to authenticate / navigate");
            }
            
            try
            {
                // Any earlier session is cleared with a default request before a fresh login.
                await AuthenticationService.Logout(new LogoutRequest(), ct);
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "Failed to logout");
                // A corrupted cache that was rebuilt restarts the whole attempt, so logout runs
                // again on the new store.
                if (await HandleFileIsNotADatabaseIfNecessary(e))
                {
                    continue;
                }
            }

            // Assigned only by the general catch. Every other exit from the try returns or breaks,
            // so it is always set by the time reporting runs.
            Exception lastException;
            WelcomeMessage = "";
            try
            {
                var loginStatus = await AuthenticationService.Login(new LoginRequest(), ct);
                Logger.Information("Logged in status: {@Result}", loginStatus);
                // A successful login that carries an override request navigates there in
                // preference to launch routing.
                if (loginStatus is { Successful: true, OverrideNavigationRequest: { } nr })
                {
                    await LaunchDestination.FromNavigationRequest(nr).Navigate(NavigationService);
                    return;
                }
                else if (loginStatus.Successful)
                {
                    await LaunchRoutingService.DetermineLaunchDestination().Navigate(NavigationService);
                    return;
                }
                // Failed
                else
                {
                    // Only a deactivated account gets a dialog and a return that skips the final
                    // check. Other failure kinds break silently and fall through to the login
                    // check.
                    if (loginStatus.Kind == ContinueExternalAuthenticationOutcomeKind.DeactivatedUser)
                    {
                        await MobileDialogService.DisplayNativeAlertAsync("Account Deactivated", $"Your account has been deactivated. To reactivate your account, please contact Customer Service on {CustomerServicePhone}");
                        return;
                    }
                }
                
                break;
            }
            catch (TaskCanceledException)
            {
                // Cancellation leaves the loop without reporting or showing any dialog.
                break;
            }
            catch (Exception e)
            {
                lastException = e;
            }

            SentrySdk.CaptureException(lastException);
            Logger.Error(lastException, "Failed to authenticate");
            if (await HandleFileIsNotADatabaseIfNecessary(lastException))
            {
                continue;
            }
            
            // Development builds append the full exception text to the alert.
            await MobileDialogService.DisplayNativeAlertAsync("Error", $"Something went wrong when trying to log you in. Please try again later.\r\nIf the issue persists, please contact Customer Service on {CustomerServicePhone}." + 
            (App.IsDevelopmentBuild ? $"\r\n\r\n{lastException}" : ""));
            break;
        }
        // Reached only after a break: a failed login, a cancellation, or the error dialog.
        await CheckIsLoggedInImpl(ct);
    }
    
    /// <summary>
    /// Returns true only when the message matches and the cache was rebuilt. If the rebuild fails,
    /// the alert below is shown again and again, so that branch never yields false.
    /// </summary>
    private async Task<bool> HandleFileIsNotADatabaseIfNecessary(Exception ex)
    {
        // The match ignores case, so a message containing "File Is Not A Database" also triggers
        // the rebuild.
        if (ex.Message.Contains("file is not a database", StringComparison.InvariantCultureIgnoreCase))
        {
            var isFixed = await Cache.DeleteBackingFileAndReinitialise();
            if (!isFixed)
            {
                // REALLY BAD, close down
                while (true)
                {
                    await MobileDialogService.DisplayNativeAlertAsync("Error", $"An unexpected error has occurred. Please restart the braraRen app to proceed.\r\nIf the issue persists after restarting, please contact Customer Service on {CustomerServicePhone}.");
                }
            }

            if (App.IsDevelopmentBuild)
            {
                TryShowToast("Reinitialised encrypted db");
            }
            
            return isFixed;
        }

        return false;
    }

    /// <summary>
    /// Electronic-prescription links are handled whatever their URI. new Uri throws on a string
    /// that is not a valid absolute URI, including in the not-handled case.
    /// </summary>
    public HandleDeeplinkResponse Handle(string uri, KnownDeepLinkKind kind) 
    {
        if (kind == KnownDeepLinkKind.ElectronicPrescription)
        {
            WelcomeMessage = "Sign up or sign in to braraRen to access your eScript";
            return new HandleDeeplinkResponse()
            {
                Outcome = DeeplinkOutcome.Handled, 
                Uri = new Uri(uri), 
                HandledBy = GetType().Name 
            };
        }

        // This is a prefix match, so a callback with a query string appended, such as "?code=x",
        // still counts as handled.
        if (uri.StartsWith("brararen://sign-in-callback"))
        {
            WelcomeMessage = "Complete your account setup by signing in now.";
            return new HandleDeeplinkResponse()
            {
                Outcome = DeeplinkOutcome.Handled,
                Uri = new Uri(uri),
                HandledBy = GetType().Name
            };
        }

        // HandledBy is left unset when the link is not handled.
        return new HandleDeeplinkResponse()
        {
            Outcome = DeeplinkOutcome.NotHandled,
            Uri = new Uri(uri), 
        };
    }

    public Task OnGoCodeStashed(string code)
    {
        // The prefix check is case-sensitive: "C-123" sets the message, while "c-123" leaves it
        // unchanged.
        if(code.StartsWith("C-"))
            WelcomeMessage = "Sign up or sign in to braraRen to access your medications";
        
        return Task.CompletedTask;
    }
}
