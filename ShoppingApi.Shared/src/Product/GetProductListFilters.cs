/*
 * Describes the JSON request and response for fetching the filter options (brands, categories and
 * conditions) that apply to a product list. The request takes the product-list parameters
 * unchanged, and the response echoes them back under "meta".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    /// <summary>
    /// Adds no members, so it serializes exactly like the product-list parameters it extends.
    /// </summary>
    public record GetProductListFiltersRequestParameters : GetProductListRequestParameters
    { }
    public record GetProductListFiltersRequest
    {
        [JsonPropertyName("parameters")]
        public GetProductListFiltersRequestParameters Parameters { get; set; }
    }
    public record GetProductListFiltersResponse
    {
        [JsonPropertyName("brands")]
        public HashSet<ProductBrandDTO> Brands { get; set; }
        [JsonPropertyName("categories")]
        public HashSet<ProductCategoryDTO> Categories { get; set; }
        [JsonPropertyName("conditions")]
        public HashSet<ProductConditionDTO> Conditions { get; set; }
        [JsonPropertyName("meta")]
        public GetProductListFiltersResponseMeta Meta { get; set; }

        /// <summary>
        /// Starts each set empty so that a new response serializes "[]" rather than null, and
        /// callers can add to it without a null check.
        /// </summary>
        public GetProductListFiltersResponse()
        {
            // As a HashSet, adding an equal DTO twice keeps one entry; what counts as equal
            // depends on the DTO type's own equality.
            Brands = new HashSet<ProductBrandDTO>();
            Categories = new HashSet<ProductCategoryDTO>();
            Conditions = new HashSet<ProductConditionDTO>();
        }
    }
    public record GetProductListFiltersResponseMeta
    {
        [JsonPropertyName("request_parameters")]
        public GetProductListRequestParameters Parameters { get; set; }
    }
}
