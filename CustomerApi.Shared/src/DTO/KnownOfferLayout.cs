/*
 * Wire strings for an offer's layout: unset, hero, horizontal or vertical.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownOfferLayout
{
    public const string Unset = "unset";
    public const string Hero = "hero";
    public const string Horizontal = "horizontal";
    public const string Vertical = "vertical";
}
