using System.Collections.Generic;
using BraraRen.Mobile.Core.Helpers.Validation;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements
{
    /// <summary>
    /// One measurement being entered, whatever its value type: the typed text, the accepted value
    /// and the rules it was checked against.
    /// </summary>
    public interface IEditMeasurementModel
    {
        string MeasurementKind { get; }

        string StringValue { get; set; }

        object Value { get; set; }

        bool IsValid { get; }

        bool IsWarn { get; }

        List<ValidationRule> Validations { get; }

        List<ValidationRule> Validate();

        List<ValidationRule> Warn();
    }
}
