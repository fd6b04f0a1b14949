namespace BraraRen.Mobile.Core.Screens.Product.Extensions;

/// <summary>
/// Provides methods for working with product category DTOs.
/// </summary>
public static class ProductCategoryExtensions
{
    /// <summary>
    /// A fixed English label for the synthetic category that shows every product. Any comparison
    /// against this text breaks if the text is localised or edited.
    /// </summary>
    public const string ViewAllCategoryName = "View All";
}
