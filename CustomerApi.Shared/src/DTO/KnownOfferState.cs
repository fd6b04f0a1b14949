/*
 * Offer state strings: unset, plus the activated, completed and finalised states.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownOfferState
{
    public const string Unset = "unset";
    
    public const string Activated = "activated";
    public const string Completed = "completed";
    public const string Finalised = "finalised";
}
