using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Record equality compares Data by reference, so two flags with identical entries are unequal
/// unless they share one dictionary.
/// </summary>
public record HealthProgramFlag
{
    /// <summary>
    /// The identifier for the health program flag.
    /// </summary>
    public string Identifier { get; set; } = null!;

    /// <summary>
    /// Additional data related to the health program flag.
    /// </summary>
    public Dictionary<string, string> Data { get; set; } = new();
}
