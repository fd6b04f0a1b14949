namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Lists known notification categories for health program notifications.
/// </summary>
public static class KnownHealthProgramNotificationCategory
{
    /// <summary>
    /// A health program invitation.
    /// </summary>
    public const string HealthProgramInvitation = "health_program_invitation";

    /// <summary>
    /// Reports that new content is going to show up on tomorrow, and encourages the customer to pop in to onEm on tomorrow.
    /// </summary>
    public const string HealthProgramContent = "health_program_content";
}
