/*
 * Applies an optional HealthProgramTimeTravel value to a customer's program instance; every field
 * is nullable.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record SetCustomerHealthProgramTimeTravelRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }
    public string? InstanceId { get; set; }
    public HealthProgramTimeTravel? TimeTravel { get; set; }

    /// <summary>
    /// Supports var (c, i, t) = request syntax.
    /// </summary>
    public void Deconstruct(out string? customerId, out string? instanceId, out HealthProgramTimeTravel? timeTravel)
    {
        customerId = CustomerId;
        instanceId = InstanceId;
        timeTravel = TimeTravel;
    }
}
