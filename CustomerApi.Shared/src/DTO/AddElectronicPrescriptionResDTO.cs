/*
 * Response record for adding an electronic prescription: a success flag with an outcome, an error
 * text or a prescription id, each read from snake_case JSON keys.
 */
using System.Text.Json.Serialization;

#nullable enable
namespace CustomerApi.Shared.DTO;

public record AddElectronicPrescriptionResDTO
{
    [JsonPropertyName("outcome")]
    public string? Outcome { get; set; }
    [JsonPropertyName("success")]
    public bool Success { get; set; }
    [JsonPropertyName("error")]
    public string? Error { get; set; }
    [JsonPropertyName("prescription_id")]
    public string? PrescriptionId { get; set; }
}
