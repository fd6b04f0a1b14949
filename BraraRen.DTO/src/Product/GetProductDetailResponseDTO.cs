/*
 * Record pairing a store ID and product ID with the detailed product data for them.
 */
using ShoppingApi.Shared.DTO.Product;

namespace BraraRen.DTO.Product
{
    public record GetProductDetailResponseDTO
    {
        public string StoreId { get; set; }
        public string ProductId { get; set; }
        public StoreProductDetailsDTO Product { get; set; }
    }
}
