/*
 * Carries an optional customer id and instance id for a dashboard lookup, implementing
 * IHaveCustomerId.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramDashboardRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }
    public string? InstanceId { get; set; }

    /// <summary>
    /// Enables tuple-style unpacking, which records declared without a parameter list do not
    /// generate.
    /// </summary>
    public void Deconstruct(out string? customerId, out string? instanceId)
    {
        customerId = CustomerId;
        instanceId = InstanceId;
    }
}
