/*
 * A mutable record pairing a frequency kind with an alignment, built through either constructor or
 * by setting properties.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record Frequency
{
    public Frequency()
    {
    }
    public Frequency(FrequencyKind kind, FrequencyAlignment alignment)
    {
        Kind = kind;
        Alignment = alignment;
    }

    public FrequencyKind Kind { get; set; }

    public FrequencyAlignment Alignment { get; set; }
}
