/*
 * Runs the app's session lifecycle: signing in through an auth client, finishing sign-in with a
 * server call, signing out, wiping local state and rotating the signing key. Login stores the auth
 * data, then calls ContinueExternalAuthentication to cache the profile and dynamic values, and
 * falls back to Logout on any failure. Logout in turn calls Reset, which clears tokens, cache,
 * secure storage and the PIN. Lifecycle actions run before and after both login and logout.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Auth;
using BraraRen.DTO.DynamicValue;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Services.Core.KeyManager;
using BraraRen.Mobile.Core.Services.Core.LifecycleActions;
using BraraRen.Mobile.Core.Services.Core.Pin;
using BraraRen.Mobile.Core.Services.Onboarding;
using Sentry;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.Authentication
{
    /// <inheritdoc cref="IAuthenticationService" />
    public class AuthenticationService : ServiceBase<AuthenticationService>,
        IAuthenticationService
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so nothing is built when this service is
        /// constructed; it is created on the first read of its property below and reused
        /// afterwards.
        /// </summary>
        private readonly Lazy<IAuthTokenManager>
            _authTokenManagerFactory;

        private readonly Lazy<IAuthClient> _authClientFactory;
        private readonly Lazy<ILifecycleActionsService> _lifecycleActionsServiceFactory;
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<ILoginApi>> _loginApiFactory;
        private readonly Lazy<IOnboardingService> _onboardingServiceFactory;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
        private readonly Lazy<IPinService> _pinServiceFactory;
        private readonly Lazy<ISecureStorage> _secureStorageFactory;
        private readonly Lazy<IRefitApiFactory<IAuthApi>> _authApiFactory;
        private readonly Lazy<IKeyManager> _keyManagerFactory;

        public IAuthTokenManager AuthTokenManager => _authTokenManagerFactory.Value;
        public IAuthClient AuthClient => _authClientFactory.Value;
        public ILifecycleActionsService LifecycleActionsService => _lifecycleActionsServiceFactory.Value;
        public ICache Cache => _cacheFactory.Value;
        public ILoginApi LoginApi => _loginApiFactory.Value.Api;
        public IOnboardingService OnboardingService => _onboardingServiceFactory.Value;
        public IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;
        public IPinService PinService => _pinServiceFactory.Value;
        public ISecureStorage SecureStorage => _secureStorageFactory.Value;
        public IAuthApi AuthApi => _authApiFactory.Value.Api;
        public IKeyManager KeyManager => _keyManagerFactory.Value;

        public AuthenticationService(
            Lazy<ILogger> loggerFactory,
            Lazy<IAuthTokenManager> authTokenManagerFactory,
            Lazy<IAuthClient> authClientFactory,
            Lazy<ILifecycleActionsService> lifecycleActionsServiceFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<ILoginApi>> loginApiFactory,
            Lazy<IOnboardingService> onboardingServiceFactory,
            Lazy<IDeviceDetailProvider> deviceDetailProviderFactory,
            Lazy<IPinService> pinServiceFactory,
            Lazy<ISecureStorage> secureStorageFactory,
            Lazy<IRefitApiFactory<IAuthApi>> authApiFactory,
            Lazy<IKeyManager> keyManagerFactory)
            : base(loggerFactory)
        {
            _authTokenManagerFactory = authTokenManagerFactory;
            _authClientFactory = authClientFactory;
            _lifecycleActionsServiceFactory = lifecycleActionsServiceFactory;
            _cacheFactory = cacheFactory;
            _loginApiFactory = loginApiFactory;
            _onboardingServiceFactory =    onboardingServiceFactory;
            _deviceDetailProviderFactory = deviceDetailProviderFactory;
            _pinServiceFactory = pinServiceFactory;
            _secureStorageFactory = secureStorageFactory;
            _authApiFactory = authApiFactory;
            _keyManagerFactory = keyManagerFactory;
        }
        

        /// <summary>
        /// Auth data alone is enough to count as logged in; only without it is the token checked,
        /// so allowExpired has no effect when auth data exists.
        /// </summary>
        public async Task<bool> IsLoggedIn(bool allowExpired = false)
        {
            var loggedIn = await AuthTokenManager.HasAuthData();
            if (!loggedIn)
            {
                loggedIn = await AuthTokenManager.HasAuthToken(allowExpired);
            }

            return loggedIn;
        }

        /// <summary>
        /// Runs the sign-in in order: PreLogin actions, the auth client login, storing its auth
        /// data, the server continuation, then PostLogin actions. Failures come back as Successful
        /// false rather than as exceptions.
        /// </summary>
        public async Task<LoginResponse> Login(
            LoginRequest request,
            CancellationToken canceller = default)
        {
            try
            {
                await LifecycleActionsService.PerformActionsForLifecycleEvent(
                    LifecycleEventKind.PreLogin);

                var loginOutcome = await AuthClient.Login(canceller);

                // A null, unsuccessful or data-less outcome returns here before anything is
                // stored, so no logout runs on this path.
                if (loginOutcome is null or { Success: false} or { Data: null })
                {
                    return new LoginResponse(false);
                }
                
                await AuthTokenManager.SetAuthData(loginOutcome.Data, canceller);

                // The continuation runs only after the auth data is stored; if it fails, Logout
                // removes that data again through Reset.
                var (continued, response) = await ContinueExternalAuthentication(canceller);
                if (!continued || response is null)
                {
                    // FromLoggedInState false skips the PreLogout actions, but PostLogout actions
                    // and Reset still run.
                    await Logout(new LogoutRequest(false), canceller);
                    return new LoginResponse(false);
                }

                if (response.Deactivated)
                {
                    await Logout(new LogoutRequest(false), canceller);
                    return new LoginResponse(false, ContinueExternalAuthenticationOutcomeKind.Deactivated);
                }

                await LifecycleActionsService.PerformActionsForLifecycleEvent(
                    LifecycleEventKind.PostLogin);
                
                return new LoginResponse(true, response.OutcomeKind, response.OverrideNavigationRequest);
            }
            catch (Exception e)
            {
                // Exceptions, cancellation included, are swallowed and reported as an unsuccessful
                // login; the cleanup logout runs without the token so that cancellation cannot
                // stop it.
                SentrySdk.CaptureException(e);
                Logger.Error(e, "Failed to login");

                await Logout(new LogoutRequest(false), CancellationToken.None);
                return new LoginResponse(false);
            }
        }
        
        /// <summary>
        /// Signs out in a fixed order: optional PreLogout actions, the Before callback, the auth
        /// client logout, Reset, PostLogout actions, then the After callback. Callback errors are
        /// logged and swallowed, while errors from the client logout or Reset propagate; a normal
        /// return always reports Success true.
        /// </summary>
        public async Task<LogoutResponse> Logout(LogoutRequest request, CancellationToken canceller = default)
        {
            if (request.FromLoggedInState)
            {
                await LifecycleActionsService.PerformActionsForLifecycleEvent(
                    LifecycleEventKind.PreLogout);
            }
            
            if (request.Before is not null)
            {
                try
                {
                    await request.Before();
                }
                catch (Exception e)
                {
                    SentrySdk.CaptureException(e);
                        
                    Logger.Error(e, "Error while executing logout before action");
                }   
            }
            
            // Cancellation is checked only here, so a cancelled token still lets PreLogout actions
            // and Before run but stops before the client logout.
            canceller.ThrowIfCancellationRequested();
            await AuthClient.Logout(canceller);

            await Reset(canceller);

            await LifecycleActionsService.PerformActionsForLifecycleEvent(
                LifecycleEventKind.PostLogout);
            
            if (request.After is not null)
            {
                try
                {
                    await request.After();
                }
                catch (Exception e)
                {
                    SentrySdk.CaptureException(e);
                        
                    Logger.Error(e, "Error while executing logout after action");
                }   
            }

            return new LogoutResponse(true);
        }

        public async ValueTask Reset(CancellationToken canceller)
        {
            await AuthTokenManager.InvalidateAuthData(canceller);
            await AuthTokenManager.InvalidateAuthToken();

            await Cache.InvalidateAll();

            // Any keys the cache still lists after InvalidateAll are invalidated explicitly; with
            // none left, the call is skipped.
            var keys = await Cache.GetAllKeys();
            if (keys.Count > 0)
            {
                await Cache.Invalidate(keys.ToArray());
            }
            
            // The KeyMaterialKey value is read before RemoveAll and written back afterwards, so it
            // survives a reset; when absent, nothing is restored.
            var keyMaterial = SecureStorage.GetOrDefaultSync<byte[]>("KeyMaterialKey");

            SecureStorage.RemoveAll();

            if (keyMaterial != null)
            {
                await SecureStorage.Set("KeyMaterialKey", keyMaterial);
            }

            await PinService.Reset();
        }

        /// <summary>
        /// Registers a new public key and stores it as fresh auth data. The same request goes out
        /// twice: first with only a new key id, whose reply supplies the user id (Sub), then with
        /// the public key added. Any failure, cancellation included, is logged and swallowed, so
        /// the caller cannot tell whether the key changed.
        /// </summary>
        public async Task RotateKey(bool force, CancellationToken canceller)
        {
            try
            {
                var oldAuthData = await AuthTokenManager.GetAuthData(canceller);

                // Stored auth data with a null Token ends the rotation unless force is set; the
                // auth data saved at the end of this method has a null Token, so a later
                // non-forced call returns here.
                if (oldAuthData != null && oldAuthData.Token == null && !force)
                {
                    return;
                }
                
                
                // The regular token is preferred, with the temporary token as fallback; with no
                // token and no auth data the method returns.
                var token = await AuthTokenManager.GetAuthToken(canceller);
                token ??= await AuthTokenManager.GetTemporaryAuthToken(canceller);

                if (token == null && oldAuthData == null)
                {
                    return;
                }

                // Format "N" gives 32 hex digits without hyphens; this id is also stored as the
                // KeyId.
                var req = new RotateKeyRequestDTO()
                {
                    PublicKeyId = Guid.NewGuid().ToString("N")
                };

                var res = await AuthApi.RotateKey(req, canceller);

                if (res.Sub is null or {Length:0})
                {
                    return;
                }

                // A null Sub or null key stops the rotation; in the latter case the server has
                // seen only the first request.
                var key = KeyManager.Generate();

                if (key == null)
                {
                    return;
                }

                // The key is stored in standard Base64; only the copy sent below is converted, so
                // "ab+/cd==" goes out as "ab-_cd".
                var publicKey = Convert.ToBase64String(key);

                await AuthApi.RotateKey(req with
                {
                    PublicKey = publicKey.Replace('+', '-').Replace('/', '_').Replace("=","") //URL safe base64
                }, canceller);

                // The old auth data is replaced with an empty SecretKey and a null Token, with the
                // server's Sub as UserId.
                await AuthTokenManager.SetAuthData(new AuthData()
                {
                    KeyId = req.PublicKeyId,
                    PublicKey = publicKey,
                    SecretKey = "",
                    Token = null,
                    UserId = res.Sub,
                }, canceller);
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "Failed to rotate key");
            }
        }
        
        /// <summary>
        /// Sends all device details to finish sign-in, then primes onboarding state and the cache
        /// from the reply. Returns (true, reply) on success; any exception, an Error outcome
        /// included, yields (false, null).
        /// </summary>
        private async Task<(bool, ContinueExternalAuthenticationResponseDTO?)> ContinueExternalAuthentication(CancellationToken canceller = default)
        {
            try
            {
                var outcome = await LoginApi.ContinueExternalAuthentication(new ()
                {
                    DeviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All)
                }, canceller);

                // An Error outcome is thrown so it takes the same catch path as a failed call.
                if (outcome.OutcomeKind == ContinueExternalAuthenticationOutcomeKind.Error)
                {
                    throw new Exception("Error while continuing external authentication");
                }

                Logger.Information(
                    "ContinueExternalAuthentication outcome: {AccountStatus}",
                    outcome.OutcomeKind);

                await OnboardingService.PrepareOnboardingStateForAuthenticationResponse(outcome);
                   
                await Cache.Insert("user.profile", outcome.UserProfile);
                
                // The reply's dynamic values are wrapped in a GetDynamicValuesResponseDTO and
                // stored under DynamicValueService's cache key.
                await Cache.Insert(DynamicValueService.CacheKey.ForDynamicValues, new GetDynamicValuesResponseDTO()
                {
                    Values = outcome.DynamicValues
                });

                return (true, outcome);
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "Failed to continue authentication");
                
                return (false, null);
            }
        }
    }

}
