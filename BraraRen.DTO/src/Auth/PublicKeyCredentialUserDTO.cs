using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

// https://w3c.github.io/webappsec-credential-management/#dictdef-publickeycredentialuserentity
// dictionary PublicKeyCredentialUserEntity: PublicKeyCredentialEntity {
//     required BufferSource id;
//     required DOMString    displayName;
// };

// dictionary PublicKeyCredentialEntity {
//     required DOMString name;
// };

public record PublicKeyCredentialUserDTO
{
    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialentity-name
    [JsonPropertyName("name")]
    public string? Name { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialuserentity-id
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialuserentity-displayname
    [JsonPropertyName("displayName")]
    public string? DisplayName { get; set; }
}
