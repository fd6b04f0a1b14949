/*
 * Asks for one invitation by id; InvitationId must be set at construction, while CustomerId may
 * stay null.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramInvitationRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }
    public required string InvitationId { get; set; }

    /// <summary>
    /// Unpacks as (customerId, invitationId), in that order.
    /// </summary>
    public void Deconstruct(out string? customerId, out string invitationId)
    {
        customerId = CustomerId;
        invitationId = InvitationId;
    }
}
