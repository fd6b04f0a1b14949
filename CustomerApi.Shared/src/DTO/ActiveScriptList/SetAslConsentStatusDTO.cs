/*
 * Carries a consent id and the status to set for it.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList
{
    public record SetAslConsentStatusDTO
    {
        public string ConsentId { get; set; }
        public string Status { get; set; }
    }
}
