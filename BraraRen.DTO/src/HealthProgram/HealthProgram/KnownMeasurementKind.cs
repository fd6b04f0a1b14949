namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Contains allowed measurement kinds that may be sourced through health programs.
/// </summary>
public static class KnownMeasurementKind
{
    /// <summary>Indicates a weight.</summary>
    public const string Weight = "weight";

    /// <summary>Indicates a waist size.</summary>
    public const string Waist = "waist";
}
