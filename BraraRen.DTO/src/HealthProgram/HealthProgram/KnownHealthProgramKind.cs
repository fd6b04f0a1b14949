namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Contains health program kind names,
/// </summary>
public static class KnownHealthProgramKind
{
    /// <summary>
    /// Indicates a weight health program.
    /// </summary>
    public const string Weight = "weight";
}
