/*
 * Wraps the details of one store product under a single "product" JSON property.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    public record GetProductResponse
    {
        [JsonPropertyName("product")]
        public StoreProductDetailsDTO Product { get; set; }
    }
}
