/*
 * Declares the version 2 shopping HTTP API as a Refit interface, where every call, even reads such
 * as fetching an order or a product list, is a POST that carries a request object as the body and
 * gets back a typed response that Refit deserializes.
 */
using System.Threading;
using System.Threading.Tasks;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using Refit;

namespace ShoppingApi.Client;

/// <summary>
/// Refit builds the implementation from these attributes, so each route resolves relative to the
/// base address the client is created with, and the CancellationToken given to a method cancels
/// that pending HTTP request.
/// </summary>
public interface IShoppingApi
{
    /// <summary>
    /// All eight order routes, including the read-only get-order, return
    /// PerformOrderActionResponse, so callers handle every order change and lookup through one
    /// response shape.
    /// </summary>
    [Post("/v2/perform-order-action")]
    Task<PerformOrderActionResponse> PerformOrderAction([Body] PerformOrderActionRequest request, CancellationToken canceller);

    [Post("/v2/get-order")]
    Task<PerformOrderActionResponse> GetOrder([Body] GetOrderRequest request, CancellationToken canceller);

    [Post("/v2/set-order-consignment")]
    Task<PerformOrderActionResponse> SetOrderConsignment([Body] SetOrderConsignmentRequest request, CancellationToken canceller);

    [Post("/v2/set-order-customer")]
    Task<PerformOrderActionResponse> SetOrderCustomer([Body] SetOrderCustomerRequest request, CancellationToken canceller);

    [Post("/v2/set-order-delivery-provider")]
    Task<PerformOrderActionResponse> SetOrderDeliveryProvider([Body] SetOrderDeliveryProviderRequest request, CancellationToken canceller);

    [Post("/v2/set-order-item-quantities")]
    Task<PerformOrderActionResponse> SetOrderItemQuantities([Body] SetOrderItemQuantitiesRequest request, CancellationToken canceller);

    [Post("/v2/set-order-payment-method")]
    Task<PerformOrderActionResponse> SetOrderPaymentMethod([Body] SetOrderPaymentMethodRequest request, CancellationToken canceller);

    /// <summary>
    /// Submitting an order has its own route instead of going through PerformOrderAction, yet it
    /// returns the same response type.
    /// </summary>
    [Post("/v2/submit-order")]
    Task<PerformOrderActionResponse> SubmitOrder([Body] SubmitOrderRequest request, CancellationToken canceller);

    /// <summary>
    /// Product routes each pair a request with a response type of their own.
    /// </summary>
    [Post("/v2/get-product")]
    Task<GetProductResponse> GetProduct([Body] GetProductRequest request, CancellationToken canceller);

    [Post("/v2/get-product-category-list")]
    Task<GetProductCategoryListResponse> GetProductCategoryList([Body] GetProductCategoryListRequest request, CancellationToken canceller);

    [Post("/v2/get-product-list")]
    Task<GetProductListResponse> GetProductList([Body] GetProductListRequest request, CancellationToken canceller);

    [Post("/v2/get-product-list-filters")]
    Task<GetProductListFiltersResponse> GetProductListFilters([Body] GetProductListFiltersRequest request, CancellationToken canceller);

    [Post("/v2/get-product-review-list")]
    Task<GetProductReviewListResponse> GetProductReviewList([Body] GetProductReviewListRequest request, CancellationToken canceller);

    [Post("/v2/get-product-suggestions")]
    Task<GetProductSuggestionsResponse> GetProductSuggestions([Body] GetProductSuggestionsRequest request, CancellationToken canceller);

    /// <summary>
    /// The two delivery routes use the DTO-suffixed types from the DeliveryOptions namespace.
    /// </summary>
    [Post("/v2/get-delivery-options")]
    Task<GetDeliveryOptionsResponseDTO> GetDeliveryOptions([Body] GetDeliveryOptionsRequestDTO request, CancellationToken canceller);

    [Post("/v2/get-standard-delivery-fees")]
    Task<GetStandardDeliveryFeesResponseDTO> GetStandardDeliveryFees([Body] GetStandardDeliveryFeesRequestDTO request, CancellationToken canceller);
}
