/*
 * Wraps a delivery option DTO together with the current order, so the option's price can depend on
 * the order total.
 */
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.DeliveryOptions;

namespace BraraRen.Mobile.Core.Screens.Order.Models
{
    public record DeliveryOption : DeliveryOptionDTO
    {
        private readonly DeliveryOptionDTO _dto;
        private readonly MobileOrder _order;

        public DeliveryOption(DeliveryOptionDTO dto, MobileOrder order)
        {
            Available = dto.Available;
            FreeDeliveryThreshold = dto.FreeDeliveryThreshold;
            Identifier = dto.Identifier;
            Kind = dto.Kind;
            Messages = dto.Messages;
            OverrideShortTitle = dto.OverrideShortTitle;
            Subtitle = dto.Subtitle;
            Title = dto.Title;
            UnavailableCode = dto.UnavailableCode;
            UnavailableReason = dto.UnavailableReason;

            _dto = dto;
            _order = order;
        }


        /// <summary>
        /// Recomputed on every read: with a threshold of 100, a total of 120 gives 0 and a total of
        /// 80 gives the DTO price. Because 'new' hides the base Price, reads through a
        /// DeliveryOptionDTO reference skip this rule.
        /// </summary>
        public new decimal? Price => FreeDeliveryThreshold != null && _order.OrderItemsTotalIncludingTax >= FreeDeliveryThreshold
            ? 0
            : _dto.Price;
    }
}
