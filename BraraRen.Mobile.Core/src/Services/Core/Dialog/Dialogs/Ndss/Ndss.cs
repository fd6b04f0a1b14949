namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;


/// <summary>
/// Describes the possible outcomes of the NDSS dialog.
/// </summary>
public enum NdssDialogOutcome
{
    /// <summary>
    /// The numbers are fixed explicitly; Continue is zero and so is the default outcome.
    /// </summary>
    Continue = 0,
    Remove = 1,
    Cancel = 2,
}

/// <summary>
/// Describes the ways in which a dialog may either set the NDSS number, or need the caller to set it.
/// </summary>
public enum NdssSetResult
{
    /// <summary>
    /// Describes a result where the dialog does not perform <see cref="NdssDialogConfiguration.SetNumberIfMatched"/>
    /// itself, and needs to invoke it after the prompt has been displayed.
    /// </summary>
    BeforePrompt = 0,

    /// <summary>
    /// Describes a result where the number has been set before the result was
    /// invoked, in order to maintain a same-thread call of <see cref="NdssDialogConfiguration.SetNumberIfMatched"/> (to account for controls like
    /// the time picker's inaccessable value until set, to make the number matchable).
    /// </summary>
    AfterPrompt = 1,
}
