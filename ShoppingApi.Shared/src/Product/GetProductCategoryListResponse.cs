/*
 * Shapes a category list response as a meta block beside the enumerable of category results; meta
 * repeats the request parameters and holds two result counts.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    public record GetProductCategoryListResponseMeta
    {
        /// <summary>
        /// Reuses the request parameters type, so its rule of dropping null store fields applies
        /// here too.
        /// </summary>
        [JsonPropertyName("request_parameters")]
        public GetProductCategoryListRequestParameters Parameters { get; set; }

        [JsonPropertyName("results_count")]
        public int ResultsCount { get; set; }

        [JsonPropertyName("results_total")]
        public int ResultsTotal { get; set; }
    }

    public record GetProductCategoryListResponse
    {
        [JsonPropertyName("meta")]
        public GetProductCategoryListResponseMeta Meta { get; set; }

        [JsonPropertyName("results")]
        public IEnumerable<ProductCategoryDTO> Results { get; set; }
    }
}
