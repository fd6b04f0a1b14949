/*
 * Wire strings for the medium an offer targets: app, web or unset.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownOfferMedium
{
    public const string Unset = "unset";
    public const string App = "app";
    public const string Web = "web";
}
