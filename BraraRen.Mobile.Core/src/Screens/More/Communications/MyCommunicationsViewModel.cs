/*
 * Keeps the push-notification setting in step with the device. NotificationsEnabled is derived: it
 * is true only when a non-blank push token exists and the platform reports notifications enabled.
 * UpdateSettings refreshes both inputs on initialisation and on every app resume, so changes made
 * in the device settings show when the user returns. The toggle command either registers for a
 * token or, after confirmation, unregisters it. The derived flag then follows from the resulting
 * token and platform state.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.LifecycleNotifier;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.Communications
{
    public class MyCommunicationsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each service is held as a Lazy and resolved on the first read of its matching property.
        /// </summary>
        private readonly Lazy<IPushNotificationService> _pushNotificationServiceFactory;
        private readonly Lazy<IApplicationStateService> _applicationStateService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<ILifecycleNotifier> _lifecycleNotifier;
        
        private string _pushToken;
        private bool _platformNotificationsEnabled;
        private bool _notificationsEnabled;
        private List<CustomerPreferenceDTO> _customerPreferenceList;
        private bool _isBusy;
        
        protected IPushNotificationService PushNotificationService => _pushNotificationServiceFactory.Value;
        public IApplicationStateService ApplicationStateService => _applicationStateService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        public ILifecycleNotifier LifecycleNotifier => _lifecycleNotifier.Value;

        public string PushToken
        {
            get => _pushToken;
            set => this.RaiseAndSetIfChanged(ref _pushToken, value);
        }
        
        public bool PlatformNotificationsEnabled
        {
            get => _platformNotificationsEnabled;
            set => this.RaiseAndSetIfChanged(ref _platformNotificationsEnabled, value);
        }
        
        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set => this.RaiseAndSetIfChanged(ref _notificationsEnabled, value);
        }
        
        public List<CustomerPreferenceDTO> CustomerPreferenceList
        {
            get => _customerPreferenceList;
            set => this.RaiseAndSetIfChanged(ref _customerPreferenceList, value);
        }
        
        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public ReactiveCommand<Unit, Unit> TogglePushNotificationStatusCommand { get; set; }

        public MyCommunicationsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IPushNotificationService> pushNotificationServiceFactory,
            Lazy<IApplicationStateService> applicationStateService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<ILifecycleNotifier> lifecycleNotifier) : base(loggerFactory, navigationServiceFactory)
        {
            _pushNotificationServiceFactory = pushNotificationServiceFactory;
            _applicationStateService = applicationStateService;
            _mobileDialogService = mobileDialogService;
            _lifecycleNotifier = lifecycleNotifier;

            TogglePushNotificationStatusCommand = CreateCommand(TogglePushNotificationStatus);

            
            // WhenAnyValue emits the current pair on subscription and again whenever either value
            // changes. Both operands are always evaluated, and the result matches a logical AND.
            // For example, token "abc" with the platform disabled gives false, and a
            // whitespace-only token with the platform enabled also gives false.
            this.WhenAnyValue(x => x.PushToken, x =>x.PlatformNotificationsEnabled, (t, b) => !string.IsNullOrWhiteSpace(t) & b)
                .Subscribe(x => NotificationsEnabled = x)
                .DisposeWith(Disposables);

            // Every resume re-reads token and platform state. The subscription is tied to
            // Disposables, so it ends when the view model's disposables are disposed.
            LifecycleNotifier.Resume.Subscribe(_ =>
                {
                    UpdateSettings();
                }).DisposeWith(Disposables);
        }
        
        

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            // Reads token and platform state so the switch reflects the device as soon as the page
            // initialises.
            UpdateSettings();
        }

        
        /// <summary>
        /// Both assignments go through property setters, so each triggers a re-evaluation of
        /// NotificationsEnabled. The final value does not depend on their order.
        /// </summary>
        private async Task UpdateSettings()
        {
            // Get current push token for device.
            PushToken = PushNotificationService.GetCurrentPushToken();
            
            // Get current push notification status
            PlatformNotificationsEnabled = ApplicationStateService.AreNotificationsEnabled();

        }

        private async Task TogglePushNotificationStatus(CancellationToken arg)
        {
            // Branches on the derived flag rather than on the switch, so the action is the
            // opposite of the state the user currently sees.
            if (!NotificationsEnabled)
            {
                // Either current push token or personal push preference is disabled, so need to show the native notification popup in order to register for 
                // push notifications and enable all notification.
                PushToken = await PushNotificationService.RegisterForPushNotifications(arg);
                
                // Get the current push notification status
                PlatformNotificationsEnabled = ApplicationStateService.AreNotificationsEnabled();

                // Re-checked after registration. If the token is still blank or the platform still
                // reports notifications disabled, the flag stays false and an alert is shown. The
                // alert is not awaited, so the command finishes without waiting for it to be
                // dismissed.
                if (!NotificationsEnabled)
                {
                    MobileDialogService.DisplayNativeAlertAsync(
                            "Failed to enable notifications",
                            $"Please ensure push notifications are not disabled by your device settings and/or your notification settings for braraRen, and try again.",
                            "Ok")
                        .FireAndForgetSafeAsync();
                }
            }
            else
            {
                // Push notifications currently enabled, so we need to prompt the user if they really want to disable.
                var result = await MobileDialogService.DisplayNativeAlertAsync(
                    "Disable Push Notifications?",
                    $"Are you sure you want to disable push notifications? By doing so, you will miss real-time updates and messages from your pharmacy.",
                    "Yes", "No");

                // Choosing "No" leaves the token and flag unchanged and returns before the log
                // line.
                if (!result)
                    return;

                // The token is re-read from the service rather than cleared locally, so
                // NotificationsEnabled turns false only if the service no longer reports a token.
                await PushNotificationService.UnregisterDevicePushToken(null, true, arg);
                PushToken = PushNotificationService.GetCurrentPushToken();
            }

            // Reached after any registration attempt, successful or not, and after a confirmed
            // disable.
            Logger.Information("Push token is now {PushToken}", PushToken);
        }
    }
}
