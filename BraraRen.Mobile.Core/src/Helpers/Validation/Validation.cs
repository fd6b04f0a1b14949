using NodaTime;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Helpers.Validation
{
    /// <summary>
    /// Where a form field's check stands. Indeterminate until checked; the other names callers use
    /// mean the same as these three (Normal: not checked yet, Valid and Success: passed, Invalid:
    /// failed).
    /// </summary>
    public enum ValidationState
    {
        Indeterminate,
        Passed,
        Failed,
        Normal = Indeterminate,
        Valid = Passed,
        Success = Passed,
        Invalid = Failed,
    }

    /// <summary>
    /// One check of a form: the message to show (Description) and its current State, which views
    /// follow through WhenAnyValue.
    /// </summary>
    public class ValidationRule : ReactiveObject
    {
        private ValidationState _state;
        private string _description;

        public ValidationState State
        {
            get => _state;
            set => this.RaiseAndSetIfChanged(ref _state, value);
        }

        public string Description
        {
            get => _description;
            set => this.RaiseAndSetIfChanged(ref _description, value);
        }
    }

    /// <summary>
    /// A view model with a date of birth field, which FormHelpers.GetDateOfBirthView binds.
    /// </summary>
    public interface IHaveDateOfBirthWithValidation
    {
        LocalDate? DateOfBirth { get; set; }
        ValidationRule DateOfBirthValidation { get; }
    }
}
