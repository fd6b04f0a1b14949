/*
 * Immutable pair of a kind and a value that names a prescription identifier, compared by value.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public readonly record struct PrescriptionIdentifier(string Kind, string Value)
{
    [JsonPropertyName("kind")]
    public string Kind { get; init; } = Kind;

    [JsonPropertyName("value")]
    public string Value { get; init; } = Value;
}
