/*
 * Pairs a date with a text description as one dated history entry. Record equality makes equal
 * pairs compare equal.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using NodaTime;

using System.Text.Json.Serialization;

public record PrescriptionEvent(LocalDate Date, string Description)
{
    [JsonPropertyName("date")]
    public LocalDate Date { get; init; } = Date;

    [JsonPropertyName("description")]
    public string Description { get; init; } = Description;
}
