/*
 * Holds the data a client needs to ask for a passkey login, under fixed JSON keys: a challenge,
 * allowed credential descriptors, the origin and a user id.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

// https://w3c.github.io/webappsec-credential-management/#dictdef-publickeycredentialrequestoptions
// allowCredentials = [];
public record GetPasskeysResponseDTO
{
    [JsonPropertyName("challenge")]
    public string? Challenge { get; set; }

    /// <summary>
    /// A null value is written as JSON null, not as an empty array.
    /// </summary>
    [JsonPropertyName("credentials")]
    public IEnumerable<PublicKeyCredentialDescriptorDTO>? Credentials { get; set; }

    [JsonPropertyName("origin")]
    public string? Origin { get; set; }
	
    /// <summary>
    /// A non-nullable bool, so it is false whenever the JSON omits it.
    /// </summary>
    [JsonPropertyName("required")]
    public bool Required { get; set; }
	
    [JsonPropertyName("user_id")]
    public string? UserId { get; set; }
}
