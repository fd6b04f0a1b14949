/*
 * Pairs the required invitation id with ProgramMetadata and ProgramTreatment values, each of which
 * may be null.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramInvitationResponse
{
    public string? CustomerId { get; set; }
    public required string InvitationId { get; set; }
    public ProgramMetadata? ProgramMetadata { get; set; }
    public ProgramTreatment? Treatment { get; set; }
}
