/*
 * Settings for an action sheet: an optional title and message, whether cancelling is allowed (on
 * by default), and its actions, starting as an empty list.
 */
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;

public record ActionSheetConfig
{
    public string Title { get; init; } = null;
    public string Message { get; init; } = null;
    public bool AllowCancel { get; init; } = true;
    public List<ActionSheetAction> Actions { get; init; } = new List<ActionSheetAction>();
}
