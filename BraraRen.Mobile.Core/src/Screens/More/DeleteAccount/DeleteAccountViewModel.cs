/*
 * Confirms and performs account deletion. The user must type their surname, and CanProceed
 * compares that entry with the surname from the cached profile loaded in InitializeAsync.
 * DeleteAccount logs out through the authentication service with two callbacks: one deactivates
 * the account and records whether it was deleted, and the other reports that result. It then
 * navigates to the destination the launch-routing service computes.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Account;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.DeleteAccount
{
    public class DeleteAccountViewModel : ViewModelBase
    {
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<IAccountService> _accountService;
        private readonly Lazy<ILaunchRoutingService> _launchRoutingService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private string _userLastName;
        private string _enteredLastName;
        private bool _canProceed;
        private bool _didRequestDelete;

        public IUserService UserService => _userService.Value;
        public IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public IAccountService AccountService => _accountService.Value;
        public ILaunchRoutingService LaunchRoutingService => _launchRoutingService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        public string UserLastName
        {
            get => _userLastName;
            set => this.RaiseAndSetIfChanged(ref _userLastName, value);
        }

        public string EnteredLastName
        {
            get => _enteredLastName;
            set => this.RaiseAndSetIfChanged(ref _enteredLastName, value);
        }

        public bool CanProceed
        {
            get => _canProceed;
            set => this.RaiseAndSetIfChanged(ref _canProceed, value);
        }

        public bool DidRequestDelete
        {
            get => _didRequestDelete;
            set => this.RaiseAndSetIfChanged(ref _didRequestDelete, value);
        }

        public ReactiveCommand<Unit, Unit> DeleteAccountCommand { get; set; }

        public DeleteAccountViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ILaunchRoutingService> launchRoutingService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IAccountService> accountService) : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _authenticationServiceFactory = authenticationServiceFactory;
            _launchRoutingService = launchRoutingService;
            _mobileDialogService = mobileDialogService;
            _accountService = accountService;

            DeleteAccountCommand = CreateCommand(DeleteAccount);

            // The comparison ignores case but does not trim. For example, stored "Smith" matches
            // "smith" and "SMITH" but not " Smith". A null or blank stored surname keeps
            // CanProceed false whatever is entered.
            this.WhenAnyValue(
                    x => x.UserLastName,
                    x => x.EnteredLastName,
                    (req, actual) => !string.IsNullOrWhiteSpace(req) && string.Equals(req, actual, StringComparison.InvariantCultureIgnoreCase))
                .Subscribe(x => CanProceed = x)
                .DisposeWith(Disposables);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // The surname is taken from the cached profile, not fetched fresh. Until it arrives,
            // UserLastName is null and CanProceed stays false.
            var cachedProfile = await UserService.GetCachedUserProfile();
            var surname = cachedProfile.Metadata.Surname;

            UserLastName = surname;
        }

        private async Task DeleteAccount(CancellationToken arg)
        {
            // Prompt
            if (!CanProceed)
            {
                MobileDialogService.Alert("Enter surname", "Enter your surname to confirm you want to proceed", "Ok").FireAndForgetSafeAsync();
                return;
            }
            
            await Task.Delay(TimeSpan.FromSeconds(1));
            // DidRequestDelete is set only after the surname matched and the one-second pause has
            // passed. Nothing here resets it.
            DidRequestDelete = true;

            // The first callback writes this flag and the second reads it. If the first callback
            // never sets it to true, the second reports the deletion as incomplete.
            bool deleteSuccess = false;
            // CancellationToken.None keeps the logout itself from being cancelled by the command's
            // token, while the deactivation call inside still receives arg.
            await AuthenticationService.Logout(new LogoutRequest(true, async () =>
            {
                var result = await AccountService.DeactivateAccount(arg);

                deleteSuccess = result.Deleted;
            }, async () =>

            {
                // Both outcome dialogs are awaited, so the callback finishes only after the user
                // dismisses the message.
                await Task.Delay(TimeSpan.FromSeconds(0.3));

                if (deleteSuccess)
                {
                    await MobileDialogService.DisplayNativeAlertAsync(
                        "Account Cancelled",
                        $"Your account has been cancelled",
                        "Ok");
                }
                else
                {
                    await MobileDialogService.DisplayNativeAlertAsync(
                        "Account Deletion Incomplete",
                        "Your account deletion ran into an unknown issue. You will now be logged out, but your account may remain active.\r\nIf the issue persists, please contact Customer Service on 1800 000 000 (Monday - Friday, 8:30am - 5pm AEST)",
                        "Ok");
                }
                
                
            }), CancellationToken.None);

            // Runs after Logout has completed, with a fresh LaunchContext, so the destination is
            // computed from the logged-out state.
            var launchDestination = LaunchRoutingService.DetermineLaunchDestination(new LaunchContext());

            await launchDestination.Navigate(NavigationService, true);
        }
    }
}
