/*
 * Describes an order action that sets item quantities: a set of item lines, each with a quantity,
 * optional prices, a source and optional raw JSON extensions.
 */
using System.Text.Json;

namespace ShoppingApi.Shared.DTO.Order
{
    /// <summary>
    /// The payload is a HashSet of records, so lines equal in every property, by record value
    /// equality, are kept once.
    /// </summary>
    public record SetOrderItemQuantitiesRequest : PerformOrderActionRequest<System.Collections.Generic.HashSet<SetOrderItemQuantityRequestData>>
    {
        public override string Kind => "set_item_quantities";
    }

    public record SetOrderItemQuantityRequestData
    {
        [System.Text.Json.Serialization.JsonPropertyName("extensions")]
        public JsonElement? Extensions { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("quantity")]
        public int Quantity { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("price_excluding_tax")]
        public decimal? PriceExcludingTax { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("price_including_tax")]
        public decimal? PriceIncludingTax { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public virtual string Source { get; set; } = "ecommerce";

        [System.Text.Json.Serialization.JsonPropertyName("source_identifier")]
        public string SourceIdentifier { get; set; }
    }
}
