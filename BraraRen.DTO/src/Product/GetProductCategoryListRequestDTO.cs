/*
 * Record carrying a store ID, flagged Mandatory, and a parameters object for listing product
 * categories.
 */
using ShoppingApi.Shared.DTO.Product;
using BraraRen.DTO.Attributes;

namespace BraraRen.DTO.Product
{
    public record GetProductCategoryListRequestDTO
    {
        [Mandatory]
        public string StoreId { get; set; }
        /// <summary>
        /// Starts as a new parameters instance, so it is non-null unless a caller assigns null.
        /// </summary>
        public GetProductCategoryListRequestParameters Parameters{ get; set; } = new GetProductCategoryListRequestParameters();
    }
}
