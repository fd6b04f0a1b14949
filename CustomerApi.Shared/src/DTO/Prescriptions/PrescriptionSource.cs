namespace CustomerApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

/// <summary>
/// A source of a name KnownPrescriptionSource does not list: only the shared name and value.
/// </summary>
public readonly record struct PrescriptionSource(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("value")] string Value) : IPrescriptionSource;

/// <summary>
/// From the customer's active script list, named by AslId.
/// </summary>
public readonly record struct AslPrescriptionSource(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("value")] string Value,
    [property: JsonPropertyName("asl_id")] string AslId) : IPrescriptionSource;

/// <summary>
/// From the prescription delivery service: only the shared name and value.
/// </summary>
public readonly record struct PdsPrescriptionSource(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("value")] string Value) : IPrescriptionSource;

/// <summary>
/// Held by a pharmacy; it can be ordered only at CustomerStoreId.
/// </summary>
public readonly record struct PharmacyPrescriptionSource(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("value")] string Value,
    [property: JsonPropertyName("customer_store_id")] string CustomerStoreId) : IPrescriptionSource;
