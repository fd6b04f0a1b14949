/*
 * Extension item holding a day offset, with unmatched JSON kept in ExtensionData.
 */
namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record HealthProgramTimeTravel:ExtensionItemBase
{
    public int OffsetDays { get; set; }
}
