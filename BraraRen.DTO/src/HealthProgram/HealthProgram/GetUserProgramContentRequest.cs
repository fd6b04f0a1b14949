
#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
/// <summary>
/// Carries the customer id through IHaveCustomerId; a null ProgramInstanceId is left for the
/// service to interpret.
/// </summary>
public record GetUserProgramContentRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }

    public string? ProgramInstanceId { get; set; } // For users who are enrolled, they may be not be accessing the "default" version of a program.
}
