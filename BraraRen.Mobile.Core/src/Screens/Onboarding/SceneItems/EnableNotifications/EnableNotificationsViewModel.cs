/*
 * Drives the notifications onboarding step through the external proceed button, which is offered
 * as a primary Continue. Tapping it, or the screen animating away, runs
 * TryRegisterForPushNotifications. That method disables the button while the push notification
 * service is asked for a token. It shows a native alert when no token comes back or the request
 * throws. The tap handler returns Continue after the attempt, so a declined or failed request does
 * not hold up onboarding.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Pin;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.EnableNotifications
{
    public class EnableNotificationsViewModel : ViewModelBase,
        IControlExternalProceedButton,
        IAnimateTransitions
    {
        private readonly IMobileDialogService _mobileDialogService;
        private readonly IPushNotificationService _pushNotificationService;
        /// <summary>
        /// Kept from injection; in this class it is only logged.
        /// </summary>
        private OnboardingState _onboardingState;

        public EnableNotificationsViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, OnboardingState onboardingState, Lazy<IPinService> pinServiceFactory, IMobileDialogService mobileDialogService, IPushNotificationService pushNotificationService) : base(loggerFactory, navigationServiceFactory)
        {
            _onboardingState = onboardingState;
            _mobileDialogService = mobileDialogService;
            _pushNotificationService = pushNotificationService;
            Logger.Information("{@OnboardingState}", onboardingState);
        }
        
        /// <summary>
        /// Initial button look offered to the host: primary style, labelled Continue.
        /// </summary>
        public SelrefenButtonState GetDesiredState()
        {
            return new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue");
        }

        /// <summary>
        /// Assigned by the host. TryRegisterForPushNotifications calls it without a null check, so
        /// it must be set before the button is tapped or the screen disappears.
        /// </summary>
        public IExternalProceedButtonStateController ProceedButtonStateController { get; set; }

        private async Task TryRegisterForPushNotifications()
        {
            // Switches the button to a disabled Requesting... state for the duration of the
            // request.
            ProceedButtonStateController.SetState(new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Requesting..."));

            try
            {
                // A null token is treated as the user declining, and the alert tells them how to
                // turn notifications on later.
                var pushToken = await _pushNotificationService.RegisterForPushNotifications();

                // If the push token is empty; Inform the user
                if (pushToken == null)
                {
                    await _mobileDialogService.DisplayNativeAlertAsync("Notifications not enabled",
                        "If you change your mind later, enable notifications for braraRen in your device settings.", "Got it");
                    return;
                }
            }
            catch (Exception e)
            {
                // Do not show an error or log anything if FCM is not setup
                if (e.ToString().Contains("Default FirebaseApp is not initialized"))
                    return;
                
                // Any other exception is logged and reported with an alert but not rethrown, so
                // the caller still goes on to Continue.
                Logger.Error(e, "An error occurred when requesting push token");
                await _mobileDialogService.DisplayNativeAlertAsync("Couldn't enable notifications",
                    "Please check your device settings and enable notifications for braraRen if desired.", "Got it");
            }
        }
        public Task AnimateAppearing()
        {
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Leaving the screen also triggers the registration request. The disappearing animation
        /// completes only once the request and any alert have finished.
        /// </summary>
        public Task AnimateDisappearing()
        {
            return TryRegisterForPushNotifications();
        }
        
        /// <summary>
        /// Waits for the whole registration attempt, including any alert, before letting the step
        /// continue.
        /// </summary>
        public async Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap() 
        {
            await TryRegisterForPushNotifications();
            return ExternalProceedButtonInterceptOutcome.Continue;
        }
    }
}
