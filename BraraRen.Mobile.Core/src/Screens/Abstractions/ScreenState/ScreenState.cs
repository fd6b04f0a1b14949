namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

/// <summary>
/// Where a screen's fetch stands: New before the first fetch, Fetching while one runs, then
/// Success or Error. Unknown is shown like Fetching.
/// </summary>
public enum ScreenState
{
    New,
    Fetching,
    Success,
    Error,
    Unknown
}
