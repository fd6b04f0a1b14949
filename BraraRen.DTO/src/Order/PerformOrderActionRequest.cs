/*
 * Wraps the base order-action request so its JSON Data payload can be read and written as T.
 * Setting Data serializes the value into the base JSON element and sets Kind from the value's
 * runtime type. Reading deserializes a new copy on every access. Record members are overridden so
 * printing shows the typed payload.
 */
using ShoppingApi.Shared.DTO.Order;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Order
{
    // ReSharper disable once InheritdocConsiderUsage
    /// <inheritdoc />
    public record PerformOrderActionRequest<T>
        : PerformOrderActionRequestDTO
    {
        [JsonPropertyName("data")]
        public new T? Data
        {
            get
            {
                // Changes to the returned object are not stored back; assign Data again to keep
                // them.
                return base.Data.HasValue
                    ? JsonSerializer.Deserialize<T>(base.Data.Value)
                    : default;
            }
            set
            {
                // Serializing null still stores an element, so HasValue becomes true and the
                // getter then deserializes null.
                base.Data = JsonSerializer.SerializeToElement(value);

                // Kind is replaced every time, so an unmatched type clears any earlier Kind;
                // setting Kind after Data keeps the manual value.
                Kind = GetKindForValue(value);
            }
        }

        public PerformOrderActionRequest()
        { }

        /// <summary>
        /// Allows var (id, kind, data) = request; data goes through the deserializing getter.
        /// </summary>
        public void Deconstruct(out string orderId, out string? kind, out T? data)
        {
            orderId = OrderId;
            kind = Kind;
            data = Data;
        }

        private string? GetKindForValue(T? value)
        {
            // Type patterns also match derived types; null matches no case and yields null.
            return value switch
            {
                SubmitOrderRequest => "submit_order",
                GetOrderRequestDTO => "get_order",
                HashSet<SetOrderItemQuantityRequestData> => "set_order_item_quantities",

                _ => null,
            };
        }

        #region Overrides of PerformOrderActionRequestDTO

        protected override Type EqualityContract => typeof(PerformOrderActionRequest<T>);

        /// <inheritdoc />
        public override string ToString() {
            var builder = new System.Text.StringBuilder();
            // nameof drops the type argument, giving "PerformOrderActionRequest".
            builder.Append(nameof(PerformOrderActionRequest<T>));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        /// <inheritdoc />
        protected override bool PrintMembers(System.Text.StringBuilder builder)
        {
            // The separator is added only when the base printed something.
            if (base.PrintMembers(builder))
                builder.Append(", ");

            builder.Append("Data = ");
            // Append(object) uses the payload's ToString and appends nothing for null.
            builder.Append(Data);

            return true;
        }

        /// <inheritdoc />
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Data is compared through the base's stored element, not the typed value.
        /// </summary>
        public virtual bool Equals(PerformOrderActionRequest<T>? other) =>
            ReferenceEquals(this, other) || base.Equals(other);

        /// <inheritdoc />
        protected PerformOrderActionRequest(PerformOrderActionRequest<T> original)
            : base(original)
        { }

        #endregion
    }
}
