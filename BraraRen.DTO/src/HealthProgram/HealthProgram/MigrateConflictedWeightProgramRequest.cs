namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Moves the customer from the instance FromInstanceId to the program of the invitation
/// ToInvitationId.
/// </summary>
public record MigrateConflictedWeightProgramRequest
{
    public string? FromInstanceId { get; set; }
    public string? ToInvitationId { get; set; }
}

/// <summary>
/// The instance the customer was moved to.
/// </summary>
public record MigrateConflictedWeightProgramResponse
{
    public string? NewInstanceId { get; set; }
}
