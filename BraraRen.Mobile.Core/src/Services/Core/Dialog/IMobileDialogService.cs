namespace BraraRen.Mobile.Core.Services.Core.Dialog;

using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice;
using ReactiveMarbles.Core;
using AiForms.Dialogs.Abstractions;
using Prism.AppModel;
using Prism.Services;

/// <summary>
/// App-wide dialog service that wraps native alerts, prompts, action sheets and custom dialog
/// views.
/// </summary>
public interface IMobileDialogService
{
    /// <summary>
    /// Returns true when the accept button is chosen and false for cancel.
    /// </summary>
    Task<bool> DisplayNativeAlertAsync(
        string title,
        string message,
        string acceptButton,
        string cancelButton);

    /// <summary>
    /// Single-button alert that only waits for dismissal.
    /// </summary>
    Task DisplayNativeAlertAsync(string title, string message, string cancelButton = "OK");

    /// <summary>
    /// The params array lets callers pass any number of buttons inline.
    /// </summary>
    Task DisplayNativeActionSheetAsync(string title, params IActionSheetButton[] buttons);

    /// <summary>
    /// Shows a choice dialog and returns the option picked.
    /// </summary>
    Task<TOption> Choose<TOption>(ChoiceDialogConfiguration<TOption> config);

    /// <summary>
    /// The button text defaults to "Ok".
    /// </summary>
    Task Alert(string title, string message, string okButtonText = "Ok");

    /// <summary>
    /// The accept text defaults to "OK", with a different case from the "Ok" default of Alert.
    /// </summary>
    Task<string> DisplayNativePromptAsync(
        string title,
        string message,
        string initialValue,
        KeyboardType keyboardType = KeyboardType.Plain,
        string accept = "OK");

    /// <summary>
    /// Shows a custom dialog view of type TView bound to the given view model: true when it was
    /// completed, false when cancelled (back or a tap outside).
    /// </summary>
    Task<bool> DisplayCustom<TView>(IRxObject viewModel) where TView : DialogView;

    /// <summary>
    /// Shows a custom dialog registered under the identifier.
    /// </summary>
    Task DisplayCustom(string identifier);

    /// <summary>
    /// Returns the action the user chose from the sheet.
    /// </summary>
    Task<ActionSheetAction> DisplaySheetActionSheet(
        string title,
        string message,
        params ActionSheetAction[] actions);
}
