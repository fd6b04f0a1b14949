/*
 * Reports the outcome of an invitation reply: a success flag, the invitation and instance
 * identifiers, and an optional message.
 */
#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
public record SetCustomerInvitationResponseResponse
{
    public bool Success { get; set; }

    public string? InvitationId { get; set; }

    public string? InstanceId { get; set; }

    public string? Message { get; set; }
}
