/*
 * Checks a four-digit PIN against two ValidationRule objects, whose State the view displays, and
 * reflects the result on the proceed button. Each PIN change runs ValidatePin. A valid PIN is then
 * saved through PinService together with the UseBio choice, as long as
 * AutomaticallySetPinWhenValid is on. The button stays disabled until a PIN passes both rules.
 */
using System;
using System.Data;
using System.Linq;
using System.Reactive.Linq;
using ImTools;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Pin;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin
{
    public class SetPinViewModel : ViewModelBase, IControlExternalProceedButton, ISetSceneItemResponse
    {
        readonly Lazy<IPinService> _pinServiceFactory;

        protected IPinService PinService => _pinServiceFactory.Value;

        string _pin;
        public string PIN
        {
            get => _pin;
            set => RaiseAndSetIfChanged(ref _pin, value);
        }

        /// <summary>
        /// Starts true and is passed to PinService.SetPin with each saved PIN.
        /// </summary>
        bool _useBio = true;
        public bool UseBio
        {
            get => _useBio;
            set => RaiseAndSetIfChanged(ref _useBio, value);
        }

        public bool AutomaticallySetPinWhenValid { get; set; } = true;

        public bool HideBiometricInfo { get; set; }

        public ValidationRule NonConsecutiveDigitsRule { get; set; }
        public ValidationRule NoMoreThanTwoRepeatedDigitsRule { get; set; }

        public SetPinViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IPinService> pinServiceFactory
        ) : base(loggerFactory, navigationServiceFactory)
        {
            _pinServiceFactory = pinServiceFactory;

            NonConsecutiveDigitsRule = new ValidationRule { Description = "• not be a set of consecutive digits" };
            NoMoreThanTwoRepeatedDigitsRule = new ValidationRule { Description = "• not contain more than two repeated digits" };

            // Logs only that the PIN changed, never its value.
            this.WhenAnyValue(x => x.PIN).Subscribe(x => { Logger.Information("PIN changed"); });

            // WhenAnyValue also emits the initial null, so the rules start Indeterminate and the
            // button starts disabled.
            this.WhenAnyValue(x => x.PIN)
                .Select(ValidatePin)
                .Do(x =>
                {
                    ProceedButtonStateController?.SetState(
                        x ? new SelrefenButtonState(SelrefenButtonStyle.Primary, "Set PIN") : new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Set PIN")
                    );
                })
                .Where(isValid => isValid && AutomaticallySetPinWhenValid)
                .SelectMany(async x =>
                {
                    // A PIN that fails to save disables the button again, so the step cannot be
                    // passed without a stored PIN.
                    try
                    {
                        await PinService.SetPin(PIN, UseBio);
                    }
                    catch (Exception e)
                    {
                        // Catching here keeps the subscription alive; an exception escaping
                        // SelectMany would end the stream, and later PIN changes would no longer
                        // be checked.
                        Logger.Error(e, "Error setting PIN");
                        ProceedButtonStateController?.SetState(new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Set PIN"));
                    }

                    return Unit.Default;
                })
                .Subscribe();
        }

        /// <summary>
        /// Reads the PIN property, not the argument; from the pipeline above, both hold the same
        /// value. Returns true only when both rules pass.
        /// </summary>
        public bool ValidatePin(string maybeValidPin)
        {

            // char.IsNumber accepts any Unicode numeric character, not just 0–9.
            if (PIN?.Length != 4 || PIN.Any(x => char.IsNumber(x) == false))
            {
                NonConsecutiveDigitsRule.State = ValidationState.Indeterminate;
                // Before four digits are entered, only the repeat rule can already fail: 111 fails
                // at once, while 11 or null stay Indeterminate because the check needs at least
                // three characters.
                NoMoreThanTwoRepeatedDigitsRule.State = NotContainMoreThanTwoRepeatedCharacters(PIN) ? ValidationState.Indeterminate : ValidationState.Failed;
                return false;
            }

            NonConsecutiveDigitsRule.State = NotContainFourSequentialCharacters(PIN) ? ValidationState.Passed : ValidationState.Failed;
            NoMoreThanTwoRepeatedDigitsRule.State = NotContainMoreThanTwoRepeatedCharacters(PIN) ? ValidationState.Passed : ValidationState.Failed;

            return new[]
            {
                NonConsecutiveDigitsRule,
                NoMoreThanTwoRepeatedDigitsRule
            }.All(x => x.State == ValidationState.Passed);
        }

        static bool ContainsSequentialCharacters(string input, int length)
        {
            if (string.IsNullOrEmpty(input) || length > input.Length)
            {
                return false;
            }

            var count = 0;
            // int.MinValue means the first character never matches, and adding 1 to it cannot
            // overflow.
            var prev = int.MinValue;
            // limit counts steps between neighbours, so length 4 gives 3. For 1234 the count
            // reaches 3 at '4', TakeWhile stops with 3 items, and 3 != 4 reports a run; 1235
            // resets at '5' and yields all 4 items.
            var limit = Math.Max(2, length - 1);
            var matches = input.TakeWhile(c =>
            {
                count = c == prev + 1 ? ++count : 0;
                prev = c;
                return count < limit;
            });
            // The lambda updates captured state, and Count() enumerates the sequence once; fewer
            // items than the input means a run was found.
            return matches.Count() != input.Length;
        }

        static bool ContainsRepeatedCharacters(string input, int length)
        {
            if (string.IsNullOrEmpty(input) || length > input.Length)
            {
                return false;
            }

            var count = 0;
            var prev = int.MinValue;
            // Only adjacent repeats count: with length 3 the limit is 2, so 1112 stops at the
            // third '1' and fails, while 1211 passes.
            var limit = Math.Max(1, length - 1);
            var matches = input.TakeWhile(c =>
            {
                count = c == prev ? ++count : 0;
                prev = c;
                return count < limit;
            });
            return matches.Count() != input.Length;
        }


        static bool NotContainMoreThanTwoRepeatedCharacters(string s) => !ContainsRepeatedCharacters(s, 3);

        /// <summary>
        /// The reversed string is checked too, so descending runs such as 4321 fail as well as
        /// ascending ones like 1234.
        /// </summary>
        static bool NotContainFourSequentialCharacters(string s) => !ContainsSequentialCharacters(s, 4) && !ContainsSequentialCharacters(string.Join("", s.Reverse()), 4);

        /// <summary>
        /// The button starts disabled until a valid PIN arrives.
        /// </summary>
        public SelrefenButtonState GetDesiredState() => new(SelrefenButtonStyle.Disabled, "Set PIN");
        public IExternalProceedButtonStateController ProceedButtonStateController { get; set; }
        public Func<object, System.Threading.Tasks.Task> SetResponse { get; set; }
    }
}
