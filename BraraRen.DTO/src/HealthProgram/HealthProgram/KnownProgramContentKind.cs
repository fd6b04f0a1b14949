namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Represents known program content kinds.
/// </summary>
public static class KnownProgramContentKind
{
    /// <summary>A web page.</summary>
    public const string WebPage = "web-page";

    /// <summary>A web video.</summary>
    public const string WebVideo = "web-video";

    /// <summary>A personal measurement entry activity.</summary>
    public const string ActionMeasure = "action-measure";

    /// <summary>An action to set up reminders.</summary>
    public const string ActionReminders = "action-reminders";

    /// <summary>An action to reorder something.</summary>
    public const string ActionReorder = "action-reorder";
}
