namespace BraraRen.Mobile.Core.Controls.ModeSelector;

/// <summary>
/// A view model with a selectable mode, which ModeSelectorView reads and sets.
/// </summary>
public interface IMode<TMode>
{
    TMode Mode { get; set; }
}
