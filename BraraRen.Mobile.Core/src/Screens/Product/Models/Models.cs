namespace BraraRen.Mobile.Core.Screens.Product.Models;


/// <summary>
/// Describes the grid row assignments for a product search result.
/// </summary>
public enum ProductSearchResultGridRow
{
    /// <summary>
    /// The save percent.
    /// </summary>
    SavePercent = 0,

    /// <summary>
    /// The product image row.
    /// </summary>
    ProductImage,

    /// <summary>
    /// The product name.
    /// </summary>
    Name,

    /// <summary>
    /// The rating.
    /// </summary>
    RatingSpace,

    /// <summary>
    /// The price.
    /// </summary>
    Price,

    /// <summary>
    /// The save amount.
    /// </summary>
    SaveAmount,

    /// <summary>
    /// The product action area.
    /// </summary>
    ActionArea,
}

/// <summary>
/// The numbers are fixed explicitly, and NA is zero, so a value that was never set reads as NA
/// rather than as either restriction.
/// </summary>
public enum NdssOrderRestriction
{
    NA = 0,

    /// <summary>
    /// The client can order this NDSS product without restriction.
    /// </summary>
    Unrestricted = 1,

    /// <summary>
    /// The client may have satisfied NDSS requirements within the last 30 days -
    /// they should enter their NDSS number for this product but will break protocol
    /// if they order within 30 days.
    /// </summary>
    Restricted = 2,
}
