using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Auth;

// https://w3c.github.io/webappsec-credential-management/#dictdef-publickeycredentialjson
/// <summary>
/// Holds the Public Key Credential data returned after a user <b>logs in</b>.
/// </summary>
// dictionary PublicKeyCredentialJSON: RegistrationResponseJSON {
//   required AuthenticationResponseJSON response;
// };

public record GetPublicKeyCredentialResponseDTO
{
    /// <summary>
    /// Starts with an empty map so members with no matching property have somewhere to land; a
    /// payload with no unknown keys still leaves an empty dictionary, not null.
    /// </summary>
    public GetPublicKeyCredentialResponseDTO()
        => Extensions = new Dictionary<string, object>();

    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialjson-id
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialjson-rawid
    [JsonPropertyName("rawId")]
    public string? RawId { get; set; }
	
    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialjson-response
    [JsonPropertyName("response")]
    public GetPublicKeyCredentialResponsePayloadDTO? Response { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialjson-type
    [JsonPropertyName("type")]
    public string Type => "public-key";
	
    // https://w3c.github.io/webappsec-credential-management/#dom-publickeycredentialjson-extensions
    [JsonExtensionData]
    public Dictionary<string, object>? Extensions { get; set; }
}

// https://w3c.github.io/webappsec-credential-management/#dictdef-authenticatorassertionresponsejson
/// <summary>
/// Used by the server to validate a user login (matching the stored passkey against the one provided by the client).
/// </summary>
// dictionary AuthenticatorAssertionResponseJSON : AuthenticatorResponseJSON {
//     required Base64URLString authenticatorData;
//     required Base64URLString signature;
//     Base64URLString? userHandle;
//     Base64URLString? attestationObject;
// };

public record GetPublicKeyCredentialResponsePayloadDTO
{
    /// <summary>
    /// Same as the outer record: unknown keys in the response object are collected here rather than
    /// dropped.
    /// </summary>
    public GetPublicKeyCredentialResponsePayloadDTO()
        => Extensions = new Dictionary<string, object>();

    // https://w3c.github.io/webappsec-credential-management/#dom-authenticatorattestationresponse-attestationobject
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("attestationObject")]
    public string? AttestationObject { get; set; }
	

    // https://w3c.github.io/webappsec-credential-management/#dom-authenticatorresponse-clientdatajson
    [JsonPropertyName("clientDataJSON")]
    public string? ClientData { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-authenticatorattestationresponse-authenticatordata
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("authenticatorData")]
    public string? AuthenticatorData { get; set; }
	
    // https://w3c.github.io/webappsec-credential-management/#dom-authenticatorassertionresponse-signature
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("signature")]
    public string? Signature { get; set; }

    // https://w3c.github.io/webappsec-credential-management/#dom-authenticatorassertionresponse-userhandle
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("userHandle")]
    public string? UserHandle { get; set; }
 
    /// <summary>
    /// Catches every response member not bound above (for example "transports") and writes them
    /// back out on serialize, so round-tripping keeps fields this record does not name. Any named
    /// property above that is null and marked WhenWritingNull is omitted instead of sent as null.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, object>? Extensions { get; set; }
}
