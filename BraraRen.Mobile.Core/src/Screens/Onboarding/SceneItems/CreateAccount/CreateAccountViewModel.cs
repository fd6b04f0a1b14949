/*
 * Runs the account-creation step of onboarding when its scene item appears, and publishes the
 * result through Outcome for the view to animate. CreateAccount builds a request from the shared
 * OnboardingState and device details, sends it, and refreshes the user profile. On success it
 * rotates the key, pauses, and calls SetResponse to hand control back. StartOverCommand logs out
 * and navigates to the launch destination instead.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Services.Account;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.CreateAccount
{
    public class CreateAccountViewModel : ViewModelBase, ISetSceneItemResponse, ISceneItemOnAppearing
    {
        /// <summary>
        /// Shared onboarding data; its RegistrationDetails and RegistrationPreferences are read
        /// when the request is built.
        /// </summary>
        readonly OnboardingState _onboardingState;
        readonly Lazy<IAccountService> _accountServiceFactory;
        readonly Lazy<IDeviceDetailProvider> _deviceDetailProviderFactory;
        readonly Lazy<IUserService> _userService;
        readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        readonly Lazy<ILaunchRoutingService> _launchServiceFactory;
        CreateAccountResponseDTO _outcome;

        /// <summary>
        /// Each service is resolved from its Lazy on first access through these properties, not at
        /// construction.
        /// </summary>
        protected IAccountService AccountService => _accountServiceFactory.Value;
        protected IDeviceDetailProvider DeviceDetailProvider => _deviceDetailProviderFactory.Value;
        public IUserService UserService => _userService.Value;
        public IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public ILaunchRoutingService LaunchService => _launchServiceFactory.Value;

        public ReactiveCommand<Unit, Unit> StartOverCommand { get; set; }

        public CreateAccountViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            OnboardingState onboardingState,
            Lazy<IDeviceDetailProvider> deviceDetailProviderFactory,
            Lazy<IAccountService> accountServiceFactory,
            Lazy<IEmail> emailFactory,
            Lazy<IUserService> userService,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ILaunchRoutingService> launchServiceFactory) :
            base(loggerFactory, navigationServiceFactory)
        {
            _onboardingState = onboardingState;
            _accountServiceFactory = accountServiceFactory;
            _userService = userService;
            _authenticationServiceFactory = authenticationServiceFactory;
            _deviceDetailProviderFactory = deviceDetailProviderFactory;
            _launchServiceFactory = launchServiceFactory;

            // The content view binds its Start over button to this command.
            StartOverCommand = CreateCommand(CancelCreateAccount);
        }

        public async Task OnAppearing()
        {
            await CreateAccount();
        }

        async Task CreateAccount(CancellationToken canceller = default)
        {
            // Resetting to null first lets the view fade out any earlier result and show the
            // spinner before the new request.
            Outcome = null;
           Logger.Information("Create account");
            var request = new CreateAccountRequestDTO()
            {
                RegistrationDetails = _onboardingState.RegistrationDetails,
                Preferences = _onboardingState.RegistrationPreferences,
                DeviceDetails = DeviceDetailProvider.GetDeviceDetails(DeviceDetailsScope.All)
            };
            // Outcome is set here, before the profile fetch, so the view's success or error
            // animation starts as soon as the response arrives.
            Outcome = await AccountService.CreateAccount(request, canceller);
            // The profile is fetched whatever the outcome, before the Success check.
            await UserService.FetchUserProfile(false, canceller);
            
            Logger.Information("Create account response {@Response}", Outcome);
            // On any non-success outcome the method stops here and leaves Outcome for the view to
            // show the error. Recovery then goes through StartOverCommand.
            if (Outcome.Outcome != CreateAccountOutcome.Success)
                return;

            await AuthenticationService.RotateKey(false, canceller);

            // The 2-second pause keeps the success icon on screen before the scene moves on.
            // Cancelling the token ends the wait with an exception.
            await Task.Delay(TimeSpan.FromSeconds(2), canceller);
            await SetResponse("");
        }

        public CreateAccountResponseDTO Outcome
        {
            get => _outcome;
            set => RaiseAndSetIfChanged(ref _outcome, value);
        }

        /// <summary>
        /// Assigned from outside; CreateAccount calls it once, with an empty string, after a
        /// successful creation.
        /// </summary>
        public Func<object, Task> SetResponse { get; set; }

        public async Task CancelCreateAccount(CancellationToken canceller = default)
        {
            // A failed logout is logged and swallowed so the navigation below still runs.
            try
            {
                await AuthenticationService
                    .Logout(new LogoutRequest(FromLoggedInState: false), canceller);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(CancelCreateAccount)}");
            }

            // The launch destination is worked out again after logout; its absolute route replaces
            // the onboarding flow.
            await LaunchService
                .DetermineLaunchDestination()
                .Navigate(NavigationService);
        }
    }
}
