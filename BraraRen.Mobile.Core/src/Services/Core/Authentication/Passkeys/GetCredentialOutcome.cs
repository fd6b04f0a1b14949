/*
 * Result of a credential request: its kind, the raw response text and the response as a DTO.
 */
using BraraRen.DTO.Auth;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Passkeys
{
    public record GetCredentialOutcome
    {
        public GetCredentialOutcomeKind Kind { get; set; }
        public string RawResponse { get; set; }
        public GetPublicKeyCredentialResponseDTO Response { get; set; }
    }
}
