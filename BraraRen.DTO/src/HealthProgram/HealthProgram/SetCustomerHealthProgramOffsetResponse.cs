/*
 * Empty reply to an offset change, carrying no data.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record SetCustomerHealthProgramOffsetResponse
{
}
