/*
 * Wraps the credential a client returns after login under the JSON key payload.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

public record VerifyPasskeyRequestDTO
{
    [JsonPropertyName("payload")]
    public GetPublicKeyCredentialResponseDTO? Payload { get; set; }
}
