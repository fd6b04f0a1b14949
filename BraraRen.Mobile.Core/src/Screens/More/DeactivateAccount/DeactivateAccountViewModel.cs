/*
 * Drives the account deactivation screen: the user must retype their surname before the delete
 * command will deactivate the account. InitializeAsync loads the cached profile surname into
 * UserLastName, and a subscription set up in the constructor keeps CanProceed in step with that
 * surname and with EnteredLastName. DeleteAccount gives a logout request two callbacks. The first
 * soft-deletes the account and records whether that worked, and the second reports the outcome in
 * a native alert. Once logout finishes, the app is routed to a freshly decided launch destination.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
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
using Refit;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.DeactivateAccount
{
    public class DeactivateAccountViewModel : ViewModelBase
    {
        /// <summary>
        /// Each dependency stays unresolved until its matching property below reads Value for the
        /// first time.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<IAccountService> _accountService;
        private readonly Lazy<ILaunchRoutingService> _launchRoutingService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        public DeactivateAccountViewModel(Lazy<ILogger> loggerFactory,
                                          Lazy<INavigationService> navigationServiceFactory,
                                          Lazy<IUserService> userService,
                                          Lazy<IAuthenticationService> authenticationServiceFactory,
                                          Lazy<ILaunchRoutingService> launchRoutingService,
                                          Lazy<IMobileDialogService> mobileDialogService,
                                          Lazy<IAccountService> accountService)
        :
            base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _authenticationServiceFactory = authenticationServiceFactory;
            _launchRoutingService = launchRoutingService;
            _mobileDialogService = mobileDialogService;
            _accountService = accountService;

            DeleteAccountCommand = CreateCommand(DeleteAccount);
            
            // CanProceed is true only when the profile surname has non-whitespace text and the
            // typed text matches it ignoring case; for example "Nguyen" against "nguyen" gives
            // true, while a null or blank surname keeps it false whatever is typed.
            this.WhenAnyValue(x => x.UserLastName, x => x.EnteredLastName,
                    (req, actual) => !string.IsNullOrWhiteSpace(req) && string.Equals(req, actual, StringComparison.InvariantCultureIgnoreCase))
                .Subscribe(x => CanProceed = x)
                .DisposeWith(Disposables);
        }

        public IUserService UserService => _userService.Value;
        public IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public IAccountService AccountService => _accountService.Value;
        public ILaunchRoutingService LaunchRoutingService => _launchRoutingService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        private string _userLastName;
        public string UserLastName
        {
            get =>  _userLastName;
            set => RaiseAndSetIfChanged(ref _userLastName, value);
        }
        
        private string _enteredLastName;
        public string EnteredLastName
        {
            get =>  _enteredLastName;
            set => RaiseAndSetIfChanged(ref _enteredLastName, value);
        }
        
        private bool _canProceed;
        public bool CanProceed
        {
            get => _canProceed;
            set => RaiseAndSetIfChanged(ref _canProceed, value);
        }

        private bool _didRequestDelete;
        public bool DidRequestDelete
        {
            get => _didRequestDelete;
            set => RaiseAndSetIfChanged(ref _didRequestDelete, value);
        }

        public ReactiveCommand<Unit, Unit> DeleteAccountCommand { get; set; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Base initialization runs first, and until this line completes UserLastName is null,
            // so CanProceed stays false and the command only shows the prompt.
            UserLastName = (await UserService.GetCachedUserProfile()).Metadata.Surname;
        }

        private async Task DeleteAccount(CancellationToken arg)
        {
            if (!CanProceed)
            {
                // The alert is not awaited, so a rejected attempt returns at once without waiting
                // for the user to dismiss it.
                MobileDialogService.Alert("Enter surname", "Enter your surname to confirm you want to proceed", "Ok")
                    .FireAndForgetSafeAsync();
                return;
            }

            await Task.Delay(TimeSpan.FromSeconds(1));
            DidRequestDelete = true;
            // Both callbacks below capture this flag. It stays false unless the deactivation call
            // completes and reports Deleted, and false makes the second callback show the
            // incomplete message. The second callback must therefore run after the first for the
            // real result to be shown.
            var deleteSuccess = false;
            // Logout is given CancellationToken.None, while the deactivation call inside it uses
            // the command's own token.
            await AuthenticationService.Logout(new LogoutRequest(true, async () =>
            {
                deleteSuccess = (await AccountService.DeactivateAccount(softDelete: true, arg)).Deleted;
            },
            async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(0.3));
                
                if (deleteSuccess)
                {
                    await MobileDialogService.DisplayNativeAlertAsync("Account Deactivated", "Your account has been deactivated", "Ok");
                }
                else
                {
                    await MobileDialogService.DisplayNativeAlertAsync("Account Deactivation Incomplete", "Your account deactivation ran into an unknown issue. You will now be logged out, but your account may remain active.\r\nIf the issue persists, please contact Customer Service on 1800 555 010 (Monday - Friday, 8:30am - 5pm AEST)", "Ok");
                }
            }), CancellationToken.None);
            
            // A new LaunchContext is passed, so the destination is decided afresh after logout has
            // finished.
            await LaunchRoutingService.DetermineLaunchDestination(new LaunchContext()).Navigate(NavigationService);
        }
    }
}
