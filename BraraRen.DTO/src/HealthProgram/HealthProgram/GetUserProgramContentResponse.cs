/*
 * Returns program timing and the definition with customer status; either property may be null.
 */
using NodaTime;

#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
public record GetUserProgramContentResponse
{
    public ProgramTiming? Timing { get; set; }

    public HealthProgramDefinitionWithCustomerStatus? Definition { get; set; }
}
