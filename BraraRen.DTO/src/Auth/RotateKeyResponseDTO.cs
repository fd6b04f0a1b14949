/*
 * Holds one nullable value, read and written under the JSON key sub.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

public record RotateKeyResponseDTO
{
    [JsonPropertyName("sub")]
    public string? Sub { get; set; }
}
