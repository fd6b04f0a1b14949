/*
 * Echoes the customer and instance ids beside a nullable ProgramDashboard result.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramDashboardResponse
{
    public string? CustomerId { get; set; }
    public string? InstanceId { get; set; }
    public ProgramDashboard? Dashboard { get; set; }
}
