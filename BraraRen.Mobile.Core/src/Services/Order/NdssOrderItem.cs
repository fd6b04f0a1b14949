/*
 * Wraps a generic order item whose raw JSON Data describes a customer and a store product, and
 * parses it once at construction into typed details. Those details supply the customer id used in
 * the item's procurement identifier, its purchase limit, its printed form and its hash.
 */
using BraraRen.DTO.Markers;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.Mobile.Core.Services.Order
{
    public record NdssOrderItemDetails
    {
        [JsonPropertyName("customer_id")] public string? CustomerId { get; set; }
        [JsonPropertyName("customer_code")] public string? CustomerNdssNumber { get; set; }
        [JsonPropertyName("customer_name")] public string? CustomerName { get; set; }
        [JsonPropertyName("product")] public ShoppingApi.Shared.DTO.Product.StoreProductSummaryDTO? Product { get; set; }
    }

    public record NdssOrderItem : OrderItem, IProcurableForCustomer, IMaxPurchaseQuantity
    {
        public NdssOrderItemDetails? Data { get; set; }
        public NdssOrderItem(OrderItem other) : base(other)
        {
            // With no raw data, Data stays null, and every value derived from it falls back to its
            // default.
            Data = other.Data.HasValue ? JsonSerializer.Deserialize<NdssOrderItemDetails>(other.Data.Value) : null;
        }

        /// <summary>
        /// Kind is fixed at Ecommerce and does not look at Source.
        /// </summary>
        public OrderItemKind Kind => OrderItemKind.Ecommerce;
        public string? CustomerId => Data?.CustomerId;

        /// <summary>
        /// Example: with no customer, Source "ndss" and SourceIdentifier "123" give
        /// "self.ndss.123". A customer id of "c9" gives "c9.ndss.123" instead.
        /// </summary>
        string IProcurable.QualifiedIdentifier => $"{CustomerId ?? "self"}.{Source}.{SourceIdentifier}";

        /// <summary>
        /// Without details or a product, the limit is 1.
        /// </summary>
        public int MaxPurchaseQuantity => Data?.Product?.MaxPurchaseQuantity ?? 1;

        /// <summary>
        /// Follows the record printing pattern and produces "NdssOrderItem { ...members... }". The
        /// extra space is added only when PrintMembers reports that it wrote something.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("NdssOrderItem");
            sb.Append(" { ");
            if (this.PrintMembers(sb))
            {
                sb.Append(' ');
            }

            sb.Append('}');
            return sb.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // The separator goes in only if the base record printed members. This method then
            // always prints its own four members and returns true.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }

            builder.Append("Data = ");
            builder.Append((object) this.Data);
            builder.Append(", Kind = ");
            builder.Append(this.Kind.ToString());
            builder.Append(", CustomerId = ");
            builder.Append((object) this.CustomerId);
            builder.Append(", MaxPurchaseQuantity = ");
            builder.Append(this.MaxPurchaseQuantity.ToString());
            return true;
        }

        public override int GetHashCode()
        {
            // Mixes the base record's hash with the hash of the typed details, so items that
            // differ only in Data usually hash differently.
            return base.GetHashCode() * -1521134295 + EqualityComparer<NdssOrderItemDetails?>.Default.GetHashCode(Data);
        }
    }
}
