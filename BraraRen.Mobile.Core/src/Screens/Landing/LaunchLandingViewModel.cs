/*
 * Routes the user onward as soon as the landing screen appears. It tries an absolute navigation to
 * the tab host; if that fails, it reports the exception to Sentry, alerts the user, logs out and
 * asks the launch routing service for a fresh destination. Services are held as Lazy factories and
 * resolved only when first read, so the dialog, authentication and routing services are not
 * created when the first navigation succeeds.
 */
using System;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using Prism.Navigation;
using Sentry;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Landing
{
    public class LaunchLandingViewModel : ObservableViewModelBase
    {
        readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        
        readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
        protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;

        public LaunchLandingViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ILaunchRoutingService> launchRoutingServiceFactory) 
            : base(loggerFactory, navigationServiceFactory)
        {
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _authenticationServiceFactory = authenticationServiceFactory;
            _launchRoutingServiceFactory = launchRoutingServiceFactory;
        }

        /// <summary>
        /// async void because it overrides a void navigation callback; exceptions thrown after an
        /// await are not observed by the caller.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // The triple-slash absolute URI makes Prism replace the whole navigation stack, so the
            // landing page is not left behind the tabs.
            var navigationResult = await NavigationService.NavigateAsync("brararen:///BraraRenTabHostPage");

            if (navigationResult.Success)
            {
                // all good, we're done
                return;
            }
            
            SentrySdk.CaptureException(navigationResult.Exception);
            await MobileDialogService.DisplayNativeAlertAsync("Yikes!",
                "Something went wrong, please try again.", "Start Over");
            
            // Logout is awaited before routing, so the new launch destination is worked out after
            // the session is cleared.
            await AuthenticationService.Logout(new LogoutRequest(), default);
            await LaunchRoutingService.DetermineLaunchDestination(new LaunchContext()).Navigate(NavigationService, true);
        }
    }
}
