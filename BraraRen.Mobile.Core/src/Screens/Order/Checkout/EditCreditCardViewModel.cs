/*
 * Holds a card-entry form's name, number, expiry and CVV, validates each as it changes, and hands
 * a CreateOrderPaymentDTO back to the previous screen. InitializeAsync can prefill the form from a
 * DTO passed under the key nameof(CreateOrderPaymentDTO), and Save returns the result under that
 * same key. SetValidations wires one reactive pipeline per field into its ValidationRule.State,
 * and a fifth pipeline folds the four states into DetailsValid. Save and GetValidPaymentDetails
 * both refuse to produce output unless DetailsValid is true.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Serilog;
using Log = Serilog.Log;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using ShoppingApi.Shared.DTO.Order;
using BraraRen.Mobile.Core.Screens.More.Payment;
using System.Threading;
using System.Runtime.CompilerServices;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout {
    public class EditCreditCardViewModel : ViewModelBase {

        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        private string _nameOnCard;
        public string NameOnCard {
            get => _nameOnCard;
            set => this.RaiseAndSetIfChanged(ref _nameOnCard, value, "NameOnCard");
        }

        private string _cardNumber;
        public string CardNumber {
            get => _cardNumber;
            set => this.RaiseAndSetIfChanged(ref _cardNumber, value, "CardNumber");
        }

        /// <summary>
        /// Starts as "UNK" and is recomputed from CardNumber by the card-number validation pipeline
        /// each time that pipeline emits.
        /// </summary>
        private string _cardIssuer = "UNK";

        public string CardIssuer {
            get => _cardIssuer;
            set => this.RaiseAndSetIfChanged(ref _cardIssuer, value, "CardIssuer");
        }


        private string _cardExpiry;
        public string CardExpiry {
            get => _cardExpiry;
            set => this.RaiseAndSetIfChanged(ref _cardExpiry, value, "CardExpiry");
        }

        private string _cvv;
        public string CVV {
            get => _cvv;
            set => this.RaiseAndSetIfChanged(ref _cvv, value, "CVV");
        }

        /// <summary>
        /// Defaults to true, so a new card is marked Persistent unless the user or a prefilled DTO
        /// turns it off.
        /// </summary>
        private bool _saveCard = true;
        public bool SaveCard {
            get => _saveCard;
            set => this.RaiseAndSetIfChanged(ref _saveCard, value, "SaveCard");
        }

        /// <summary>
        /// True only while all four validation rules are Passed; SetValidations maintains it, and
        /// Save and GetValidPaymentDetails gate on it.
        /// </summary>
        private bool _detailsValid;
        public bool DetailsValid {
            get => _detailsValid;
            set => this.RaiseAndSetIfChanged(ref _detailsValid, value, "DetailsValid");
        }

        /// <summary>
        /// Public fields rather than properties; SetValidations observes their State through
        /// WhenAnyValue, and the page shows Description when a state is Failed.
        /// </summary>
        public ValidationRule NameOnCardValidation = new ValidationRule {
            Description = "Cardholder name should contain at least two characters"
        };

        public ValidationRule CardNumberValidation = new ValidationRule {
            Description = "Card number should be 16 digits long"
        };

        public ValidationRule CardExpiryValidation = new ValidationRule {
            Description = "Expiry should be a valid\nmonth/year in the future"
        };

        public ValidationRule CVVValidation = new ValidationRule {
            Description = "CVV should be exactly\nthree digits"
        };

        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        public EditCreditCardViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogService) : base(loggerFactory, navigationServiceFactory) {

            _mobileDialogService = mobileDialogService;
            SetValidations();
            SaveCommand = CreateCommand(Save);
        }

        public override async Task InitializeAsync(INavigationParameters parameters) {

            await base.InitializeAsync(parameters);

            // When no DTO was passed, the form keeps its defaults; the stored unspaced card number
            // is regrouped so it matches the spaced form the user sees.
            var createOrderPaymentDTO = parameters.GetValue<CreateOrderPaymentDTO>(nameof(CreateOrderPaymentDTO));

            if (createOrderPaymentDTO != null) {
                NameOnCard = createOrderPaymentDTO.NameOnCard;
                CardNumber = ToSpacedCreditCardNumber(createOrderPaymentDTO.CardNumber);
                CardExpiry = createOrderPaymentDTO.CardExpiry;
                CVV = createOrderPaymentDTO.Cvv;
                SaveCard = createOrderPaymentDTO.Persistent;
            }
        }

        /// <summary>
        /// The states are reset before the values are blanked so that the Where filters in
        /// SetValidations drop the blank values; in the reverse order each blank would reach its
        /// rule and set it to Failed.
        /// </summary>
        public void ClearValues() {
            CardNumberValidation.State = ValidationState.Indeterminate;
            CardExpiryValidation.State = ValidationState.Indeterminate;
            CVVValidation.State = ValidationState.Indeterminate;
            NameOnCardValidation.State = ValidationState.Indeterminate;

            CardNumber = "";
            CardExpiry = "";
            CVV = "";
            NameOnCard = "";
        }

        /// <summary>
        /// Inserts a space after every fourth character, e.g. "1234567812345678" becomes "1234 5678
        /// 1234 5678 " and Trim removes the trailing space; null or empty input is returned
        /// unchanged.
        /// </summary>
        string ToSpacedCreditCardNumber(string existingPaymentCardNumber) {

            if (string.IsNullOrEmpty(existingPaymentCardNumber)) {
                return existingPaymentCardNumber;
            }

            var builder = new System.Text.StringBuilder();
            var count = 1;

            foreach (var item in existingPaymentCardNumber) {
                builder.Append(item);

                if (count++ % 4 == 0)
                    builder.Append(" ");
            }

            return builder.ToString().Trim();
        }


        /// <summary>
        /// Returns null while the form is invalid; otherwise spaces are stripped from the card
        /// number, so the DTO carries the same unspaced form that InitializeAsync regroups.
        /// </summary>
        public CreateOrderPaymentDTO GetValidPaymentDetails() {
            if (DetailsValid == false) {
                return null;
            }

            return new CreateOrderPaymentDTO {
                NameOnCard = this.NameOnCard,
                CardNumber = this.CardNumber.Replace(" ", ""),
                CardExpiry = this.CardExpiry,
                Cvv = this.CVV,
                Persistent = this.SaveCard
            };
        }

        async Task Save(CancellationToken arg) {
            if (DetailsValid == false) {
                // The alert is not awaited, so Save returns at once and no navigation happens.
                MobileDialogService.DisplayNativeAlertAsync("Invalid Details", "Please check the details and try again", "Ok").FireAndForgetSafeAsync();
                return;
            }

            var validPaymentDetails = GetValidPaymentDetails();

            // The tuple key matches the parameter name InitializeAsync reads, so the receiving
            // screen can look the DTO up the same way.
            await NavigationService.GoBackAsync((nameof(CreateOrderPaymentDTO), validPaymentDetails));
        }

        /// <summary>
        /// Each field pipeline ignores blank values while its rule is still Indeterminate, so an
        /// untouched field never shows an error, but clearing a field that was already judged marks
        /// it Failed. A passing result is given zero delay and a failing one the 0.75 s grace
        /// before the state is set.
        /// </summary>
        void SetValidations() {

            var grace = TimeSpan.FromSeconds(0.75);

            this.WhenAnyValue(x => x.NameOnCard)
                .Where(x => !string.IsNullOrWhiteSpace(x) || NameOnCardValidation.State != ValidationState.Indeterminate)
                .Select(x => string.IsNullOrWhiteSpace(x) == false && x.Length >= 2)
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => {
                    NameOnCardValidation.State = x ? ValidationState.Passed : ValidationState.Failed;
                });

            this.WhenAnyValue(x => x.CardNumber)
                .Where(x => !string.IsNullOrWhiteSpace(x) || CardNumberValidation.State != ValidationState.Indeterminate)
                .Select(x => string.IsNullOrWhiteSpace(x) == false && x.Count(char.IsDigit) == 16 && x.All(c => c == ' ' || char.IsDigit(c)))
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => {
                    CardNumberValidation.State = x ? ValidationState.Passed : ValidationState.Failed;
                    // Reads CardNumber rather than the pipeline value, so the issuer reflects the
                    // current text even when validation failed.
                    CardIssuer = CardNumber.CardIssuer();
                });

            this.WhenAnyValue(x => x.CardExpiry)
                .Where(x => !string.IsNullOrWhiteSpace(x) || CardExpiryValidation.State != ValidationState.Indeterminate)
                .Select(x => string.IsNullOrWhiteSpace(x) == false && ValidateExpiry(x))
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => {
                    CardExpiryValidation.State = x ? ValidationState.Passed : ValidationState.Failed;
                });

            this.WhenAnyValue(x => x.CVV)
                .Where(x => !string.IsNullOrWhiteSpace(x) || CVVValidation.State != ValidationState.Indeterminate)
                .Select(x => string.IsNullOrWhiteSpace(x) == false && x.Length == "111".Length && x.All(char.IsDigit))
                .ThrottleToUI(x => x ? TimeSpan.Zero : grace)
                .Subscribe(x => {
                    CVVValidation.State = x ? ValidationState.Passed : ValidationState.Failed;
                });

            // Emits again whenever any one of the four states changes, so DetailsValid follows the
            // latest combination.
            this.WhenAnyValue(
                    x => x.NameOnCardValidation.State,
                    x => x.CardNumberValidation.State,
                    x => x.CardExpiryValidation.State,
                    x => x.CVVValidation.State)
                .Select(x => x.Item1 == ValidationState.Passed &&
                             x.Item2 == ValidationState.Passed &&
                             x.Item3 == ValidationState.Passed &&
                             x.Item4 == ValidationState.Passed)
                .Subscribe(valid => {
                    DetailsValid = valid;
                });
        }

        /// <summary>
        /// Accepts only "MM/YY": five characters of digits and '/', split into two two-character
        /// parts. The year is compared with the last two digits of the current year, and in the
        /// current year the month must be no earlier than the current month, e.g. with current
        /// two-digit year 30 and month 6, "05/30" fails, "06/30" passes and "13/31" fails on the
        /// month range.
        /// </summary>
        static bool ValidateExpiry(string x) {

            var formatValid = x.Length == 5
                              && x.All(c => char.IsDigit(c) || c == '/')
                              && x.Split(new[] { '/' }).Length == 2
                              && x.Split(new[] { '/' })[0].Length == 2
                              && x.Split(new[] { '/' })[1].Length == 2;

            if (!formatValid) {
                return false;
            }

            // Both parts are known to be two digits here, so int.Parse cannot throw.
            var month = int.Parse(x.Split(new[] { '/' })[0]);
            var year = int.Parse(x.Split(new[] { '/' })[1]);

            var now = DateTimeOffset.Now;
            var currentYearStr = now.Year.ToString();
            var currentYear = int.Parse(currentYearStr.Substring(currentYearStr.Length - 2, 2));

            var currentMonth = now.Month;

            var yearValid = year >= currentYear;
            var monthValid = month > 0 && month <= 12;

            if (year == currentYear) {
                monthValid = monthValid && month >= currentMonth;
            }

            return yearValid && monthValid;
        }
    }
}
