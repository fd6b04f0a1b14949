/*
 * Backs the screen for editing the signed-in user's profile. A profile, from the cache or from a
 * fetch, arrives as Data and is unpacked into editable properties, and each of those properties
 * feeds a validation rule. Unpacking also arms a one-shot watcher that sets Dirty on the first
 * edit, and CanSave is true only while Dirty holds and all five rules have passed. Save sends the
 * edited values through the user service, refreshes the profile, copies the saved contact details
 * into any current order and then navigates back. The other commands open rewards or account
 * deletion pages, show the NDSS dialog, or ask for a sign-in email or password change by email.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Serilog;
using BraraRen.DTO.User;
using BraraRen.DTO.Account;
using Prism.Navigation;
using BraraRen.Mobile.Core.Services.User;
using Prism.Services.Dialogs;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;
using Humanizer;
using Humanizer.Localisation;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using NodaTime;
using ReactiveUI;
using BraraRen.DTO.Shared;
using CustomerApi.Shared.DTO;
using static CustomerApi.Shared.DTO.CustomerConsentSettingsDTO;
using BraraRen.Mobile.Core.Screens.Ndss;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using static BraraRen.DTO.User.MyProfileNavigationMethod;
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.Order;
using BraraRen.Mobile.Core.Screens.Order.Models;
using Prism.Common;

namespace BraraRen.Mobile.Core.Screens.More.UserProfile
{
    public class MyProfileViewModel
        : ScreenStateViewModel<UserProfileDTO>, IHaveDateOfBirthWithValidation, IRefreshOnSubsequentAppearances,
            IInvokeNdssNumberDialog
    {
        /// <summary>
        /// Services are held as Lazy and resolved through the properties below on first use, so
        /// building the view model does not build them.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IDialogService> _dialogService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Func<NdssDialogConfiguration, NdssDialogViewModel> _ndssNumberDialogViewModelFactory;
        private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
        private readonly Lazy<IOrderService> _orderServiceFactory;
        private readonly Lazy<IOrderPreferencesService> _orderPreferencesServiceFactory;

        /// <summary>
        /// Metadata of the most recently unpacked profile; Unpack reads the editable name, contact,
        /// birth date and gender values from it.
        /// </summary>
        private UserMetadataDTO _metadata;

        private string _givenName;
        private string _surname;
        private string _email;
        private string _mobile;
        private UserProfileDTO _userProfile;
        private LocalDate? _dateOfBirth;
        private string _rewardsNumber;
        private string _ndssNumber;
        private Gender? _gender;
        private bool _prefersGenerics;
        private bool _consentsToRewardsPlusMarketing;
        /// <summary>
        /// This class only ever sets Dirty to true, through the watcher that Unpack arms; CanSave
        /// requires it.
        /// </summary>
        private bool _dirty;
        private bool _isUpdating;
        private bool _canSave;
        private string _signInEmail;
        private bool _canChangeEmail;
        private bool _canChangePassword;
        /// <summary>
        /// Holds the enum default until InitializeAsync finds a MyProfileNavigationMethod
        /// parameter; BackImpl branches on it.
        /// </summary>
        private MyProfileNavigationMethod _navigationMethod;

        public IUserService UserService => _userService.Value;
        public IDialogService DialogService => _dialogService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;
        protected IOrderService OrderService => _orderServiceFactory.Value;
        protected IOrderPreferencesService OrderPreferencesService => _orderPreferencesServiceFactory.Value;
        /// <summary>
        /// These explicit members satisfy IInvokeNdssNumberDialog, which lets SetNdssNumber call
        /// ShowNdssNumberDialogAsync on this view model.
        /// </summary>
        IMobileDialogService IInvokeNdssNumberDialog.DialogService => MobileDialogService;
        Func<NdssDialogConfiguration, NdssDialogViewModel> IInvokeNdssNumberDialog.ViewModelFactory => _ndssNumberDialogViewModelFactory;

        public UserProfileDTO UserProfile
        {
            get => _userProfile;
            set => RaiseAndSetIfChanged(ref _userProfile, value);
        }

        public string GivenName
        {
            get => _givenName;
            set => RaiseAndSetIfChanged(ref _givenName, value);
        }

        public string Surname
        {
            get => _surname;
            set => RaiseAndSetIfChanged(ref _surname, value);
        }

        public string Email
        {
            get => _email;
            set => RaiseAndSetIfChanged(ref _email, value);
        }

        public string Mobile
        {
            get => _mobile;
            set => RaiseAndSetIfChanged(ref _mobile, value);
        }

        public LocalDate? DateOfBirth
        {
            get => _dateOfBirth;
            set => RaiseAndSetIfChanged(ref _dateOfBirth, value);
        }

        public string RewardsNumber
        {
            get => _rewardsNumber;
            set => RaiseAndSetIfChanged(ref _rewardsNumber, value);
        }

        public string NdssNumber
        {
            get => _ndssNumber;
            set => RaiseAndSetIfChanged(ref _ndssNumber, value);
        }

        public Gender? Gender
        {
            get => _gender;
            set => RaiseAndSetIfChanged(ref _gender, value);
        }

        public bool PrefersGenerics
        {
            get => _prefersGenerics;
            set => RaiseAndSetIfChanged(ref _prefersGenerics, value);
        }

        public bool ConsentsToRewardsPlusMarketing
        {
            get => _consentsToRewardsPlusMarketing;
            set => RaiseAndSetIfChanged(ref _consentsToRewardsPlusMarketing, value);
        }

        public bool Dirty
        {
            get => _dirty;
            set => RaiseAndSetIfChanged(ref _dirty, value);
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set => RaiseAndSetIfChanged(ref _isUpdating, value);
        }

        public bool CanSave
        {
            get => _canSave;
            set => RaiseAndSetIfChanged(ref _canSave, value);
        }

        public string SignInEmail
        {
            get => _signInEmail;
            set => RaiseAndSetIfChanged(ref _signInEmail, value);
        }

        public bool CanChangeEmail
        {
            get => _canChangeEmail;
            set => RaiseAndSetIfChanged(ref _canChangeEmail, value);
        }

        public bool CanChangePassword
        {
            get => _canChangePassword;
            set => RaiseAndSetIfChanged(ref _canChangePassword, value);
        }

        public MyProfileNavigationMethod NavigationMethod
        {
            get => _navigationMethod;
            set => RaiseAndSetIfChanged(ref _navigationMethod, value);
        }

        // Commands
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ChangeRewardsCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ViewRewardsCommand { get; set; }

        public ReactiveCommand<Unit, Unit> SetNdssNumberCommand { get; set; }

        public ReactiveCommand<Unit, Unit> DeleteAccountCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ChangeEmailCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ChangePasswordCommand { get; set; }

        public ReactiveCommand<Unit, Unit> BackCommand { get; set; }

        /// <summary>
        /// The State values of these rules are written by the constructor's pipelines and read
        /// together to compute CanSave.
        /// </summary>
        public ValidationRule GivenNameValidation = new ValidationRule {
            Description = "Given name should contain at least two characters"
        };

        public ValidationRule SurnameNameValidation = new ValidationRule {
            Description = "Surname should contain at least two characters"
        };

        public ValidationRule EmailValidation = new ValidationRule {
            Description = "Contact email should be a valid email address"
        };

        /// <summary>
        /// The pattern is compiled only on the first Mobile check. It accepts "04" or "+61 4"
        /// (space optional, plus optional) followed by exactly eight digits, each optionally
        /// preceded by a space or dash. For example, "0412 345 678" matches, while "0312345678"
        /// fails.
        /// </summary>
        private readonly Lazy<Regex> _mobileRegexValidator = new Lazy<Regex>(() => new Regex(@"^(?:\+?61 ?4|04)(?:[ -]?[0-9]){8}$", RegexOptions.Compiled));

        public ValidationRule MobileValidation = new ValidationRule {
            Description = "Mobile should be an Australian mobile number"
        };

        public ValidationRule DateOfBirthValidation { get; set; } = new ValidationRule {
            Description = "You must be at least 14 years of age to use braraRen"
        };

        /// <summary>
        /// Holds the current dirty watcher. Assigning a new Disposable disposes the previous one,
        /// and Unpack relies on this to stop watching while it loads values.
        /// </summary>
        private SerialDisposable _dirtyDisposable = new SerialDisposable();

        public MyProfileViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Lazy<IDialogService> dialogService,
            Lazy<IMobileDialogService> mobileDialogService,
            Func<NdssDialogConfiguration, NdssDialogViewModel> ndssNumberDialogViewModelFactory,
            Lazy<ILaunchRoutingService> launchRoutingService,
            Lazy<IOrderService> orderService,
            Lazy<IOrderPreferencesService> orderPreferencesService)
            : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _dialogService = dialogService;
            _mobileDialogService = mobileDialogService;
            _ndssNumberDialogViewModelFactory = ndssNumberDialogViewModelFactory;
            _launchRoutingServiceFactory = launchRoutingService;
            _orderServiceFactory = orderService;
            _orderPreferencesServiceFactory = orderPreferencesService;

            // Each command wraps its handler with CreateCommand; the handlers take the command's
            // CancellationToken.
            SaveCommand = CreateCommand(Save);
            ChangeRewardsCommand = CreateCommand(
                _ => NavigationService.NavigateAsync("RewardsChangeNumberPage"));
            ViewRewardsCommand = CreateCommand(
                _ => NavigationService.NavigateAsync("MyRewardsPage"));
            SetNdssNumberCommand = CreateCommand(SetNdssNumber);
            DeleteAccountCommand = CreateCommand(DeleteAccount);
            ChangeEmailCommand = CreateCommand(ChangeEmail);
            ChangePasswordCommand = CreateCommand(ChangePassword);
            BackCommand = CreateCommand(BackImpl);

            // Every non-null Data value is unpacked, so a later fetch overwrites any unsaved edits
            // on screen.
            this.WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .Subscribe(Unpack);

            // The delay selectors below return this grace period only for a failing result and
            // zero for a passing one.
            var grace = TimeSpan.FromSeconds(0.2);

            // Blank names fail; only the initial null is skipped. A one-character name such as
            // "A" fails after the grace delay, while a passing result is applied at once.
            this.WhenAnyValue(x => x.GivenName).Where(x => x != null)
                .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => GivenNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            this.WhenAnyValue(x => x.Surname).Where(x => x != null)
                .Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => SurnameNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // Unlike the name checks, this one has no null filter, so a null Email is marked
            // Failed straight away.
            this.WhenAnyValue(x => x.Email)
                .Select(x => string.IsNullOrWhiteSpace(x) || !x.IsValidEmail())
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => EmailValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // A blank or null number fails, and so does any number that the regex above rejects.
            this.WhenAnyValue(x => x.Mobile)
                .Select(x => string.IsNullOrWhiteSpace(x) || !_mobileRegexValidator.Value.IsMatch(x))
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x => MobileValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // A missing date passes. A date fails only if it falls after today minus 14 years:
            // someone born exactly 14 years ago today passes, but a birth date one day later
            // fails.
            this.WhenAnyValue(x => x.DateOfBirth)
                .Select(x => x.HasValue && x > LocalDate.FromDateTime(DateTime.Today.AddYears(-14)))
                .ThrottleToUI(x => TimeSpan.Zero)
                .Subscribe(x => DateOfBirthValidation.State = x ? ValidationState.Failed : ValidationState.Passed);

            // All six inputs must agree. For example, a fully valid but unedited form stays
            // unsavable because Dirty is false, and one Failed rule disables saving even after
            // edits.
            this.WhenAnyValue(x => x.Dirty, x => x.GivenNameValidation.State, x => x.SurnameNameValidation.State, x => x.EmailValidation.State, x => x.MobileValidation.State,
                x => x.DateOfBirthValidation.State,
                (dirty, v1, v2, v3, v4, v5) =>
                    dirty && v1 == ValidationState.Passed && v2 == ValidationState.Passed && v3 == ValidationState.Passed && v4 == ValidationState.Passed && v5 == ValidationState.Passed)
                .Subscribe(x => CanSave = x);
        }

        /// <summary>
        /// Any error from the base initialisation or from reading the parameter is logged by
        /// message only and swallowed, leaving NavigationMethod unchanged.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                await base.InitializeAsync(parameters);

                if (parameters.ContainsKey("MyProfileNavigationMethod"))
                {
                    NavigationMethod = parameters.GetValue<MyProfileNavigationMethod>("MyProfileNavigationMethod");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        private async Task BackImpl(CancellationToken arg)
        {
            // For Eclipse, the launch destination is recomputed and navigated to, passing true,
            // instead of popping this page.
            if (NavigationMethod == MyProfileNavigationMethod.Eclipse)
            {
                await LaunchRoutingService.DetermineLaunchDestination().Navigate(NavigationService, true);
            }
            else
            {
                await GoBackImpl();
            }
        }

        private async Task DeleteAccount(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("DeleteAccountPage");
        }

        protected override async Task<UserProfileDTO> GetFromCache()
        {
            return await UserService.GetCachedUserProfile();
        }

        protected override async Task<UserProfileDTO> Fetch(CancellationToken arg)
        {
            return await UserService.FetchUserProfile(false);
        }

        /// <summary>
        /// Profiles must carry Metadata, RewardsSummary and Preferences, or the dereferences below
        /// throw; only Account may be null.
        /// </summary>
        private void Unpack(UserProfileDTO profile)
        {
            // Replacing the watcher with an empty subscription disposes the old one first, so the
            // assignments below cannot set Dirty.
            _dirtyDisposable.Disposable = Observable.Return(Unit.Default).Subscribe();
            UserProfile = profile;
            // When Account is null, SignInEmail is null and both change flags fall back to false,
            // which also keeps ConfirmWantsToChange from reading a null Account.
            SignInEmail = profile.Account?.EmailAddress;
            CanChangeEmail = profile.Account?.CanChangeEmailAddress ?? false;
            CanChangePassword = profile.Account?.CanChangePassword ?? false;

            _metadata = profile.Metadata;
            GivenName = _metadata.GivenName;
            Surname = _metadata.Surname;
            Email = _metadata.ContactEmail;
            Mobile = _metadata.MobileNumber;
            DateOfBirth = _metadata.DateOfBirth;
            RewardsNumber = profile.RewardsSummary.MembershipNumber;
            NdssNumber = profile.NdssNumber;
            // Only the Yes value counts as preferring generics; every other preference value maps
            // to false.
            PrefersGenerics = UserProfile.Preferences.GenericMedicationPreference == GenericMedicationsPreference.Yes;
            ConsentsToRewardsPlusMarketing = UserProfile.Preferences.ConsentsToRewardsPlusMarketing;

            // A missing or Unset gender leaves Gender at its previous value rather than
            // clearing it, so the picker stays unselected on first load.
            if (_metadata.Gender != null && _metadata.Gender != BraraRen.DTO.User.Gender.Unset)
            {
                Gender = _metadata.Gender;
            }

            // WhenAnyValue emits the current values immediately, and Skip(1) drops that emission.
            // Take(1) then sets Dirty on the first change to any of these seven properties and
            // ends. Consent to marketing is watched by its own one-shot subscription with the same
            // Skip and Take. Only the first subscription is returned by DisposeWith, so it is the
            // one stored in _dirtyDisposable.
            _dirtyDisposable.Disposable = this
                .WhenAnyValue(
                    x => x.GivenName,
                    x => x.Surname,
                    x => x.Email,
                    x => x.Mobile,
                    x => x.DateOfBirth,
                    x => x.Gender,
                    x => x.PrefersGenerics)
                .Skip(1).Take(1)
                .Subscribe(_ => Dirty = true)
                .DisposeWith(new CompositeDisposable{ this
                    .WhenAnyValue(x => x.ConsentsToRewardsPlusMarketing)
                    .Skip(1).Take(1)
                    .Subscribe(_ => Dirty = true) });
        }

        /// <summary>
        /// The account is saved before the profile is refetched, so the cache holds the new values.
        /// The current order's contact details are updated after that, since they come from the
        /// saved defaults. IsUpdating is reset whether or not every step succeeds.
        /// </summary>
        public async Task Save(CancellationToken canceller)
        {
            // Returns quietly when CanSave is false, so a direct call while the form is unedited
            // or invalid sends nothing.
            if (!CanSave) return;

            IsUpdating = true;
            try
            {
                // Gender goes out as the current property value, which may still be null if the
                // profile had none and the user did not choose one.
                await UserService.UpdateAccount(new UpdateAccountRequestDTO
                {
                    Account = new UpdateAccountPayloadDTO()
                    {
                        GivenName = GivenName,
                        Surname = Surname,
                        Email = Email,
                        Mobile = Mobile,
                        DateOfBirth = DateOfBirth,
                        Gender = Gender,
                        GenericBrandPreferred = PrefersGenerics,
                        ConsentSettings = new CustomerConsentSettingsDTO
                        {
                            ConsentsToRewardsPlusMarketing = ConsentsToRewardsPlusMarketing
                        }
                    }
                }, canceller);
                // The returned profile is discarded here; only the refresh matters.
                await UserService.FetchUserProfile(false, canceller);
                await UpdateCurrentOrderDetails();
                // An exception from any earlier step skips the remaining steps and this
                // navigation, and propagates to the command after IsUpdating is reset.
                await NavigationService.GoBackAsync();
            }
            finally
            {
                IsUpdating = false;
            }
        }

        private async Task UpdateCurrentOrderDetails()
        {
            // Nothing is done when there is no current order or it has no BillTo, so Save still
            // completes for users without an order.
            if (OrderService.CurrentOrder?.BillTo == null)
            {
                return;
            }

            // The contact details come from the order preferences defaults, not from the values
            // just typed on this screen.
            ContactDetailsOnly savedContactDetails = await OrderPreferencesService.GetDefaultContactDetails();
            OrderService.CurrentOrder.BillTo.UpdateContactDetails(savedContactDetails);
            // The order is saved only after its BillTo has been updated in place.
            await OrderService.SaveOrder(false);
        }

        private async Task SetNdssNumber(CancellationToken arg)
        {
            // First throws if the profile has no customer with the Self relationship.
            var customer = UserProfile.Customers.First(x => x.RelationshipKind == CustomerRelationshipKind.Self);
            var result = await this.ShowNdssNumberDialogAsync(customer);
            if (result != NdssDialogOutcome.Cancel)
            {
                // Any outcome other than Cancel triggers a refetch so the new NDSS number reaches
                // the screen through Data and Unpack. The refetch is started without being
                // awaited.
                FetchCommand.Execute().Subscribe();
            }
        }

        public async System.Threading.Tasks.Task ChangeEmail(CancellationToken ct)
        {
            // Each guard stops the request, so nothing is sent if the flag is false or the user
            // cancels the confirmation.
            if (!CanChangeEmail) return;
            if (!await ConfirmWantsToChange("email address")) return;

            // The request returns a success flag; that flag alone decides which alert is shown
            // next.
            var success = await UserService.RequestChangeUsername(ct);
            await HandleOutcomeOfRequestToChange("email address", success);
        }

        public async System.Threading.Tasks.Task ChangePassword(CancellationToken ct)
        {
            if (!CanChangePassword) return;
            if (!await ConfirmWantsToChange("password")) return;

            var success = await UserService.RequestChangePassword(ct);
            await HandleOutcomeOfRequestToChange("password", success);
        }

        private async Task<bool> ConfirmWantsToChange(string accountAspect)
        {
            // Account is non-null here whenever the CanChangeEmail or CanChangePassword guard
            // passed, because Unpack sets both flags to false when Account is null.
            var email = UserProfile.Account.EmailAddress;

            // Humanize with Title casing turns "email address" into the title "Change Email
            // Address". The alert's bool result is returned as the user's confirmation.
            return await MobileDialogService.DisplayNativeAlertAsync($"Change {accountAspect.Humanize(LetterCasing.Title)}", $"A message will be sent to {email} with instructions on how to change your {accountAspect}", "Ok", "Cancel");
        }

        private async Task HandleOutcomeOfRequestToChange(string accountAspect, bool success)
        {
            if (success)
            {
                await MobileDialogService.DisplayNativeAlertAsync("Success!", "Check your email for instructions", "Ok");
            }
            else
            {
                // The error text names the aspect that failed, for example "your password", and
                // gives a support phone number.
                await MobileDialogService.DisplayNativeAlertAsync("Error", $"Something went wrong when trying to change your {accountAspect}.\r\nIf the issue persists, please contact Customer Service on 1800 555 010 (Monday - Friday, 8:30am - 5pm AEST).", "Ok");
            }
        }
    }
}
