using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Represents a full health program.
/// </summary>
public record HealthProgramDefinition()
{
    /// <summary>
    /// Metadata about the program. Used to create the progress endpoint.
    /// </summary>
    public ProgramMetadata Metadata { get; set; } = null!;

    /// <summary>
    /// The treatment that should be processed.
    /// </summary>
    public ProgramTreatment Treatment { get; set; } = null!;

    /// <summary>
    /// The measurements that should be processed.
    /// </summary>
    public ProgramMeasurementsDefinition Measurements { get; set; } = null!;

    /// <summary>
    /// Content to attach to time points.
    /// </summary>
    public ProgramContentDefinition Content { get; set; } = null!;

    /// <summary>
    /// The measurements being filed. Computed from the measurement definitions.
    /// </summary>
    [JsonIgnore]
    public List<string> AllMeasurementKinds => Measurements.Measurements.Select(x => x.MeasurementKind).Distinct()
        .ToList();

    /// <summary>
    /// Foreign fields with semi-decoded values. Don't set.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; } = new();
}
