/*
 * Backs a contact-details entry screen: four bound text properties are validated reactively, the
 * four results fold into DetailsValid, and Save either shows an alert or navigates back carrying
 * the values. The validation subscriptions are wired in the constructor, so values pre-filled from
 * navigation parameters in InitializeAsync are checked the same way as typed ones. The
 * "ContactDetailsOnly" parameter key is used both to read incoming details and to return the
 * edited ones, so the calling screen sends and receives the same model.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class EnterContactDetailsOnlyViewModel : ViewModelBase
    {
        public EnterContactDetailsOnlyViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogService)
            : base(loggerFactory, navigationServiceFactory)
        {
            _mobileDialogService = mobileDialogService;

            SaveCommand = CreateCommand(Save);
            // WhenAnyValue emits each property's current value on subscription, so every rule is
            // evaluated once right away, with empty fields counting as failed.
            SetValidations();
        }

        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        private string _givenName;
        private string _familyName;
        private string _email;
        private string _mobile;
        private bool _detailsValid;

        public string GivenName
        {
            get => _givenName;
            set => this.RaiseAndSetIfChanged(ref _givenName, value);
        }
        public string FamilyName
        {
            get => _familyName;
            set => this.RaiseAndSetIfChanged(ref _familyName, value);
        }
        public string Email
        {
            get => _email;
            set => this.RaiseAndSetIfChanged(ref _email, value);
        }
        public string Mobile
        {
            get => _mobile;
            set => this.RaiseAndSetIfChanged(ref _mobile, value);
        }
        public bool DetailsValid
        {
            get => _detailsValid;
            set => this.RaiseAndSetIfChanged(ref _detailsValid, value);
        }

        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        public ValidationRule GivenNameValidation = new ValidationRule { Description = "Given name should contain at least two characters" };
        public ValidationRule FamilyNameValidation = new ValidationRule { Description = "Family name should contain at least two characters" };
        public ValidationRule EmailValidation = new ValidationRule { Description = "Contact email should be a valid email address" };

        /// <summary>
        /// Built on first use and then reused. The pattern accepts 04, or 61 4 with an optional
        /// leading + and an optional space, then exactly eight more digits, each optionally
        /// preceded by one space or hyphen. For example, "0412 345 678" and "+61 412-345-678"
        /// match, but "0412 34567" has only seven digits after 04 and does not.
        /// </summary>
        private Lazy<Regex> _mobileRegexValidator = new Lazy<Regex>(() =>
        {
            const string pattern = "^(?:\\+?61 ?4|04)(?:[ -]?[0-9]){8}$";
            return new Regex(pattern);
        });

        public ValidationRule MobileValidation = new ValidationRule { Description = "Mobile should be an Australian mobile number" };


        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // When the value is null, the fields keep their current values; setting the properties
            // runs the validation pipelines just as typing would, and the model's Phone goes into
            // Mobile.
            var existingContactDetails = parameters.GetValue<ContactDetailsOnly>("ContactDetailsOnly");
            if (existingContactDetails != null)
            {
                GivenName = existingContactDetails.GivenName;
                FamilyName = existingContactDetails.FamilyName;
                Email = existingContactDetails.Email;
                Mobile = existingContactDetails.Phone;
            }
        }

        async Task Save(CancellationToken arg)
        {
            if (DetailsValid == false)
            {
                // The alert is not awaited, so Save returns straight away without navigating.
                MobileDialogService.DisplayNativeAlertAsync("Invalid Details",
                    "Please check the details and try again", "Ok").FireAndForgetSafeAsync();
                return;
            }

            var contactDetails = new ContactDetailsOnly
            {
                GivenName = GivenName,
                FamilyName = FamilyName,
                Email = Email,
                Phone = Mobile
            };

            // Hands the model back under the same key InitializeAsync reads, so opening this
            // screen again with it pre-fills the fields.
            await NavigationService.GoBackAsync(("ContactDetailsOnly", contactDetails));
        }

        void SetValidations()
        {
            // ThrottleToUI gets a zero duration for a passing result and this grace period for a
            // failing one, so a failure waits out the pause while a pass is not delayed.
            var grace = TimeSpan.FromSeconds(0.75);

            // For a null name, x?.Length is null and null >= 2 is false, so a null name fails;
            // "Al" passes and "A" fails.
            this.WhenAnyValue(x => x.GivenName)
                .Select(x => x?.Length >= 2)
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => GivenNameValidation.State = x ? ValidationState.Passed : ValidationState.Failed);

            this.WhenAnyValue(x => x.FamilyName)
                .Select(x => x?.Length >= 2)
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => FamilyNameValidation.State = x ? ValidationState.Passed : ValidationState.Failed);

            // Blank or whitespace input fails before IsValidEmail is called.
            this.WhenAnyValue(x => x.Email)
                .Select(x => !string.IsNullOrWhiteSpace(x) && x.IsValidEmail())
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => EmailValidation.State = x ? ValidationState.Passed : ValidationState.Failed);

            // The regex is only built once the first non-blank value arrives.
            this.WhenAnyValue(x => x.Mobile)
                .Select(x => !string.IsNullOrWhiteSpace(x) && _mobileRegexValidator.Value.IsMatch(x))
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => MobileValidation.State = x ? ValidationState.Passed : ValidationState.Failed);

            // DetailsValid is true only when all four rules are Passed; any other state on any
            // rule makes it false.
            this.WhenAnyValue(x => x.GivenNameValidation.State,
                    x => x.FamilyNameValidation.State,
                    x => x.EmailValidation.State,
                    x => x.MobileValidation.State)
                .Select(x => x.Item1 == ValidationState.Passed
                             && x.Item2 == ValidationState.Passed
                             && x.Item3 == ValidationState.Passed
                             && x.Item4 == ValidationState.Passed)
                .Subscribe(valid => DetailsValid = valid);
        }
    }
}
