/*
 * Carries a public key and its identifier under snake_case JSON keys; either may be null.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

public record RotateKeyRequestDTO
{
    [JsonPropertyName("public_key")]
    public string? PublicKey { get; set; }

    [JsonPropertyName("public_key_id")]
    public string? PublicKeyId { get; set; }
}
