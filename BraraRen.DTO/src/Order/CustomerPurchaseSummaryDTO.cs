/*
 * Carries one customer purchase as a JSON record, with snake_case property names set by attribute;
 * optional details are left out of the output when null.
 */
using System;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Order
{
    public record CustomerPurchaseSummaryDTO
    {
        /// <summary>
        /// With WhenWritingNull the property is dropped from the JSON when null, rather than
        /// written as "delivery_provider": null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("delivery_provider")]
        public string? DeliveryProvider { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("order_number")]
        public string? OrderNumber { get; set; }

        /// <summary>
        /// Purchase id, kind and status have no ignore condition, so they are written as explicit
        /// nulls when unset.
        /// </summary>
        [JsonPropertyName("purchase_id")]
        public string? PurchaseId { get; set; }

        [JsonPropertyName("purchase_kind")]
        public string? PurchaseKind { get; set; }

        [JsonPropertyName("purchase_status")]
        public string? PurchaseStatus { get; set; }

        /// <summary>
        /// A non-nullable value, so it is always written, as default(DateTimeOffset) if never
        /// assigned.
        /// </summary>
        [JsonPropertyName("purchased_at")]
        public DateTimeOffset PurchasedAt { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("store_name")]
        public string? StoreName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("total")]
        public decimal? Total { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("digital_receipt_url")]
        public string? DigitalReceiptUrl { get; set; }

        /// <summary>
        /// Starts as an empty string, so a new instance writes "" rather than null.
        /// </summary>
        [JsonPropertyName("store_id")]
        public string StoreId { get; set; } = string.Empty;

        [JsonPropertyName("order_source_identifier")]
        public string? OrderSourceIdentifier { get; set; }
    }
}
