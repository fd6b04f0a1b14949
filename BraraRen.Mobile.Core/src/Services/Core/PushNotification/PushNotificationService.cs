/*
 * Turns push notifications into in-app navigation and keeps the device's push token registered
 * with the user API. A tap is parsed into a category and identifiers and mapped to a handler that
 * opens a store's messages, selects a tab or opens a URL, and that handler runs only if a cached
 * user profile exists. While the PIN entry screen is visible, the navigation is stored as one
 * pending request that DequeuePendingNotificationNavigationRequest hands out once and clears.
 * Registration temporarily hooks the provider's token callbacks, waits for a token or an error,
 * restores the hooks and posts the token to the API. The token is persisted in secure storage
 * under PushTokenKey through the provider's save and retrieve callbacks.
 */
using System.Collections.Immutable;
using System.Text.Json;
using CustomerApi.Shared.DTO.Messaging;
using Microsoft.Extensions.Configuration;
using BraraRen.ApiClient;
using BraraRen.DTO.Device;
using BraraRen.DTO.Navigation;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Messaging;
using BraraRen.Mobile.Core.Screens.More;
using BraraRen.Mobile.Core.Screens.PIN;
using BraraRen.Mobile.Core.Screens.Scripts;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.DeviceId;
using BraraRen.Mobile.Core.Services.User;
using NodaTime;
using Plugin.PushNotification;
using Prism.Common;
using Prism.Navigation;
using Serilog;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification
{
    public class PushNotificationService : ServiceBase<PushNotificationService>, IPushNotificationService
    {
        /// <summary>
        /// Only one pending request is kept, so a later notification tapped while the PIN screen
        /// shows overwrites the earlier one.
        /// </summary>
        private NavigationRequestDTO? _pendingNotificationNavigationRequest;

        /// <summary>
        /// Read-and-clear: the first call after a deferred navigation returns it, and later calls
        /// return null until another request is deferred.
        /// </summary>
        public NavigationRequestDTO? DequeuePendingNotificationNavigationRequest()
        {
            var pending = _pendingNotificationNavigationRequest;
            _pendingNotificationNavigationRequest = null;
            return pending;
        }

        /// <summary>
        /// Checks the current view model in order: the PIN screen defers the request, no view model
        /// drops it, an open message list for the same store only refetches, and anything else
        /// navigates through that view model's navigation service on the main thread.
        /// </summary>
        public async Task LaunchToStoreMessages(string storeId)
        {
            var (_, currentVm) = ApplicationStateService.GetCurrentPageAndViewModel();

            // The message list DTO carries only the store id, with StoreName set to a single space
            // and Messages null.
            var nr = new NavigationRequestDTO()
            {
                Route = nameof(StoreMessagesPage),
                NavigationParameters =
                {
                    {
                        nameof(CustomerMessageListDTO),
                        new CustomerMessageListDTO {StoreId = storeId!, StoreName = " ", Messages = null}
                    }
                },
                EmbedInNavigationController = true,
                NavigationMethod = NavigationMethod.Push
            };

            if (currentVm is EnterPinViewModel)
            {
                _pendingNotificationNavigationRequest = nr;

                return;
            }

            if (currentVm is null)
                return;

            // Refreshing in place avoids pushing another page for the store whose messages are
            // already on screen.
            if (currentVm is StoreMessagesViewModel svm && svm.StoreId == storeId)
            {
                svm.FetchCommand.Execute().Subscribe();
                return;
            }

            // Navigation touches the UI, so it is marshalled to the main thread and awaited there.
            await Device.InvokeOnMainThreadAsync(async () => await currentVm.NavigationService.NavigateAsync(
                nr.Route,
                nr.NavigationParameters.ToNavigationParameters(),
                nr.NavigationMethod == NavigationMethod.Push
            ));
        }
        /// <summary>
        /// Selects the More tab with a ThenNavigateTo parameter describing a follow-up route to the
        /// health programs home in Invitations mode; deferral while the PIN screen shows is handled
        /// inside TrySelectTab.
        /// </summary>
        private async Task LaunchToHealthProgramInvitation(string? healthProgramInvitationId)
        {
            var (_, currentVm) = ApplicationStateService.GetCurrentPageAndViewModel();

            await TrySelectTab(nameof(MorePage), new Dictionary<string, object?>
            {
                {
                    "ThenNavigateTo", new NavigationRequestDTO()
                    {
                        Route = "HealthProgramsHomePage",
                        NavigationParameters =
                        {
                            ["HealthProgramMode"] = Screens.HealthProgram.Home.HealthProgramHomeMode.Invitations
                        }
                    }
                },
            });
        }

        /// <summary>
        /// Same path as the invitation case, but the follow-up route asks for Active mode.
        /// </summary>
        private async Task LaunchToHealthProgramInstance(string? healthProgramInstanceId)
        {
            var (_, currentVm) = ApplicationStateService.GetCurrentPageAndViewModel();

            await TrySelectTab(nameof(MorePage), new Dictionary<string, object?>
            {
                {
                    "ThenNavigateTo", new NavigationRequestDTO()
                    {
                        Route = "HealthProgramsHomePage",
                        NavigationParameters =
                        {
                            ["HealthProgramMode"] = Screens.HealthProgram.Home.HealthProgramHomeMode.Active
                        }
                    }
                },
            });
        }

        /// <summary>
        /// A URL tapped while the PIN screen shows is deferred as an External request; otherwise it
        /// opens in the embedded browser, provided some view model is current.
        /// </summary>
        public async Task LaunchUrl(string? url)
        {
            var (_, currentVm) = ApplicationStateService.GetCurrentPageAndViewModel();

            if (currentVm is EnterPinViewModel)
            {
                _pendingNotificationNavigationRequest = new NavigationRequestDTO()
                {
                    Route = url!,
                    NavigationMethod = NavigationMethod.External
                };
                return;
            }

            if (currentVm is null)
                return;

            await Browser.OpenInEmbeddedBrowserAsync(url!);
        }

        /// <summary>
        /// Copies the optional parameters into NavigationParameters for immediate use, while a
        /// deferred request keeps the original dictionary, which is null when no parameters were
        /// given.
        /// </summary>
        private async Task TrySelectTab(string tabName, Dictionary<string, object?>? parameters = null)
        {
            var (_, currentVm) = ApplicationStateService.GetCurrentPageAndViewModel();

            var navigationParameters = new NavigationParameters();
            if (parameters is not null)
            {
                foreach (var (key, value) in parameters)
                {
                    navigationParameters.Add(key, value);
                }
            }

            if (currentVm is EnterPinViewModel)
            {
                _pendingNotificationNavigationRequest = new NavigationRequestDTO()
                {
                    Route = tabName,
                    NavigationMethod = NavigationMethod.Tab,
                    NavigationParameters = parameters
                };

                return;
            }

            if (currentVm is null)
                return;

            // Switches tabs through the current view model's navigation service, passing the
            // copied parameters.
            await currentVm.NavigationService.SelectSelrefenTabAsync(tabName, navigationParameters);
        }

        /// <summary>
        /// Secure storage key under which the provider's SaveToken callback stores the token and
        /// from which GetCurrentPushToken and RetrieveSavedToken read it.
        /// </summary>
        public const string PushTokenKey = "push-token";

        /// <summary>
        /// Every dependency is held as a Lazy and resolved only on first use of its property.
        /// </summary>
        public IUserApi UserApi => _userApiFactory.Value.Api;
        public IUserService UserService => _userService.Value;
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        private readonly Lazy<IUserService> _userService;

        private readonly Lazy<IPushNotification> _pushNotificationFactory;
        protected IPushNotification PushProvider => _pushNotificationFactory.Value;

        private readonly Lazy<ISecureStorage> _secureStorageFactory;
        protected ISecureStorage SecureStorage => _secureStorageFactory.Value;

        private readonly Lazy<IClock> _clockFactory;
        protected IClock Clock => _clockFactory.Value;

        private readonly Lazy<IDeviceIdProvider> _deviceIdProviderFactory;
        protected IDeviceIdProvider DeviceIdProvider => _deviceIdProviderFactory.Value;

        public IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProvider.Value;
        private readonly Lazy<IDeviceDetailProvider> _deviceDetailProvider;

        public IApplicationStateService ApplicationStateService => _applicationStateService.Value;
        private readonly Lazy<IApplicationStateService> _applicationStateService;

        public Xamarin.Essentials.Interfaces.IBrowser Browser => _browser.Value;
        private readonly Lazy<Xamarin.Essentials.Interfaces.IBrowser> _browser;

        public PushNotificationService(
            Lazy<ILogger> loggerFactory,
            Lazy<IPushNotification> pushNotificationFactory,
            Lazy<ISecureStorage> secureStorageFactory,
            Lazy<IClock> clockFactory,
            Lazy<IDeviceIdProvider> deviceIdProviderFactory,
            Lazy<IDeviceDetailProvider> deviceDetailProvider,
            Lazy<IRefitApiFactory<IUserApi>> userApiFactory,
            Lazy<IApplicationStateService> applicationStateService,
            Lazy<Xamarin.Essentials.Interfaces.IBrowser> browser,
            Lazy<IUserService> userService
        ) : base(loggerFactory)
        {
            _secureStorageFactory = secureStorageFactory;
            _clockFactory = clockFactory;
            _deviceIdProviderFactory = deviceIdProviderFactory;
            _deviceDetailProvider = deviceDetailProvider;
            _userApiFactory = userApiFactory;
            _applicationStateService = applicationStateService;
            _browser = browser;
            _userService = userService;

            // Wraps the provider so the first access also wires token persistence and, only on
            // iOS, the opened and received events; the default Lazy runs this factory once, so the
            // handlers are attached a single time.
            _pushNotificationFactory = new Lazy<IPushNotification>(() =>
            {
                var pn = pushNotificationFactory.Value;

                pn.SaveToken = (t) => { SecureStorage.SetSync(PushTokenKey, t); };
                pn.RetrieveSavedToken = () => { return SecureStorage.GetOrDefaultSync<string?>(PushTokenKey); };

                if (ApplicationStateService.RuntimePlatform == "iOS")
                {
                    pn.OnNotificationOpened += (_, args) => { OnLaunchedFromNotification(args.Data); };
                    // On iOS a received notification is routed to the tap handler, while the
                    // opened event goes to OnLaunchedFromNotification.
                    pn.OnNotificationReceived += (_, args) => { OnNotificationTapped(args.Data); };
                }

                return pn;
            });

            // NOTE: This is an "eager" function. It will get the instance to register the events
            // right away so they are in place before the app starts handling notifications.
            _ = _pushNotificationFactory.Value;
        }

        /// <summary>
        /// Returns the last token saved through the provider's SaveToken callback, or whatever the
        /// storage lookup yields once UnregisterDevicePushToken has removed the key.
        /// </summary>
        public string? GetCurrentPushToken()
        {
            return SecureStorage.GetOrDefaultSync<string?>(PushTokenKey);
        }

        /// <summary>
        /// Returns null when the permission check fails, when the provider reports a non-simulator
        /// error, or when posting the token to the API throws, in which case the provider is also
        /// unregistered. The base EnsurePermissionsCheck returns true, so only an override can stop
        /// at the first step.
        /// </summary>
        public async Task<string?> RegisterForPushNotifications(CancellationToken canceller = default)
        {
            if (!await EnsurePermissionsCheck())
            {
                return null;
            }

            // The token can arrive by two routes, the save callback or the refresh event;
            // TrySetResult lets whichever fires first complete the wait and ignores the rest.
            var tcs = new TaskCompletionSource<string?>();
            void OnToken(object? sender, PushNotificationTokenEventArgs args) => tcs.TrySetResult(args.Token);

            // The original SaveToken is captured so the wrapper still persists the token while
            // also completing the wait, and it is put back once the wait ends.
            var saveToken = PushProvider.SaveToken;
            PushProvider.SaveToken = (t) =>
            {
                saveToken(t);
                OnToken(null, new PushNotificationTokenEventArgs(t));
            };

            PushProvider.OnTokenRefresh += OnToken;

            void OnError(object? sender, PushNotificationErrorEventArgs error)
            {
                Logger.Error("Push notification error: {Type} {Message}", error.Type, error.Message);

                // By default, Firebase does not give us a token when the app is running under the
                // simulator. We give it a fake device id instead.
                if (error.Message.Contains("remote notifications are not supported in the simulator"))
                {
                    // Saves the device-id based value through the original callback, bypassing the
                    // wrapper, and then reports whatever PushProvider.Token returns.
                    saveToken("simulator::" + DeviceIdProvider.GetDeviceId());
                    OnToken(null, new PushNotificationTokenEventArgs(PushProvider.Token));
                    return;
                }

                // Any other error ends the wait with null, which leads to the warning below and a
                // null result.
                tcs.TrySetResult(null);
            }

            PushProvider.OnNotificationError += OnError;

            // The handlers are attached before this call so a token or error raised during or
            // after it is caught.
            PushProvider.RegisterForPushNotifications();

            // The wait finishes only when a token or error callback fires; the canceller is used
            // later, for the API call.
            var token = await tcs.Task;

            // Detaching and restoring SaveToken keeps later token refreshes away from this
            // completed source and leaves the provider as the constructor configured it.
            PushProvider.OnTokenRefresh -= OnToken;
            PushProvider.OnNotificationError -= OnError;
            PushProvider.SaveToken = saveToken;

            Logger.Information("Register for push notification result: {Token}", token);

            try
            {
                if (token is not null)
                {
                    await RegisterDevicePushToken(token, canceller);
                }
                else
                {
                    Logger.Warning("Failed to register for push notifications");
                }
            }
            catch (Exception)
            {
                // Any exception from the API registration is treated as no registration, so the
                // caller receives null and the provider is unregistered as well.
                token = null;

                // Forget we ever registered
                PushProvider.UnregisterForPushNotifications();
            }

            return token;
        }

        /// <summary>
        /// Sends the platform, type and identifier from the full device details with the token;
        /// PushProviderIdentifier is left null.
        /// </summary>
        private async Task RegisterDevicePushToken(string token, CancellationToken canceller = default)
        {
            var deviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All);

            // NOTE: We are always providing the device platform, even though the mobile backend is not
            // required to save it. But we will do so just in case there was ever a situation where
            // a push token is from Android but we never stored the device platform in that API.

            await UserApi.RegisterPushToken(new RegisterPushTokenRequestDTO
            {
                DevicePlatform = deviceDetails.DevicePlatform,
                DeviceType = deviceDetails.DeviceType,
                DeviceIdentifier = deviceDetails.DeviceIdentifier,
                PushToken = token,
                PushProviderIdentifier = null
            }, canceller);
        }

        /// <summary>
        /// The token is captured first because local unregistering and key removal run before the
        /// API call. The API is skipped when notifyApi is false or the provider has no token, while
        /// the local cleanup happens in every case.
        /// </summary>
        public async Task UnregisterDevicePushToken(string? reason = null, bool notifyApi = true,
            CancellationToken canceller = default)
        {
            var pushToken = PushProvider.Token;

            PushProvider.UnregisterForPushNotifications();
            SecureStorage.Remove(PushTokenKey);

            if (notifyApi && pushToken is not null)
            {
                var deviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All);

                await UserApi.UnregisterPushToken(new UnregisterPushTokenRequestDTO
                {
                    DeviceIdentifier = deviceDetails.DeviceIdentifier,
                    PushToken = pushToken,
                    Reason = reason,
                }, canceller);
            }
        }

        private void OnLaunchedFromNotification(IDictionary<string, object> data)
        {
        }

        /// <summary>
        ///     The user tapped on the cellular notification banner.
        /// </summary>
        public void OnNotificationTapped(IDictionary<string, object> data)
        {
            // ext may arrive as a JSON string, which is parsed into a string map, or already as a
            // string dictionary, which then replaces that result; when it is absent or of another
            // type the map is empty. For example, ext = {"category":"order"} gives category order
            // and null for every other key.
            var ext = data!.TryGetValue("ext", out var extValue) && extValue is string extJson
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(extJson!)
                : new Dictionary<string, string>();
            ext = (data!.TryGetValue("ext", out var value) && value is Dictionary<string, string> dict) ? dict : ext;

            var category = ext.GetValueOrDefault("category");

            var storeId = ext.GetValueOrDefault("store_id");
            var orderId = ext.GetValueOrDefault("order_id");
            var launchUrl = ext.GetValueOrDefault("launch_url");
            var kind = ext.GetValueOrDefault("kind");
            var healthProgramInstanceId = ext.GetValueOrDefault("health_program_instance_id");
            var healthProgramInvitationId = ext.GetValueOrDefault("health_program_invitation_id");

            // Cases are tried in order: a message needs a health program kind together with its
            // id, otherwise a store id; then any category with a launch_url opens it; order and
            // medication select tabs only when no launch_url is present. Example: category order
            // with a launch_url opens the URL, not the dashboard, while a message with both a
            // store id and a launch_url opens the store's messages.
            Func<Task> currentPageHandler = category switch
            {
                "message" when kind is "health_program_invitation" && healthProgramInvitationId is not null =>
                    () => LaunchToHealthProgramInvitation(healthProgramInvitationId),
                "message" when kind is "health_program_content" && healthProgramInstanceId is not null =>
                    () => LaunchToHealthProgramInstance(healthProgramInstanceId),
                "message" when storeId is not null => () => LaunchToStoreMessages(storeId),
                _ when launchUrl is not null => () => LaunchUrl(launchUrl),
                "order" => () => TrySelectTab(nameof(DashboardPage)),
                "medication" => () => TrySelectTab(nameof(ScriptListPage)),
                _ => () => Task.CompletedTask
            };

            // Execute the actual handling of the tap only after the app is registered (user is logged in)
            ExecuteIfRegistered(currentPageHandler).FireAndForgetSafeAsync();


            // Log the event
            AnalyticsService.Instance.LogEvent("notification-tapped", new Dictionary<string, object?>
            {
                ["category"] = category
            }.ToImmutableDictionary()).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Copies the data into a dictionary, which is empty when data is null, and lets the
        /// visible view model decide; no view model or an exception from it returns false, meaning
        /// the notification was not handled.
        /// </summary>
        public bool OnNotificationReceivedInForeground(IDictionary<string, string?> data)
        {
            var extData = data?.ToDictionary(x => x.Key, x => x.Value) ?? new();

            var category = extData.GetValueOrDefault("category");

            var visibleVm = ApplicationStateService.GetCurrentPageAndViewModel().viewModel;
            try
            {
                return visibleVm?.OnNotificationReceived(category, extData) ?? false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to handle notification received in foreground");
                return false;
            }
        }

        /// <summary>
        /// Virtual so derived classes can ask the user for permission; this version grants it
        /// without prompting.
        /// </summary>
        public virtual Task<bool> EnsurePermissionsCheck()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Registration here means a cached user profile exists; without one the handler is never
        /// invoked and the tap only gets logged.
        /// </summary>
        private async Task<Task> ExecuteIfRegistered(Func<Task> task)
        {
            var registered = await UserService.GetCachedUserProfile() is not null;
            return registered ? task() : Task.CompletedTask;
        }
    }
}
