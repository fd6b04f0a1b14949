namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Enumerates the known health program invitation statuses.
/// </summary>
public static class KnownHealthProgramInvitationStatus
{
    /// <summary>
    /// An active invitation. This has not been replied to, or responded to, yet.
    /// </summary>
    public const string Active = "active";

    /// <summary>
    /// An expired invitation. Typically the customer failed to respond.
    /// </summary>
    public const string Expired = "expired";

    /// <summary>
    /// A declined invitation. The customer has declined to enrol and has supplied a reason for this decision.
    /// </summary>
    public const string Declined = "declined";

    /// <summary>
    /// An accepted invitation.
    /// </summary>
    public const string Accepted = "accepted";
}
