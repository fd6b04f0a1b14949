/*
 * Sets an integer offset on a customer's program instance; Offset is zero when never assigned.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record SetCustomerHealthProgramOffsetRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }
    public string? InstanceId { get; set; }
    public int Offset { get; set; }

    /// <summary>
    /// Unpacks all three values in declaration order.
    /// </summary>
    public void Deconstruct(out string? customerId, out string? instanceId, out int offset)
    {
        customerId = CustomerId;
        instanceId = InstanceId;
        offset = Offset;
    }
}
