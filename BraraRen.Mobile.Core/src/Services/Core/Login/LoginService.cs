/*
 * Coordinates login and logout around the authentication service. Login first runs pre-login
 * lifecycle actions. It then hands the authentication service a callback that sends device details
 * to the login API and caches the returned profile and dynamic values. Success runs post-login
 * actions, and any other outcome logs out. Logout runs optional before and after hooks whose
 * errors are only logged, signs out, clears the cache and secure storage except the key material
 * entry, resets the PIN and runs post-logout actions.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Device;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.Login.Models;
using BraraRen.Mobile.Core.Services.Core.Pin;
using BraraRen.Mobile.Core.Services.Core.LifecycleActions;
using BraraRen.Mobile.Core.Services.Onboarding;
using Serilog;
using Xamarin.Essentials.Interfaces;
using BraraRen.DTO.DynamicValue;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;

namespace BraraRen.Mobile.Core.Services.Core.Login;

public class LoginService : ServiceBase<LoginService>, ILoginService
{
    private readonly Lazy<IRefitApiFactory<ILoginApi>> _loginApiFactory;
    private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
    private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
    private readonly Lazy<ILifecycleActionsService> _lifecycleActionsServiceFactory;
    private readonly Lazy<ICache> _cacheFactory;
    private readonly Lazy<IOnboardingService> _onboardingServiceFactory;
    private readonly Lazy<IPinService> _pinServiceFactory;
    private readonly Lazy<ISecureStorage> _secureStore;
    /// <summary>
    /// Each read goes through the factory's Api property rather than a cached instance.
    /// </summary>
    protected ILoginApi LoginApi => _loginApiFactory.Value.Api;
    protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;
    protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
    protected ILifecycleActionsService LifecycleActionsService => _lifecycleActionsServiceFactory.Value;
    protected ICache Cache => _cacheFactory.Value;
    protected IOnboardingService OnboardingService => _onboardingServiceFactory.Value;
    protected IPinService PinService => _pinServiceFactory.Value;
    public ISecureStorage SecureStore => _secureStore.Value;

    public LoginService(
        Lazy<ILogger> loggerFactory,
        Lazy<IRefitApiFactory<ILoginApi>> loginApiFactory,
        Lazy<IDeviceDetailProvider> deviceDetailProviderFactory,
        Lazy<IAuthenticationService> authenticationServiceFactory,
        Lazy<ILifecycleActionsService> lifecycleActionsServiceFactory,
        Lazy<ICache> cacheFactory,
        Lazy<IOnboardingService> onboardingServiceFactory,
        Lazy<IPinService> pinServiceFactory,
        Lazy<ISecureStorage> secureStore
    ) : base(loggerFactory)
    {
        _loginApiFactory = loginApiFactory;
        _deviceDetailProviderFactory = deviceDetailProviderFactory;
        _authenticationServiceFactory = authenticationServiceFactory;
        _lifecycleActionsServiceFactory = lifecycleActionsServiceFactory;
        _cacheFactory = cacheFactory;
        _onboardingServiceFactory = onboardingServiceFactory;
        _pinServiceFactory = pinServiceFactory;
        _secureStore = secureStore;
    }

    public async Task<LoginResponse> Login(LoginRequest request, CancellationToken cancellationToken)
    {
        await LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.PreLogin);

        var outcome = await AuthenticationService.Login<ContinueExternalAuthenticationResponseDTO>(
            request.LoginConfig,
            ContinueExternalAuthentication,
            cancellationToken
        );

        switch (outcome.Outcome)
        {
            // A Success outcome with null AuthenticationData does not match here and falls through
            // to the failure branch.
            case LoginOutcomeKind.Success when outcome.AuthenticationData is not null:
            {
                await LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.PostLogin);

                return new LoginResponse(
                    true,
                    outcome.AuthenticationData.OutcomeKind,
                    outcome.AuthenticationData.OverrideNavigationRequest
                );
            }
            default:
                // Every other outcome, including Success without data, logs out before returning a
                // failed response with a default outcome kind and no navigation override.
                await AuthenticationService.LogOut(cancellationToken);

                return new LoginResponse(false, default, null);
        }
    }

    /// <summary>
    /// Passed to AuthenticationService.Login as its continuation. It returns (false, null) for an
    /// Error outcome. For any other outcome it updates onboarding state, caches data and returns
    /// (true, response).
    /// </summary>
    private async Task<(bool Success, ContinueExternalAuthenticationResponseDTO? Response)> ContinueExternalAuthentication(
        CancellationToken canceller = default
    )
    {
        var deviceDetails = DeviceDetailProvider.GetDeviceDetails();

        var request = new ContinueExternalAuthenticationRequestDTO
        {
            DeviceDetails = deviceDetails
        };

        var outcome = await LoginApi.ContinueExternalAuthentication(request, canceller);

        switch (outcome.OutcomeKind)
        {
            case ContinueExternalAuthenticationOutcomeKind.Error:
                // An Error outcome returns before onboarding preparation or any cache write.
                return new(false, default);
            default:
                Logger.Information("ContinueExternalAuthentication outcome: {AccountStatus}", outcome.OutcomeKind);

                await OnboardingService.PrepareOnboardingStateForAuthenticationResponse(outcome);

                // The profile is cached under the literal key "user.profile".
                await Cache.Insert("user.profile", outcome.UserProfile);

                // Dynamic values are wrapped in the same response DTO type as a dynamic-values
                // fetch, then stored under DynamicValueService's key for that data.
                var getDynOutcome = new GetDynamicValuesResponseDTO { Values = outcome.DynamicValues };

                await Cache.Insert(DynamicValueService.CacheKey.ForDynamicValues, getDynOutcome);

                return new(true, outcome);
        }
    }

    public async Task<LogOutResponse> LogOut(LogOutRequest request, CancellationToken cancellationToken)
    {
        // Pre-logout actions run only when logging out from a logged-in state, while post-logout
        // actions further down run in every case.
        if (request.FromLoggedInState)
        {
            await LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.PreLogout);
        }

        if (request.Before is not null)
        {
            try
            {
                // Exceptions from the before hook are logged and swallowed, so logout continues.
                await request.Before();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while executing logout before action");
            }
        }

        // Cancellation is checked once, after the before hook; past this point the token is only
        // passed to the authentication service's LogOut.
        cancellationToken.ThrowIfCancellationRequested();

        await AuthenticationService.LogOut(cancellationToken);

        // The cache is cleared in two passes: InvalidateAll first, then Invalidate on every key
        // GetAllKeys still reports.
        await Cache.InvalidateAll();

        var keys = await Cache.GetAllKeys();

        await Cache.Invalidate(keys.ToArray());

        // Read before the wipe so it can be written back; if it is absent, nothing is restored and
        // secure storage stays empty.
        var keyMaterialKeyBytes = SecureStore.GetOrDefaultSync<byte[]>("KeyMaterialKey");

        // NOTE: We don't want to lose the keymaterial key to be able to decrypt cache db
        SecureStore.RemoveAll();

        if (keyMaterialKeyBytes is not null)
        {
            SecureStore.SetSync("KeyMaterialKey", keyMaterialKeyBytes);
        }

        // The PIN is reset only after the authentication, cache and storage steps have completed.
        await PinService.Reset();

        await LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.PostLogout);

        if (request.After is not null)
        {
            try
            {
                // As with the before hook, a failing after hook is logged and does not change the
                // result.
                await request.After();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while executing logout after action");
            }
        }

        // The response carries no data, so hook failures are not reported to the caller.
        return new LogOutResponse();
    }
}
