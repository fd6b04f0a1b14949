/*
 * Backs the onboarding registration-details form: it loads prefilled values from the shared
 * onboarding state, validates each field reactively, and keeps an externally owned proceed button
 * enabled only when the required checks pass. Every property setter writes straight into the
 * registration DTO held by OnboardingState, so that object is the form's output. Field pipelines
 * set ValidationRule states, and a combined watch on those states and the terms flag recomputes
 * the button state. It pushes that state to ProceedButtonStateController once one is attached.
 * Tapping the disabled button judges every rule at once and may show a terms alert.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using BraraRen.Mobile.Core.Style;
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using Nito.Disposables;
using NodaTime;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.XamForms;
using Serilog;
using ShoppingApi.Shared;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.RegistrationDetails
{
    /// <summary>
    /// Implements IControlExternalProceedButton, so the screen's proceed button is owned elsewhere
    /// and this class only reports or pushes the state it should be in.
    /// </summary>
    public class RegistrationDetailsViewModel : ViewModelBase, IControlExternalProceedButton
    {
        private string _givenName;
        private string _surname;
        private string _email;
        private string _mobile;
        private LocalDate? _dateOfBirth;
        private bool _acceptsTerms;
        private bool _consentsToRewardsPlusMarketing;
        private string _rewardsNumber;
        private Gender _gender;

        /// <summary>
        /// Holds the DTO that the form reads and writes; see _rego.
        /// </summary>
        private OnboardingState _onboardingState;
        private readonly Lazy<IBrowser> _browserFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IGoCodeService> _goCodeService;

        public RegistrationDetailsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            OnboardingState onboardingState,
            Lazy<IBrowser> browserFactory,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IGoCodeService> goCodeService)
            : base(loggerFactory, navigationServiceFactory)
        {

            _onboardingState = onboardingState;
            _browserFactory = browserFactory;
            _mobileDialogService = mobileDialogService;
            _goCodeService = goCodeService;

            // Delay applied to failing validation results only; passing results use zero.
            var grace = TimeSpan.FromSeconds(0.75);

            // Unpacking runs before any subscription exists, so each WhenAnyValue below sees the
            // prefilled value as its first emission. The mobile rule is pre-passed for Apple
            // sign-in because the mobile pipeline's Skip(1) drops the prefilled number, and
            // without this the button could not enable until the number was edited.
            UnpackOnboardingState(onboardingState);
            if (IsAppleSignIn)
            {
                MobileValidation.State = ValidationState.Passed;
            }

            #region Commands
            
            // Each command opens a page in the in-app browser through ViewTerms.
            ViewTermsOfUseCommand = CreateCommand(ct => ViewTerms("https://pharmacy.example/legal/terms", ct));
            ViewPrivacyPolicyCommand = CreateCommand(ct => ViewTerms("https://pharmacy.example/legal/privacy", ct));
            ViewCollectionStatementCommand = CreateCommand(ct => ViewTerms("https://pharmacy.example/legal/privacy", ct));

            // The lambda has no await, so it runs synchronously; flipping the property also
            // updates the DTO through its setter and, for terms, feeds the terms rule and the
            // button pipeline.
            ToggleAcceptTermsCommand = CreateCommand(async _ =>
            {
                ToggleAcceptTerms();
            });

            ToggleConsentRewardsPlusMarketingCommand = CreateCommand(async _ =>
            {
                ToggleConsentRewardsPlusMarketing();
            });

            #endregion

            // The @ operator makes Serilog destructure the state object into structured properties
            // instead of calling ToString.
            Logger.Information("{@OnboardingState}", onboardingState);

            #region Given name field validation
            
            // Blanks before the first entry are skipped; after that, clearing a field fails. The
            // delay selector gives failures a 0.75 s grace and passes none, so an
            // error appears only after typing pauses but clears at once.
            this.WhenAnyValue(x => x.GivenName).SkipWhile(string.IsNullOrWhiteSpace).Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    GivenNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Surname name field validation

            // Same rule and timing as the given name, applied to Surname.
            this.WhenAnyValue(x => x.Surname).SkipWhile(string.IsNullOrWhiteSpace).Select(x => string.IsNullOrWhiteSpace(x) || x.Length < 2)
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    SurnameNameValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Contact email field validation

            // Fails on blank input or when the IsValidEmail extension rejects the text.
            this.WhenAnyValue(x => x.Email).SkipWhile(string.IsNullOrWhiteSpace).Select(x => string.IsNullOrWhiteSpace(x) || !x.IsValidEmail())
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    EmailValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            this.WhenAnyValue(x => x.Email).SkipWhile(string.IsNullOrWhiteSpace).Select(x => string.IsNullOrWhiteSpace(x) || !x.IsValidEmail())
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    EmailValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Mobile number field validation

            // Skip(1) ignores the value present at construction. After that, an empty or
            // whitespace number fails, unlike the other text fields, which skip blanks until
            // the first entry.
            this.WhenAnyValue(x => x.Mobile).Skip(1)
                .Select(x => string.IsNullOrWhiteSpace(this.Mobile) || !string.IsNullOrWhiteSpace(this.Mobile) && !_mobileRegexValidator.Value.IsMatch(x))
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    MobileValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Date of birth validation

            // Null dates are filtered out, so clearing the date leaves the last state. A date is
            // too young when it is later than today minus 14 years: a birthday exactly 14 years
            // ago today compares equal and passes, one day later fails. Zero delay shows either
            // result at once.
            this.WhenAnyValue(x => x.DateOfBirth).Where(x => x.HasValue).Select(x => x > LocalDate.FromDateTime(DateTime.Today.AddYears(-14)))
                .ThrottleToUI(x => TimeSpan.Zero)
                .Subscribe(x =>
                {
                    DateOfBirthValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Rewards number field validation

            // Blank input is filtered out, so clearing the field keeps whatever state it last had.
            // This rule shows an error but does not feed GetProceedButtonState, so an invalid
            // rewards number does not disable the button.
            this.WhenAnyValue(x => x.RewardsNumber).Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => !_rewardsRegexValidator.Value.IsMatch(x))
                .ThrottleToUI(x => x ? grace : TimeSpan.Zero)
                .Subscribe(x =>
                {
                    RewardsValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion

            #region Terms validation

            // Skip(1) ignores the value loaded from the DTO; every later toggle sets the rule,
            // failing when terms are unticked.
            this.WhenAnyValue(x => x.AcceptsTerms).Select(x => !x).Skip(1)
                .Subscribe(x =>
                {
                    AcceptsTermsValidation.State = x ? ValidationState.Failed : ValidationState.Passed;
                });

            #endregion


            // When a controller is attached, it is given the current state straight away, since
            // changes made before then were dropped by the null check in SetProceedButtonState.
            this.WhenAnyValue(x => x.ProceedButtonStateController).WhereNotNull().Subscribe(_ =>
            {
                SetProceedButtonState();
            });

            // Recomputes the button whenever any required rule or the terms flag changes; the
            // rewards rule and AcceptsTermsValidation are not watched.
            this.WhenAnyValue<RegistrationDetailsViewModel, ValidationState, ValidationState, ValidationState, ValidationState, ValidationState, bool>(
                    x => x.GivenNameValidation.State,
                    x => x.SurnameNameValidation.State,
                    x => x.EmailValidation.State,
                    x => x.MobileValidation.State,
                    x => x.DateOfBirthValidation.State,
                    x => x.AcceptsTerms
                )
                .Subscribe(_ =>
                {
                    SetProceedButtonState();
                });
        }

        private void ToggleAcceptTerms()
        {
            AcceptsTerms = !AcceptsTerms;
        }

        private void ToggleConsentRewardsPlusMarketing()
        {
            ConsentsToRewardsPlusMarketing = !ConsentsToRewardsPlusMarketing;
        }

        /// <summary>
        /// Opens the page as a sheet in the system-preferred browser, tinted with the app's accent
        /// and on-primary colours.
        /// </summary>
        private async Task ViewTerms(string uri, CancellationToken ct)
        {
            await Browser.OpenAsync(uri, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Styles.Instance.AppColours.Accent,
                PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour
            });
        }

        private void SetProceedButtonState()
        {
            // A null controller makes this a no-op.
            ProceedButtonStateController?.SetState(GetProceedButtonState());
        }

        /// <summary>
        /// Only the style changes between the two results; the label stays "Continue". Date of
        /// birth also accepts Normal, so a date that was never entered, and whose rule was never
        /// set, does not block the button.
        /// </summary>
        private SelrefenButtonState GetProceedButtonState()
        {
            if (GivenNameValidation.State == ValidationState.Passed
                && SurnameNameValidation.State == ValidationState.Passed
                && EmailValidation.State == ValidationState.Passed
                && MobileValidation.State == ValidationState.Passed
                && DateOfBirthValidation.State is ValidationState.Passed or ValidationState.Normal
                && AcceptsTerms
            )
            {
                return new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue");
            }

            return new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Continue");
        }

        #region Data

        public string GivenName
        {
            get => _givenName;
            // The assignment expression writes the DTO first and yields the same value, so the DTO
            // is updated on every set, even when the field is unchanged and no change notification
            // is raised.
            set => RaiseAndSetIfChanged(ref _givenName, _rego.GivenName = value);
        }

        public string Surname
        {
            get => _surname;
            set => RaiseAndSetIfChanged(ref _surname, _rego.Surname = value);
        }

        public string Email
        {
            get => _email;
            set => RaiseAndSetIfChanged(ref _email, _rego.ContactEmail = value);
        }

        public string Mobile
        {
            get => _mobile;
            set => RaiseAndSetIfChanged(ref _mobile, _rego.MobileNumber = value);
        }

        public LocalDate? DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                // Raises first and then writes the DTO; the result matches the other setters, with
                // the DTO written on every set.
                RaiseAndSetIfChanged(ref _dateOfBirth, value);
                _rego.DateOfBirth = value;
            }
        }

        public bool AcceptsTerms
        {
            get => _acceptsTerms;
            set => RaiseAndSetIfChanged(ref _acceptsTerms, _rego.AcceptsTerms = value);
        }

        public bool ConsentsToRewardsPlusMarketing
        {
            get => _consentsToRewardsPlusMarketing;
            set => RaiseAndSetIfChanged(ref _consentsToRewardsPlusMarketing, _rego.ConsentsToRewardsPlusMarketing = value);
        }

        public string RewardsNumber
        {
            get => _rewardsNumber;
            // Both the field and the DTO receive the upper-cased text, and null stays null; for
            // example "b12345678" is stored as "B12345678".
            set => RaiseAndSetIfChanged(ref _rewardsNumber, _rego.LoyaltyMemberNumber = value?.ToUpper());
        }

        public Gender Gender
        {
            get => _gender;
            set
            {
                RaiseAndSetIfChanged(ref _gender, value);
                _rego.Gender = value;
            }
        }

        /// <summary>
        /// Read through each time, so it always reflects the RegistrationDetails object currently
        /// held by _onboardingState.
        /// </summary>
        private CreateAccountRegistrationDetailsDTO _rego => _onboardingState.RegistrationDetails;

        // set this on construction
        public ReactiveCommand<Unit, Unit> ViewTermsOfUseCommand { get; set;  }
        public ReactiveCommand<Unit, Unit> ViewPrivacyPolicyCommand { get; set;  }

        public ReactiveCommand<Unit, Unit> ViewCollectionStatementCommand { get; set;  }

        public ReactiveCommand<Unit, Unit> ToggleAcceptTermsCommand { get; set;  }

        public ReactiveCommand<Unit, Unit> ToggleConsentRewardsPlusMarketingCommand { get; set;  }

        /// <summary>
        /// The Lazy wrappers delay resolving each service until first use.
        /// </summary>
        protected IBrowser Browser => _browserFactory.Value;

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        protected IGoCodeService GoCodeService => _goCodeService.Value;

        public bool IsAppleSignIn { get; set; }

        #endregion

        #region Validation

        // Name

        public ValidationRule GivenNameValidation = new()
        {
            Description = "Given name should contain at least two characters"
        };

        // Surname
        public ValidationRule SurnameNameValidation = new()
        {
            Description = "Surname should contain at least two characters"
        };

        // Email Address

        public ValidationRule EmailValidation  = new()
        {
            Description = "Contact email should be a valid email address"
        };

        // Mobile

        private Lazy<Regex> _mobileRegexValidator = new(() =>
        {
            // Accepts an optional "+" with 61, an optional space and 4, or a leading 04, then
            // exactly eight digits, each optionally preceded by one space or hyphen. For example
            // "0412 345 678" and "+61 412345678" both match.
            return new Regex("^(?:\\+?61 ?4|04)(?:[ -]?[0-9]){8}$", RegexOptions.Compiled);
        });

        public ValidationRule MobileValidation = new()
        {
            Description = "Mobile should be an Australian mobile number"
        };

        // Date of Birth

        public ValidationRule DateOfBirthValidation = new()
        {
            Description = "You must be at least 14 years of age to use braraRen"
        };

        public ValidationRule AcceptsTermsValidation = new()
        {
            Description = "You must accept the policies to proceed"
        };

        private Lazy<Regex> _rewardsRegexValidator = new(() =>
        {
            // A single letter followed by eight digits, ignoring case; the setter upper-cases the
            // input anyway.
            return new Regex("^[A-Z][0-9]{8}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        });

        public ValidationRule RewardsValidation = new()
        {
            Description = "This doesn't look like a valid braraRen Rewards number"
        };

        #endregion


        /// <summary>
        /// Raises a change notification so the subscription in the constructor can push the current
        /// state to a newly attached controller.
        /// </summary>
        public IExternalProceedButtonStateController? ProceedButtonStateController
        {
            get => _proceedButtonStateController;
            set => RaiseAndSetIfChanged(ref _proceedButtonStateController, value);
        }

        IExternalProceedButtonStateController? _proceedButtonStateController;
        
        #region Interfaces

        /// <summary>
        /// Pull-style counterpart of SetProceedButtonState, using the same computation.
        /// </summary>
        public SelrefenButtonState GetDesiredState() => GetProceedButtonState();

        public async Task OnDisabledButtonTap()
        {
            // Unlike the pipelines, this judges every field immediately with no grace delay,
            // including fields never touched, so blank names fail here even though their pipelines
            // skipped them.
            GivenNameValidation.State = string.IsNullOrWhiteSpace(GivenName) || GivenName.Length < 2
                ? ValidationState.Failed
                : ValidationState.Passed;

            SurnameNameValidation.State = string.IsNullOrWhiteSpace(Surname) || Surname.Length < 2
                ? ValidationState.Failed
                : ValidationState.Passed;

            EmailValidation.State = string.IsNullOrWhiteSpace(Email) || !Email.IsValidEmail()
                ? ValidationState.Failed
                : ValidationState.Passed;

            MobileValidation.State = string.IsNullOrWhiteSpace(Mobile) || !_mobileRegexValidator.Value.IsMatch(Mobile)
                ? ValidationState.Failed
                : ValidationState.Passed;

            // A missing date of birth passes here; only a date later than today minus 14 years
            // fails.
            DateOfBirthValidation.State = DateOfBirth != null
                                          && DateOfBirth > LocalDate.FromDateTime(DateTime.Today.AddYears(-14))
                ? ValidationState.Failed
                : ValidationState.Passed;

            AcceptsTermsValidation.State = AcceptsTerms ? ValidationState.Passed : ValidationState.Failed;

            // The alert about terms appears only when the name, mobile and date-of-birth checks
            // above succeeded and terms remain unticked; otherwise the inline rule messages are
            // left to explain the problem.
            if (GivenNameValidation.State == ValidationState.Passed
                && SurnameNameValidation.State == ValidationState.Passed
                && MobileValidation.State is ValidationState.Passed or ValidationState.Normal
                && DateOfBirthValidation.State is ValidationState.Passed or ValidationState.Normal
                && !AcceptsTerms
               )
            {
                await MobileDialogService.DisplayNativeAlertAsync("Accept terms", "Please accept the terms and conditions to proceed",
                    "Ok");
            }
        }

        public void LogError(Exception ex, string message = null)
        {
            Logger.Error(ex,message);
        }

        #endregion

        private void UnpackOnboardingState(OnboardingState onboardingState)
        {
            // Ordinal, case-sensitive comparison; a null AMR yields false.
            IsAppleSignIn = string.Equals(onboardingState.AMR, "siwa");
            var regoDetails = onboardingState.RegistrationDetails;
            
            // Marketing consent is cleared in the DTO before it is read back, so that box always
            // starts unticked whatever the earlier state held.
            regoDetails.ConsentsToRewardsPlusMarketing = false;
            
            // Assigning through the setters fills the backing fields and writes each value back
            // into the same DTO.
            GivenName = regoDetails.GivenName;
            Surname = regoDetails.Surname;
            Email = regoDetails.ContactEmail;
            Mobile = regoDetails.MobileNumber;
            DateOfBirth = regoDetails.DateOfBirth;
            RewardsNumber = regoDetails.LoyaltyMemberNumber;
            Gender = regoDetails.Gender;
            AcceptsTerms = regoDetails.AcceptsTerms;
            ConsentsToRewardsPlusMarketing = regoDetails.ConsentsToRewardsPlusMarketing;
        }
    }
}
