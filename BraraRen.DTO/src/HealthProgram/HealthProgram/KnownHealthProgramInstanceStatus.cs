namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Lists known health program instance statuses.
/// </summary>
public static class KnownHealthProgramInstanceStatus
{
    /// <summary>The status of an active health program instance.</summary>
    public const string Active = "active";

    /// <summary>The status of a completed health program instance.</summary>
    public const string Completed = "completed";

    /// <summary>The status of an abandoned health program instance.</summary>
    public const string Abandoned = "abandoned";

    /// <summary>The status of an health program instance that was abandoned to be swapped.</summary>
    public const string Swapped = "swapped";

    /// <summary>The status of a paused health program instance.</summary>
    public const string Paused = "paused";
}
