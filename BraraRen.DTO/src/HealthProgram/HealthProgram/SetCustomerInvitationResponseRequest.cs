
#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
public record SetCustomerInvitationResponseRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }

    public string? InvitationId { get; set; }

    public string? Response { get; set; }

    /// <summary>
    /// Null means no offset was sent, which differs from an offset of zero.
    /// </summary>
    public int? Offset { get; set; } // Offsets are preferred to zoned dates because in some cases users may be dealing with UTC dates on the front end.

    /// <summary>
    /// Deconstruction order is customer, invitation, response, offset; reordering it breaks
    /// positional callers.
    /// </summary>
    public void Deconstruct(out string? customerId, out string? invitationId, out string? response, out int? offset)
    {
        customerId = CustomerId;
        invitationId = InvitationId;
        response = Response;
        offset = Offset;
    }
}
