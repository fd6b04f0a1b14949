/*
 * Holds one measurement typed in as text and re-checks that text against two caller-supplied rule
 * sets each time it changes: validation rules and warning rules. The text is parsed into T, and
 * Value is written only when every validation rule passes. IsValid and IsWarn are set during each
 * check, while the rule lists reach Validations and Warnings on the main thread. The Validate and
 * Warn delegates are called on any non-blank text, so they must be assigned before such text
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements
{
    /// <summary>
    /// Generic over the parsed value type; the non-generic interface lets a view handle a model of
    /// any T.
    /// </summary>
    public record EditMeasurementModel<T> : ReactiveRecord, IEditMeasurementModel
    {
        private string _measurementKind;
        public string MeasurementKind
        {
            get => _measurementKind;
            set => this.RaiseAndSetIfChanged(ref _measurementKind, value);
        }

        private string _measurementUnit;
        public string MeasurementUnit
        {
            get => _measurementUnit;
            set => this.RaiseAndSetIfChanged(ref _measurementUnit, value);
        }

        private T _value;

        public T Value
        {
            get => _value;
            set => this.RaiseAndSetIfChanged(ref _value, value);
        }

        private bool _isValid;

        public bool IsValid
        {
            get => _isValid;
            set => this.RaiseAndSetIfChanged(ref _isValid, value);
        }

        private bool _isWarn;

        public bool IsWarn
        {
            get => _isWarn;
            set => this.RaiseAndSetIfChanged(ref _isWarn, value);
        }

        /// <summary>
        /// A value counts as valid only when every rule returned here has State Passed, so an empty
        /// list also passes.
        /// </summary>
        private Func<T, List<ValidationRule>> _validate;

        public Func<T, List<ValidationRule>> Validate
        {
            get => _validate;
            set => _validate = value;
        }

        private Func<T, List<ValidationRule>> _warn;
        public Func<T, List<ValidationRule>> Warn
        {
            get => _warn;
            set => _warn = value;
        }

        private List<ValidationRule> _validations = new List<ValidationRule>();
        public List<ValidationRule> Validations
        {
            get => _validations;
            set => this.RaiseAndSetIfChanged(ref _validations, value);
        }

        private List<ValidationRule> _warnings = new List<ValidationRule>();
        public List<ValidationRule> Warnings
        {
            get => _warnings;
            set => this.RaiseAndSetIfChanged(ref _warnings, value);
        }


        List<ValidationRule> IEditMeasurementModel.Validate()
        {
            // Blank input gives one Indeterminate rule instead of a failure, and the Validate
            // delegate is not called.
            if (StringValue.IsNullOrWhiteSpace())
            {
                IsValid = false;
                return new List<ValidationRule>()
                {
                    new() {Description = "", State = ValidationState.Indeterminate}
                };
            }

            // Text that does not parse, such as "abc", or any text when T is not double, fails
            // with a fixed message before the rules run.
            if (!TryConvert(StringValue, out T validateValue))
            {
                IsValid = false;
                return new List<ValidationRule>()
                {
                    new() {Description = "Input is not valid", State = ValidationState.Failed}
                };
            }
            var validations = Validate(validateValue);

            // Only a fully passing check commits the parsed value, e.g. "72.5" becomes Value 72.5;
            // after a failure, Value keeps its last accepted number.
            if (!validations.Any(x => x.State != ValidationState.Passed))
            {
                Value = validateValue;
                IsValid = true;

                return validations;
            }

            IsValid = false;
            return validations;
        }

        List<ValidationRule> IEditMeasurementModel.Warn()
        {
            if (StringValue.IsNullOrWhiteSpace())
            {
                IsWarn = false;
                return new List<ValidationRule>()
                {
                    new() {Description = "", State = ValidationState.Indeterminate}
                };
            }

            // Unlike Validate, an unparsable entry returns no warnings, so only the validation
            // side reports the conversion error.
            if (!TryConvert(StringValue, out T validateValue))
            {
                IsWarn = false;
                return new List<ValidationRule>();
            }
            var warnings = Warn(validateValue);

            // Passing warning rules also write Value, but only when the validation rules accept
            // it.
            if (!warnings.Any(x => x.State != ValidationState.Passed))
            {
                if (!Validate(validateValue).Any(x => x.State != ValidationState.Passed))
                    Value = validateValue;
                IsWarn = true;

                return warnings;
            }

            IsWarn = false;
            return warnings;
        }

        object IEditMeasurementModel.Value
        {
            get => Value;
            set => Value = (T) value;
        }

        private string _stringValue;

        public string StringValue
        {
            get => _stringValue;
            set => this.RaiseAndSetIfChanged(ref _stringValue, value);
        }

        public EditMeasurementModel()
        {
            // WhenAnyValue also emits the current StringValue on subscription, so both checks run
            // once here with null text and take the blank path. Only the list assignments move to
            // the main thread; the checks and the IsValid and IsWarn updates run on the thread
            // that set StringValue.
            this.WhenAnyValue(x => x.StringValue)
                .Select(x => (this as IEditMeasurementModel)?.Warn())
                .WhereNotNull()
                .ObserveOn(BasePage.MainThread)
                .Subscribe(x => Warnings = x);

            this.WhenAnyValue(x => x.StringValue)
                .Select(x => (this as IEditMeasurementModel)?.Validate())
                .WhereNotNull()
                .ObserveOn(BasePage.MainThread)
                .Subscribe(x => Validations = x);
        }

        private bool TryConvert(string stringValue, out T value)
        {
            try
            {
                value = default;

                // Only double is parsed, via double.TryParse with the current culture; for any
                // other T this returns false, so all non-blank input is reported invalid.
                if (typeof(T) == typeof(double) && double.TryParse(stringValue, out var x))
                {
                    value = (T)(object) x;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                value = default;
                return false;
            }
        }
    }
}
