/*
 * Wraps a collection of prescriptions for JSON and exposes its first entry as the current
 * prescription.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record PrescriptionChain(IReadOnlyCollection<Prescription> Prescriptions)
{
    private Prescription _current;

    [JsonPropertyName("prescriptions")]
    public IReadOnlyCollection<Prescription> Prescriptions { get; init; } = Prescriptions;

    [JsonPropertyName("current")]
    public Prescription Current => _current ??= this.Prescriptions.FirstOrDefault();
}
