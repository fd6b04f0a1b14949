namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Represents known program content customer status values.
/// </summary>
public static class KnownProgramContentCustomerStatus
{
    /// <summary>Indicates that said content isn't yet available to be worked on.</summary>
    public const string NotYetAvailable = "not-yet-available";

    /// <summary>Indicates that said content is available to the customer to perform.</summary>
    public const string Pending = "pending";

    /// <summary>Indicates that said content in the process of being worked on by the customer.</summary>
    public const string InProgress = "in-progress";

    /// <summary>Indicates that said content has been completed by the customer.</summary>
    public const string Completed = "completed";
}
