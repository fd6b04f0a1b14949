/*
 * Reports the verification result as a free-form, nullable string under outcome.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

public record VerifyPasskeysResponseDTO
{
    [JsonPropertyName("outcome")]
    public string? Outcome { get; set; }
}
