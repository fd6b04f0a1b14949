/*
 * Describes the JSON request and response for a paged list of reviews for one product SKU. The
 * response meta echoes the request parameters back alongside two result counts.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    public record GetProductReviewListRequestParameters
    {
        [JsonPropertyName("page")]
        public int Page { get; set; }
        [JsonPropertyName("page_size")]
        public int PageSize { get; set; }
        [JsonPropertyName("product_sku")]
        public string ProductSku { get; set; }
        [JsonPropertyName("sort_by")]
        public string SortBy { get; set; }
        [JsonPropertyName("sort_direction")]
        public string SortDirection { get; set; }

        /// <summary>
        /// These defaults apply when the parameters are built in code or when a JSON body leaves
        /// these fields out. Page is not set here, so it stays at the int default of 0 unless the
        /// caller supplies it.
        /// </summary>
        public GetProductReviewListRequestParameters()
        {
            PageSize = 100;
            SortBy = "date";
            SortDirection = "desc";
        }
    }
    public record GetProductReviewListRequest
    {
        [JsonPropertyName("parameters")]
        public GetProductReviewListRequestParameters Parameters { get; set; }
    }
    public record GetProductReviewListResponse
    {
        [JsonPropertyName("meta")]
        public GetProductReviewListResponseMeta Meta { get; set; }
        [JsonPropertyName("results")]
        public IEnumerable<ProductReviewDTO> Results { get; set; }
    }
    public record GetProductReviewListResponseMeta
    {
        /// <summary>
        /// Holds the same parameter type as the request, so the client sees the defaults that took
        /// effect, such as a page_size of 100 when it sent none.
        /// </summary>
        [JsonPropertyName("request_parameters")]
        public GetProductReviewListRequestParameters Parameters { get; set; }
        [JsonPropertyName("results_count")]
        public int ResultsCount { get; set; }
        [JsonPropertyName("results_total")]
        public int ResultsTotal { get; set; }
    }
}
