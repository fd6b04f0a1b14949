/*
 * Wire strings for an offer's action: unset, launch_url, navigate or none.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownOfferAction
{
    public const string Unset = "unset";
    public const string LaunchUrl = "launch_url";
    public const string Navigate = "navigate";
    public const string None = "none";
}
