/*
 * Describes one product request by id, SKU or slug, plus store id and its source, app, user
 * account and device identifiers, and a string-to-string extensions map, all under snake_case JSON
 * names.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product
{
    public record GetProductRequest
    {
        /// <summary>
        /// These properties have no WhenWritingNull attribute, unlike the category request
        /// parameters, so null is not skipped per property.
        /// </summary>
        [JsonPropertyName("product_id")]
        public string ProductId { get; set; }

        [JsonPropertyName("product_sku")]
        public string ProductSku { get; set; }

        [JsonPropertyName("product_slug")]
        public string ProductSlug { get; set; }

        [JsonPropertyName("store_id")]
        public string StoreId { get; set; }

        [JsonPropertyName("store_id_source")]
        public string StoreIdSource { get; set; }

        [JsonPropertyName("app_identifier")]
        public string AppIdentifier { get; set; }

        [JsonPropertyName("user_account_identifier")]
        public string UserAccountIdentifier { get; set; }

        [JsonPropertyName("device_identifier")]
        public string DeviceIdentifier { get; set; }

        // provide mechanism to add dynamic new params to the request
        [JsonPropertyName("extensions")]
        public Dictionary<string, string> Extensions { get; set; }

        // initialize defaults
        public GetProductRequest() : base()
        {
            // The empty dictionary lets callers add entries without a null check; a deserialized
            // payload that omits "extensions" keeps this empty dictionary, while an explicit JSON
            // null replaces it with null.
            this.Extensions = new Dictionary<string, string>();
        }
    }
}
