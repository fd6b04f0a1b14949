/*
 * Maps one prescription to and from the API's snake_case JSON. The date fields are NodaTime
 * LocalDates read and written as ISO date strings. Optional fields are left out of the output when
 * null. Identifiers and Extensions start empty, so a body without those keys leaves them empty
 * rather than null. PrescriptionSubject is a separate id and name pair, and both of its values may
 * be null.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using Converters;

using NodaTime;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// One prescription of a chain. Kind, State and Availability take the Known* values; Source is read
/// and written through PrescriptionSourceJsonConverter.
/// </summary>
public record Prescription
{
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }

    [JsonPropertyName("prescription_id")]
    public string PrescriptionId { get; set; }

    [JsonPropertyName("availability")]
    public string Availability { get; set; }

    [JsonPropertyName("description")]
    public string Description { get; set; }

    [JsonPropertyName("instruction")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Instruction { get; set; }

    [JsonPropertyName("kind")]
    public string Kind { get; set; }

    [JsonPropertyName("source")]
    public IPrescriptionSource Source { get; set; }

    [JsonPropertyName("state")]
    public string State { get; set; }

    /// <summary>
    /// AuthoredOn uses the non-null converter, which accepts only a date string, so a JSON null
    /// here is a JsonException. An absent key leaves the default LocalDate.
    /// </summary>
    [JsonPropertyName("authored_on")]
    [JsonConverter(typeof(NodaTimeLocalDateJsonConverter))]
    public LocalDate AuthoredOn { get; set; }

    /// <summary>
    /// HandleNull lets a JSON null read as null. WhenWritingNull drops the key, so on write the
    /// converter never sees a null.
    /// </summary>
    [JsonPropertyName("provided_on")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? ProvidedOn { get; set; }

    [JsonPropertyName("supplies_remaining")]
    public int SuppliesRemaining { get; set; }

    [JsonPropertyName("valid_until")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? ValidUntil { get; set; }

    [JsonPropertyName("is_archived")]
    public bool IsArchived { get; set; }

    [JsonPropertyName("prescribed_to_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PrescribedToId { get; set; }

    [JsonPropertyName("prescribed_to_name")]
    public string PrescribedToName { get; set; }

    /// <summary>
    /// This is a HashSet, so identifiers that are equal by that type's equality collapse into one
    /// on read.
    /// </summary>
    [JsonPropertyName("identifiers")]
    public HashSet<PrescriptionIdentifier> Identifiers { get; set; } = new();

    /// <summary>
    /// Free-form string pairs such as "cmi_key" and "is_chart_based".
    /// </summary>
    [JsonPropertyName("extensions")]
    public Dictionary<string, string> Extensions { get; set; } = new();
}

/// <summary>
/// The person a prescription group is for.
/// </summary>
public readonly record struct PrescriptionSubject(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("name")] string? Name);
