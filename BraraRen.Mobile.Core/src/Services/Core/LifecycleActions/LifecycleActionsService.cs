/*
 * Runs a fixed list of named async actions for each app lifecycle event. The list depends on the
 * event kind and, for startup, on whether the user is logged in. Login state is read once, before
 * the list is built. Actions run one at a time in list order, and a failing action is logged and
 * skipped so the actions after it still run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.DTO.Device;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Services.Core.Feature.FeatureFetcher;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.Core.SessionId;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Services.User.Operations;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.LifecycleActions
{
    public class LifecycleActionsService : ServiceBase<LifecycleActionsService>, ILifecycleActionsService
    {
        /// <summary>
        /// Each dependency is resolved on first access to its property, so an event only resolves
        /// the services its actions touch.
        /// </summary>
        private readonly Lazy<IFeatureFetcher> _featureFetcherFactory;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<ISessionIdProvider> _sessionIdProvider;
        private readonly Lazy<IDynamicValueService> _dynamicValueService;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IPushNotificationService> _pushNotificationService;
        private readonly Lazy<IApplicationStateService> _applicationStateService;

        protected IFeatureFetcher FeatureFetcher => _featureFetcherFactory.Value;
        protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public IOrderService OrderService => _orderService.Value;
        public ISessionIdProvider SessionIdProvider => _sessionIdProvider.Value;
        public IDynamicValueService DynamicValueService => _dynamicValueService.Value;
        public IUserService UserService => _userService.Value;
        public IPushNotificationService PushNotificationService => _pushNotificationService.Value;
        public IApplicationStateService ApplicationStateService => _applicationStateService.Value;

        public LifecycleActionsService(
            Lazy<ILogger> loggerFactory,
            Lazy<IFeatureFetcher> featureFetcherFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<IOrderService> orderService,
            Lazy<ISessionIdProvider> sessionIdProvider,
            Lazy<IDynamicValueService> dynamicValueService,
            Lazy<IUserService> userService,
            Lazy<IPushNotificationService> pushNotificationService,
            Lazy<IApplicationStateService> applicationStateService)
            : base(loggerFactory)
        {
            _featureFetcherFactory = featureFetcherFactory;
            _authenticationServiceFactory = authenticationServiceFactory;
            _orderService = orderService;
            _sessionIdProvider = sessionIdProvider;
            _dynamicValueService = dynamicValueService;
            _userService = userService;
            _pushNotificationService = pushNotificationService;
            _applicationStateService = applicationStateService;
        }

        public async Task PerformActionsForLifecycleEvent(LifecycleEventKind lifecycleEvent)
        {
            // A failure here is outside the per-action catch and propagates to the caller.
            var isLoggedIn = await AuthenticationService.IsLoggedIn(false);
            Logger.Information("Performing '{LifecycleKind}' actions", lifecycleEvent);
            // The iterator is lazy: each action is produced just before it is awaited.
            foreach (var (actionIdentifier, action) in GetActionsForLifecycleEvent(lifecycleEvent, isLoggedIn))
            {
                try
                {
                    Logger.Information("Performing action '{ActionIdentifier}' for lifecycle event {LifecycleEvent}", actionIdentifier, lifecycleEvent.ToString());
                    await action();
                }
                catch (Exception e)
                {
                    // Only the awaited action is covered; the loop goes on to the next action.
                    Logger.Error(e, "An error occurred when performing action '{ActionIdentifier}' for lifecycle event {LifecycleEvent}", actionIdentifier, lifecycleEvent.ToString());
                }
            }
        }


        /// <summary>
        /// Event kinds without a case yield nothing, so PerformActionsForLifecycleEvent just logs
        /// and returns.
        /// </summary>
        private IEnumerable<(string ActionIdentifier, Func<Task> Action)> GetActionsForLifecycleEvent(LifecycleEventKind lifecycleEvent, bool isLoggedIn)
        {
            switch (lifecycleEvent)
            {
                case LifecycleEventKind.Startup:
                    // A logged-in startup gets four actions; a logged-out startup gets only the
                    // push-token unregistration.
                    if (isLoggedIn)
                    {
                        // Runs only when a cached profile exists, and submits on the main thread.
                        yield return ("update-device-details",
                            () => WhenUserProfileCached(UserService,
                                () => Device.InvokeOnMainThreadAsync(() => UserService.SubmitDeviceDetails(new SubmitDeviceDetailsRequest(null)))));

                        yield return ("get-dynamic-values", () => DynamicValueService.FetchDynamicValues());
                        // Rotation is not forced and is likewise skipped without a cached profile.
                        yield return ("upgrade-auth", () => WhenUserProfileCached(UserService,
                            () => AuthenticationService.RotateKey(force: false)));
                        // ClearBadge is synchronous, so it is wrapped to return a completed task.
                        yield return ("clear-badge", () =>
                        {
                            ApplicationStateService.ClearBadge();
                            return Task.CompletedTask;
                        });
                    }
                    else
                    {
                        // The reason text passed here is "unauthenticated launch", while logout
                        // passes "logout".
                        yield return ("unregister-push-token", () => PushNotificationService.UnregisterDevicePushToken("unauthenticated launch"));
                    }

                    break;
                case LifecycleEventKind.PreLogin:
                    // Sets the session id before login begins.
                    yield return ("set-sessionid", () => SessionIdProvider.SetSessionId());
                    break;
                case LifecycleEventKind.PostLogin:
                    // Dynamic values are fetched again once login completes.
                    yield return ("get-dynamic-values", () => DynamicValueService.FetchDynamicValues());
                    break;
                case LifecycleEventKind.PreLogout:
                    // The push token is unregistered before the device details, while the user is
                    // still logged in.
                    yield return ("unregister-push-token", () => PushNotificationService.UnregisterDevicePushToken("logout"));
                    yield return ("unregister-device-details", () => UserService.UnregisterDeviceDetails(new UnregisterDeviceDetailsDetailsRequest("Logout")));
                    break;
                case LifecycleEventKind.PostLogout:
                    // The order is cleared before the session id; false is passed to ClearOrder.
                    yield return ("clear-order", () => OrderService.ClearOrder(false));
                    yield return ("clear-sessionid", () => SessionIdProvider.ClearSessionId());
                    break;
                case LifecycleEventKind.Resume:
                    // Resume only clears the badge.
                    yield return ("clear-badge", () =>
                    {
                        ApplicationStateService.ClearBadge();
                        return Task.CompletedTask;
                    });
                    break;
            }
        }

        /// <summary>
        /// Starts and awaits the given action only when a cached user profile exists.
        /// </summary>
        internal static async Task WhenUserProfileCached(IUserService userService, Func<Task> action)
        {
            // A null profile means the action is never invoked and the task completes normally.
            if (await userService.GetCachedUserProfile() != null)
            {
                await action();
            }
        }
    }
}
