/*
 * Wraps two optional store filters in a "parameters" object for a category list request, using
 * snake_case JSON names.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    public record GetProductCategoryListRequestParameters
    {
        /// <summary>
        /// A null value is left out of the serialized JSON instead of being written as null, and
        /// the same holds for StoreIdSource.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("store_id")]
        public string StoreId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("store_id_source")]
        public string StoreIdSource { get; set; }
    }

    public record GetProductCategoryListRequest
    {
        [JsonPropertyName("parameters")]
        public GetProductCategoryListRequestParameters Parameters { get; set; }
    }
}
