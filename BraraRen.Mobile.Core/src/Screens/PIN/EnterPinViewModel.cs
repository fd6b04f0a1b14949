/*
 * Drives the unlock flow: it loads the stored PIN and biometric preference from the PIN service,
 * tries biometric authentication when that preference is set and the hardware is available, and
 * otherwise falls back to PIN entry by clearing UseBiometric. Every change to PIN is compared
 * against the stored value and the result written to Authenticated, which the page observes in
 * order to call Continue. Continue either returns to the caller in the ChangePin context or
 * records the unlock time and navigates through launch routing. InitializeAsync sets Context,
 * which gates the update checks and whether a go code is stashed.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.Core.Pin;
using BraraRen.Mobile.Core.Services.TestToken;
using BraraRen.Mobile.Core.Services.User;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Ioc;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using StackExchange.Profiling;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.AppVersion;
using BraraRen.DTO.AppVersion;
using Device = Xamarin.Forms.Device;

namespace  BraraRen.Mobile.Core.Screens.PIN;

public class EnterPinViewModel : ViewModelBase, IExposeDebugActions, IRequireGoCodeToBeStashed
{
    /// <summary>
    /// Each service is wrapped in Lazy and resolved on first access through its property;
    /// PinService is resolved during construction because the constructor reads unlock info.
    /// </summary>
    private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
    protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;

    private readonly Lazy<IPinService> _pinServiceFactory;
    protected IPinService PinService => _pinServiceFactory.Value;
    private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
    protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
    private readonly Lazy<IUserService> _userServiceFactory;
    public IUserService UserService => _userServiceFactory.Value;
    private readonly Lazy<IAppVersionService> _appVersionService;
    public IAppVersionService AppVersionService => _appVersionService.Value;

    /// <summary>
    /// Holds the enum's default value until InitializeAsync reads it from the navigation
    /// parameters.
    /// </summary>
    [Reactive] public EnterPinContext Context { get => _context; set => this.RaiseAndSetIfChanged(ref _context, value); }
    [Reactive] public string PIN { get => _pin; set => this.RaiseAndSetIfChanged(ref _pin, value); }
    [Reactive] public bool Authenticated { get => _authenticated; set => this.RaiseAndSetIfChanged(ref _authenticated, value); }
    [Reactive] public bool UseBiometric { get => _useBiometric; set => this.RaiseAndSetIfChanged(ref _useBiometric, value); }
    private EnterPinContext _context;
    private string _pin = "";
    private bool _authenticated, _useBiometric;

    public ReactiveCommand<Unit, Unit> ForgotPinCommand { get; set; }
    public ReactiveCommand<Unit, Unit> UsePinCommand { get; set; }
    public ReactiveCommand<Unit, Unit> UseBioCommand { get; set; }

    /// <summary>
    /// Loaded once at construction and compared by ValidatePin, so this instance keeps using that
    /// value even if the stored PIN changes later.
    /// </summary>
    private string _correctPin;

    public EnterPinViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<ILaunchRoutingService> launchRoutingServiceFactory, Lazy<IPinService> pinServiceFactory, Lazy<IMobileDialogService> mobileDialogServiceFactory, Lazy<IAuthenticationService> authenticationServiceFactory, Lazy<IAppVersionService> appVersionService, Lazy<IUserService> userServiceFactory) : base(loggerFactory, navigationServiceFactory)
    {
        _launchRoutingServiceFactory = launchRoutingServiceFactory;
        _pinServiceFactory = pinServiceFactory;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;
        _authenticationServiceFactory = authenticationServiceFactory;
        _appVersionService = appVersionService;
        _userServiceFactory = userServiceFactory;
        
        ForgotPinCommand = CreateCommand(ForgotPinImpl);
        UsePinCommand = CreateCommand(UsePin);
        UseBioCommand = CreateCommand(DoBiometricManually);
        
        // One call supplies both the PIN and the biometric preference; the UseBiometric value set
        // here is what the page's subscription sees first.
        var unlockInfo = PinService.GetUnlockInfo();
        _correctPin = unlockInfo.pin;
        UseBiometric = unlockInfo.useBiometric;

        // for `PIN` to be truly authenticated, it needs to match the `correctPin`
        this.WhenAnyValue(x => x.PIN)
            .Select(ValidatePin)
            .Subscribe(x => this.Authenticated = x);
    }

    #region Lifecycle

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        // Every later branch on Context (the update checks below, Continue and ShouldStashGoCode)
        // depends on this assignment.
        this.Context = parameters.GetValue<EnterPinContext>("EnterPinContext");
        
        // avoid checking for updates when the user is changing their PIN
        if (Context == EnterPinContext.Launch)
        {
            // Both checks are started without awaiting, so InitializeAsync does not wait for
            // either network call.
            CheckForMandatoryVersionUpdate().FireAndForgetSafeAsync();
            CheckForFeatureUpdates().FireAndForgetSafeAsync();
        }

        // Not awaited, so InitializeAsync completes before biometric authentication runs;
        // InitiateAuthentication marshals its work back onto the main thread itself.
        Task.Run(async () =>
            {
                await InitiateAuthentication();
            });
    }
    
    private async Task InitiateAuthentication()
    {
        await Device.InvokeOnMainThreadAsync(async () =>
        {
            // Outcomes: preference off, hardware unavailable, or an attempt that does not return
            // Succeeded all end with UseBiometric false, which the page answers by showing the PIN
            // pad; only a successful attempt sets Authenticated.
            bool doBiometric = await ShouldAttemptBiometric();

            // attempt to perform biometric authentication
            if (doBiometric)
            {
                doBiometric = await DoBiometric();
            }
        
            if (doBiometric)
            {
                this.Authenticated = true;
            }
            else
            {
                this.UseBiometric = false;
            }
        });
    }

    #endregion

    private async Task DoBiometricManually(CancellationToken cancel = default)
    {    
        Logger.Information("Manually invoking biometric authentication");
        // Writes the result whether true or false, so a failed retry leaves Authenticated false
        // and the page stays on the retry buttons.
        Authenticated = await DoBiometric();
    }

    private async Task<bool> DoBiometric()
    {
        // Any status other than Succeeded, including cancellation and the UnknownError produced
        // for exceptions, counts as failure.
        return await DoBiometricInternal() == FingerprintAuthenticationResultStatus.Succeeded;
    }

    /// <summary>
    /// Displays the PIN entry as an alternative to biometric
    /// </summary>
    private Task UsePin(CancellationToken cancel = default)
    {
        Logger.Information("Manually using PIN for authentication");
        
        // The page reacts to this change by building, fading in and focusing a new PIN pad.
        UseBiometric = false;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Performs biometric authentication
    /// </summary>
    /// <returns>the status of the authentication attempt</returns>
    private async Task<FingerprintAuthenticationResultStatus> DoBiometricInternal()
    {
        try
        {
            var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("Unlock braraRen", "Unlock"));

            return result.Status;
        }
        catch (Exception e)
        {
            // Exceptions from the fingerprint plugin are logged and mapped to UnknownError, so
            // callers receive a status instead of an exception.
            Logger.Error(e, "An error occurred when attempting to perform biometric authentication");
            return FingerprintAuthenticationResultStatus.UnknownError;
        }
    }

    private async Task<bool> ShouldAttemptBiometric()
    {
        var use = UseBiometric;
        // The availability query runs only when the preference is on; for example use true with no
        // hardware logs the warning below and returns false.
        var available = use && await CrossFingerprint.Current.IsAvailableAsync();
        if (use && !available)
        {
            Logger.Warning("Use biometric is set, but biometric is not available");
        }

        return use && available;
    }

    /// <summary>
    /// Plain string equality; the PinEntry control also calls this directly through the delegate
    /// the page passes to its constructor.
    /// </summary>
    public bool ValidatePin(string pin) => pin == _correctPin;

    public async Task Continue(bool authenticated)
    {
        // Case table: authenticated in ChangePin pops the modal with SuccessfulAuthentication
        // true; every other combination, including Continue(false) from ForgotPin while in
        // ChangePin, goes through launch routing, and only authenticated calls update
        // LastAuthenticationTime.
        if (authenticated && Context == EnterPinContext.ChangePin)
        {
            // return the user to settings if they're changing their PIN
            await NavigationService.GoBackAsync(new NavigationParameters {{"SuccessfulAuthentication", true}}, useModalNavigation: true, animated: true);
        }
        else
        {
            // save the time that the user last authenticated, ignoring if they're changing their PIN
            if (authenticated)
            {
                PinService.LastAuthenticationTime = DateTimeOffset.Now;
            }

            MiniProfiler.StartNew("PostPin");
            await LaunchRoutingService.DetermineLaunchDestination()
                .Navigate(NavigationService);
        }
    }

    private async Task ForgotPinImpl(CancellationToken arg)
    {
        // Only the log-out choice continues; the other choice returns early with nothing changed.
        if (!await MobileDialogService.DisplayNativeAlertAsync("Forgot PIN",
                "If you've forgotten your PIN, you can log out and sign back in with your braraRen account", "Ok, log me out", "I remember my PIN"))
            return;

        // Logs out, then leaves through launch routing with authenticated false.
        await AuthenticationService.Logout(new Services.Core.Authentication.Models.LogoutRequest());
        await Continue(false);
    }

    public async Task<List<MagicDebugActionBase>> GetDebugActions()
    {
        // Actions exposed through IExposeDebugActions: forcing biometric on and rerunning
        // authentication, and injecting app-link requests either from the test token service or
        // from a typed URL.
        return new List<MagicDebugActionBase>
        {
            new MagicDebugAction("Bio on", async () =>
            {
                UseBiometric = true;
                // Reruns the startup path, so a failed or unavailable biometric attempt drops back
                // to the PIN pad.
                await InitiateAuthentication();
            }), 
            new MagicDebugAction("Simulate eScript deeplink", async () =>
            {
                var url = Prism.PrismApplicationBase.Current.Container.Resolve<ITestTokenService>()
                    .GetTokenUrl("Active");

                Xamarin.Forms.Application.Current.SendOnAppLinkRequestReceived(new Uri(url));
            }),
             new MagicDebugActionBase("Simulate deeplink", async () =>
            {
                var url = await MobileDialogService.DisplayNativePromptAsync("Simulate deeplink", "Enter url", "https://");

                // Blank or whitespace input returns false without sending any app link.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    Xamarin.Forms.Application.Current.SendOnAppLinkRequestReceived(new Uri(url));
                    return $"Stashed {url} for post-authentication evaluation";
                }

                return false;
            }),
        };
    }
    
    private async Task CheckForMandatoryVersionUpdate()
    {
        var appVersion = await AppVersionService.FetchAppVersionStatus(new GetAppVersionStatusRequestDTO(), default);
        if (appVersion.Status.MandatoryUpdateAvailable)
        {
            // Only development builds show the toast; in every build the status is passed to
            // SetMandatoryUpdate.
            if (App.IsDevelopmentBuild)
            {
                TryShowToast("Mandatory update has been stashed");
            }
            await LaunchRoutingService.SetMandatoryUpdate(appVersion.Status);
        }
    }
    
    private async Task CheckForFeatureUpdates()
    {
        await UserService.FetchNewFeatureSets();
    }


    /// <summary>
    /// Go codes are stashed only when unlocking at launch, not while confirming a PIN change.
    /// </summary>
    bool IRequireGoCodeToBeStashed.ShouldStashGoCode() => Context == EnterPinContext.Launch;
}
