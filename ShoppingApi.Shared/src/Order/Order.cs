/*
 * An order is carried as JSON: System.Text.Json maps each property to a snake_case field, and most
 * nullable fields are left out of output when null. The two item totals are computed from the item
 * set each time they are read rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order
{
    public record Order
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("bill_to")]
        public OrderConsignment? BillTo { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("customer_id")]
        public string? CustomerId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("delivery_provider")]
        public string? DeliveryProvider { get; set; }

        /// <summary>
        /// JsonElement keeps the provider payload as raw JSON of any shape.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("delivery_provider_data")]
        public JsonElement? DeliveryProviderData { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("delivery_fee")]
        public decimal? DeliveryFee { get; set; }

        /// <summary>
        /// These fields have no JsonIgnore condition, so they are written as null when unset.
        /// </summary>
        [JsonPropertyName("order_id")]
        public string? OrderId { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("order_number")]
        public string? OrderNumber { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("order_items")]
        public HashSet<OrderItem>? OrderItems { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("order_items_total_excluding_tax")]
        public decimal? OrderItemsTotalExcludingTax => OrderItems?.Select(i => i.PriceExcludingTax * i.Quantity).Sum();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("order_items_total_including_tax")]
        public decimal? OrderItemsTotalIncludingTax => OrderItems?.Select(i => i.PriceIncludingTax * i.Quantity).Sum();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("payment_method")]
        public string? PaymentMethod { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("ship_to")]
        public OrderConsignment? ShipTo { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("source")]
        public string? Source { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        [JsonPropertyName("store_id")]
        public string? StoreId { get; set; }

        [JsonPropertyName("rewards_data")]
        public RewardsDataDTO? RewardsData { get; set; }

        /// <summary>
        /// Not nullable, so it is always written, and it stays default(DateTimeOffset) when missing
        /// from input.
        /// </summary>
        [JsonPropertyName("created_at")]
        public DateTimeOffset CreatedAt { get; set; }
    }
}
