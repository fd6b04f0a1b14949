using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

// https://w3c.github.io/webappsec-credential-management/#dictdef-publickeycredentialrequestoptions
// dictionary PublicKeyCredentialRequestOptions {
//     BufferSource                              challenge;
//     unsigned long                             timeout;
//     USVString                                 rpId;
//     sequence<PublicKeyCredentialDescriptor>   allowCredentials = [];
//     UserVerificationRequirement               userVerification = "preferred";
//     required PRFExtensionInputs               prf;
//     AuthenticationExtensionsClientInputs      extensions;
// };

// https://w3c.github.io/webauthn/#dom-publickeycredentialdescriptor-id
public record PublicKeyCredentialDescriptorDTO
{
    /// <summary>
    /// Left null here, the serializer still writes the key as "id": null, since no ignore condition
    /// is set on this property.
    /// </summary>
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    /// <summary>
    /// Getter-only, so it is always written as "public-key" and any incoming value is ignored on
    /// read.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type => "public-key";
}
