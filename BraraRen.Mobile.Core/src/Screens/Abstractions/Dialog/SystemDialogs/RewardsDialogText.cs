namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.SystemDialogs;

/// <summary>
/// The heading and body text a rewards dialog shows for one of its modes.
/// </summary>
public record RewardsDialogText(string Title, string Description);
