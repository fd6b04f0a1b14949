namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Lists well known data keys.
/// </summary>
public static class KnownHealthProgramNotificationDataKey
{
    /// <summary>
    /// Refers to a health program invitation. This is used where a notification category refers to a health program invitation, instead of (say) a health program instance.
    /// </summary>
    public const string HealthProgramInvitationId = "health_program_invitation_id";

    /// <summary>
    /// Referers to a health program instance.
    /// </summary>
    public const string HealthProgramInstanceId = "health_program_instance_id";
}
