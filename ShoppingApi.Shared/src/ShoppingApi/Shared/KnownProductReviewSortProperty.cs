/*
 * Holds the two review sort property names as lowercase strings.
 */
namespace ShoppingApi.Shared;

public static class KnownProductReviewSortProperty
{
    public const string Date   = "date";
    public const string Rating = "rating";
}
