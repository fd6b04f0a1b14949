namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

/// <summary>
/// A data transfer object describing an object which can launch a prescription.
/// </summary>
public readonly record struct PrescriptionSubject(
    [property: JsonPropertyName("id")]
    string? Id,

    [property: JsonPropertyName("name")]
    string? Name);

/// <summary>
/// A data transfer object which holds a string context and a value pair.
/// </summary>
public readonly record struct PrescriptionSource(
    [property: JsonPropertyName("name")]
    string? Name,

    [property: JsonPropertyName("value")]
    string? Value) : IPrescriptionSource;
