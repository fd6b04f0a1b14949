namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Represents the possible alignment values for a frequency.
/// </summary>
public enum FrequencyAlignment
{
    /// <summary>
    /// The alignment is via the start of the program. Thus a five-day frequency would be every five days from the program's start date.
    /// </summary>
    ProgramStart,

    /// <summary>
    /// The alignment is calendar based. Thus a five-day frequency would be every Monday (and presumably also Thursday), for instance.
    /// </summary>
    Calendar
}
