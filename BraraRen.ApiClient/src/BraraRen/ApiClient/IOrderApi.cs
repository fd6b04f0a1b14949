/*
 * Refit client for order work: performing an order action, product suggestions, order history, a
 * mobile cross order, availability updates, delivery options and standard delivery fees. Every
 * method POSTs its request DTO as the body to a kebab-case route and returns the deserialized
 * reply. Each method takes an optional CancellationToken that Refit passes to the HTTP call.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Order;
using Refit;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// GetDeliveryOptionsResponseDTO comes from the ShoppingApi shared namespace, not
    /// BraraRen.DTO.Order.
    /// </summary>
    public interface IOrderApi : IAuthenticatedApi
    {
        [Post("/perform-order-action")]
        Task<PerformOrderActionResponseDTO> PerformOrderAction(PerformOrderActionRequestDTO request, CancellationToken canceller = default);

        [Post("/get-order-product-suggestions")]
        Task<GetOrderProductSuggestionsResponseDTO> GetOrderProductSuggestions(GetOrderProductSuggestionsRequestDTO request, CancellationToken canceller = default);

        [Post("/get-order-history")]
        Task<GetOrderHistoryResponseDTO> GetOrderHistory(GetOrderHistoryRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Returns PerformOrderActionResponseDTO, the same shape as PerformOrderAction, so callers
        /// can handle both replies with one type.
        /// </summary>
        [Post("/get-mobile-cross-order")]
        Task<PerformOrderActionResponseDTO> GetMobileCrossOrder(GetMobileCrossOrderRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// This reply is also deserialized into PerformOrderActionResponseDTO, so changing that
        /// type affects three methods in this interface.
        /// </summary>
        [Post("/update-order-availability")]
        Task<PerformOrderActionResponseDTO> UpdateOrderAvailability(UpdateOrderAvailabilityRequestDTO request, CancellationToken canceller = default);

        [Post("/get-delivery-options")]
        Task<GetDeliveryOptionsResponseDTO> GetDeliveryOptions(GetDeliveryOptionsRequestDTO request, CancellationToken canceller = default);

        [Post("/get-standard-delivery-fees")]
        Task<GetStandardDeliveryFeesResponseDTO> GetStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO request, CancellationToken canceller = default);
    }
}
