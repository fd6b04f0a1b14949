/*
 * Holds the two review sort direction strings as short lowercase tokens.
 */
namespace ShoppingApi.Shared;

public static class KnownProductReviewSortDirection
{
    public const string Ascending  = "asc";
    public const string Descending = "desc";
}
