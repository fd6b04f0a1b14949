/*
 * Pairs a validation state with an optional message that defaults to null.
 */
using BraraRen.Mobile.Core.Helpers.Validation;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss
{
    public record ValidationOutcome(ValidationState State, string Message = null);
}
