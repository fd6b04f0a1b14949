namespace BraraRen.Mobile.Core.Screens.Dashboard.Models;

/// <summary>
/// The steps of the dashboard feedback flow; it starts at InitialPrompt.
/// </summary>
public enum FeedbackMode
{
    InitialPrompt,
    ReviewPrompt,
    FeedbackPrompt,
    FeedbackGather,
    Done
}
