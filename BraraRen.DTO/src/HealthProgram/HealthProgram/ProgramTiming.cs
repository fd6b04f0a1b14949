namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Participant's position in the program day schedule; records compare all properties by value.
/// </summary>
public record ProgramTiming()
{
    public HealthProgramTimeTravel TimeTravel { get; set; }

    // Offset up through now.
    public int StartOffset { get; set; }

    // Includes seconds dedicated to the offset.
    public int RawDayIndex { get; set; }

    // Doesn't include seconds dedicated to the offset.
    public int OffsettedDayIndex { get; set; }
}
