/*
 * Declares the shopping service's HTTP contract for Refit. Each method's attribute names a verb
 * and a relative path, its request object is sent as the body, and it returns a task of the
 * matching response type. The class in Generated.cs implements each member by passing its name and
 * parameter types to Refit's request builder, so these attributes decide what goes on the wire.
 */
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using Refit;
using System.Threading;
using System.Threading.Tasks;
using ShoppingApi.Shared.DTO.DeliveryOptions;

namespace ShoppingApi.Client
{
    /// <summary>
    /// Every member takes exactly one [Body] request plus a CancellationToken. Generated.cs builds
    /// its two-element argument and type arrays from that shape, so adding a parameter means
    /// changing both places.
    /// </summary>
    public interface IShoppingApi
    {
        #region Order Actions

        /// <summary>
        /// This path starts at /v2 rather than /api/v2, as does GetProductList, and is combined
        /// with the HttpClient base address like the rest.
        /// </summary>
        [Post("/v2/order/action")]
        System.Threading.Tasks.Task<PerformOrderActionResponse> PerformOrderAction([Body] PerformOrderActionRequest request, CancellationToken canceller);

        /// <summary>
        /// This read still uses POST with a body, and its task carries PerformOrderActionResponse,
        /// the same type the order updates return.
        /// </summary>
        [Post("/api/v2/order")]
        Task<PerformOrderActionResponse> GetOrder([Body] GetOrderRequest request, CancellationToken canceller);

        /// <summary>
        /// Consignment, item quantities and payment method are the three PUT routes here; the other
        /// order calls use POST.
        /// </summary>
        [Put("/api/v2/order/consignment")]
        Task<PerformOrderActionResponse> SetOrderConsignment([Body] SetOrderConsignmentRequest request, CancellationToken canceller);

        [Post("/api/v2/order/customer")]
        Task<PerformOrderActionResponse> SetOrderCustomer([Body] SetOrderCustomerRequest request, CancellationToken canceller);

        [Post("/api/v2/order/delivery_provider")]
        Task<PerformOrderActionResponse> SetOrderDeliveryProvider([Body] SetOrderDeliveryProviderRequest request, CancellationToken canceller);

        [Put("/api/v2/order/item/quantities")]
        Task<PerformOrderActionResponse> SetOrderItemQuantities([Body] SetOrderItemQuantitiesRequest request, CancellationToken canceller);

        [Put("/api/v2/order/payment_method")]
        Task<PerformOrderActionResponse> SetOrderPaymentMethod([Body] SetOrderPaymentMethodRequest request, CancellationToken canceller);

        [Post("/api/v2/order/submission")]
        Task<PerformOrderActionResponse> SubmitOrder([Body] SubmitOrderRequest request, CancellationToken canceller);

        #endregion

        #region Product

        [Post("/api/v2/product")]
        Task<GetProductResponse> GetProduct([Body] GetProductRequest request, CancellationToken canceller);

        [Post("/api/v2/product/category-list")]
        Task<GetProductCategoryListResponse> GetProductCategoryList([Body] GetProductCategoryListRequest request, CancellationToken canceller);

        [Post("/v2/product/list")]
        Task<GetProductListResponse> GetProductList([Body] GetProductListRequest request, CancellationToken canceller);

        [Post("/api/v2/product/list/filters")]
        Task<GetProductListFiltersResponse> GetProductListFilters([Body] GetProductListFiltersRequest request, CancellationToken canceller);

        [Post("/api/v2/product/review-list")]
        Task<GetProductReviewListResponse> GetProductReviewList([Body] GetProductReviewListRequest request, CancellationToken canceller);

        [Post("/api/v2/product/suggestions")]
        Task<GetProductSuggestionsResponse> GetProductSuggestions([Body] GetProductSuggestionsRequest request, CancellationToken canceller);
        /// <summary>
        /// These two delivery routes sit outside the /v2 paths and use the RequestDTO and
        /// ResponseDTO types from the DeliveryOptions namespace.
        /// </summary>
        [Post("/DeliveryOptions/GetDeliveryOptions")]
        Task<GetDeliveryOptionsResponseDTO> GetDeliveryOptions([Body] GetDeliveryOptionsRequestDTO request, CancellationToken canceller);
        [Post("/DeliveryOptions/GetStandardDeliveryFees")]
        Task<GetStandardDeliveryFeesResponseDTO> GetStandardDeliveryFees([Body] GetStandardDeliveryFeesRequestDTO request, CancellationToken canceller);

        #endregion
    }
}
