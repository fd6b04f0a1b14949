/*
 * Implements IShoppingApi over HttpClient by handing every call to a Refit IRequestBuilder instead
 * of building HTTP requests here. Each of the sixteen operations appears twice, once as a public
 * method and once as an explicit IShoppingApi member. Both copies take the same three steps. They
 * box the request and cancellation token into an object array, then ask the builder for a
 * Func<HttpClient, object[], object> keyed by the method name and its parameter types. Last, they
 * invoke that func with the shared Client and cast its result to the operation's Task type. The
 * constructor stores the HttpClient and the builder without checks, and every call reads both.
 * Route, verb and body handling come from the attributes on IShoppingApi, which the builder reads
 * when it resolves the name and types.
 */
#pragma warning disable
namespace Refit.Implementation {
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;


    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::ShoppingApi.ClientRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <inheritdoc />
        [global::ShoppingApi.ClientRefitInternalGenerated.Preserve]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class ShoppingApiClientIShoppingApi : global::ShoppingApi.Client.IShoppingApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Set once by the constructor and shared by all thirty-two methods; each call asks it
            /// afresh for the func, passing the method name and parameter types.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public ShoppingApiClientIShoppingApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Every call passes this same HttpClient to the builder's func, so its settings,
                // such as base address and default headers, apply to all sixteen operations.
                Client = client;
                // There is no null check here. A null builder only fails later, with a
                // NullReferenceException on the first method call that dereferences
                // requestBuilder.
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> PerformOrderAction(global::ShoppingApi.Shared.DTO.Order.PerformOrderActionRequest request, global::System.Threading.CancellationToken canceller)
            {
                // The two arrays line up index by index with the Type array on the next line. Slot
                // 0 holds the request that IShoppingApi marks [Body], and slot 1 holds the token.
                var arguments = new object[] { request,canceller, };
                // The builder picks the IShoppingApi method from this name plus the listed
                // parameter types, so renaming or retyping an interface member without updating
                // this string and array breaks the lookup. Its return is typed object and must be
                // cast to Func<HttpClient, object[], object>; an incompatible object throws
                // InvalidCastException here. Invoking it with Client and arguments yields the task
                // for the POST to /v2/order/action.
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("PerformOrderAction", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.PerformOrderActionRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                // The func returns object, so this cast restores the declared
                // Task<PerformOrderActionResponse>. The task is returned without awaiting, which
                // leaves completion, faults and cancellation to the caller.
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> GetOrder(global::ShoppingApi.Shared.DTO.Order.GetOrderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // Tracing GetOrder(r, t): arguments becomes [r, t] and the Type list becomes
                // [GetOrderRequest, CancellationToken]. The builder therefore resolves
                // IShoppingApi.GetOrder, which posts r as the body to /api/v2/order.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetOrder", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.GetOrderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                // GetOrder returns the same PerformOrderActionResponse task as the order-changing
                // calls, so this cast target must follow the interface's return type, not the
                // request type's name.
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SetOrderConsignment(global::ShoppingApi.Shared.DTO.Order.SetOrderConsignmentRequest request, global::System.Threading.CancellationToken canceller)
            {
                // The token in slot 1 is passed through to the func, which is how a caller can
                // cancel the PUT to /api/v2/order/consignment.
                var arguments = new object[] { request,canceller, };
                // The name string must keep the exact spelling of the interface member
                // SetOrderConsignment, since it is looked up as text, not checked by the compiler.
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderConsignment", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderConsignmentRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SetOrderCustomer(global::ShoppingApi.Shared.DTO.Order.SetOrderCustomerRequest request, global::System.Threading.CancellationToken canceller)
            {
                // The request object goes in as it is. Turning SetOrderCustomerRequest into the
                // POST body for /api/v2/order/customer happens inside the builder's func, not in
                // this method.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderCustomer", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderCustomerRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                // Nothing here awaits or catches, so a failed or cancelled request shows up only
                // when the caller awaits the returned task.
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SetOrderDeliveryProvider(global::ShoppingApi.Shared.DTO.Order.SetOrderDeliveryProviderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This follows the same pattern as the other order setters and targets POST
                // /api/v2/order/delivery_provider.
                var arguments = new object[] { request,canceller, };
                // The builder uses these types together with the name to choose the interface
                // method. The array must therefore name the declared parameter type
                // SetOrderDeliveryProviderRequest.
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderDeliveryProvider", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderDeliveryProviderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SetOrderItemQuantities(global::ShoppingApi.Shared.DTO.Order.SetOrderItemQuantitiesRequest request, global::System.Threading.CancellationToken canceller)
            {
                // Each call builds a fresh arguments array, so concurrent calls on one instance
                // share no argument state; only Client and requestBuilder are shared.
                var arguments = new object[] { request,canceller, };
                // The resulting func drives a PUT to /api/v2/order/item/quantities with the
                // quantities request as its body.
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderItemQuantities", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderItemQuantitiesRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SetOrderPaymentMethod(global::ShoppingApi.Shared.DTO.Order.SetOrderPaymentMethodRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is another PUT, this time to /api/v2/order/payment_method, with the same
                // two-slot argument layout.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderPaymentMethod", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderPaymentMethodRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                // Like every order call here, the result is cast to
                // Task<PerformOrderActionResponse>.
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> SubmitOrder(global::ShoppingApi.Shared.DTO.Order.SubmitOrderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // SubmitOrder posts to /api/v2/order/submission and, like the setters, produces a
                // PerformOrderActionResponse.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitOrder", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SubmitOrderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductResponse> GetProduct(global::ShoppingApi.Shared.DTO.Product.GetProductRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the first product call. The steps are unchanged; only the DTO namespace
                // moves to Product and the route to /api/v2/product.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProduct", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                // If the builder's func produced a task of any other type, this cast would throw
                // InvalidCastException synchronously, before the caller could await anything.
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListResponse> GetProductCategoryList(global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This posts the category-list request to /api/v2/product/category-list.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductCategoryList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductListResponse> GetProductList(global::ShoppingApi.Shared.DTO.Product.GetProductListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // GetProductList targets /v2/product/list, a path without the /api prefix, taken
                // as written from its interface attribute.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersResponse> GetProductListFilters(global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This posts the filters request to /api/v2/product/list/filters and returns a
                // task of GetProductListFiltersResponse.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductListFilters", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductReviewListResponse> GetProductReviewList(global::ShoppingApi.Shared.DTO.Product.GetProductReviewListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // The review list goes to POST /api/v2/product/review-list. The request and token
                // keep the same slot order as the Type array.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductReviewList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductReviewListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductReviewListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsResponse> GetProductSuggestions(global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsRequest request, global::System.Threading.CancellationToken canceller)
            {
                // The suggestions request goes to POST /api/v2/product/suggestions, and the cast
                // on the return line matches GetProductSuggestionsResponse.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductSuggestions", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO> GetDeliveryOptions(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                // The delivery calls use the DeliveryOptions DTO types, which are named with a DTO
                // suffix, and the /DeliveryOptions/GetDeliveryOptions route.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetDeliveryOptions", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO>)hasApiResponse;
            }

            /// <inheritdoc />
            public Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO> GetStandardDeliveryFees(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                // This is the last public method. Its route is
                // /DeliveryOptions/GetStandardDeliveryFees, and the explicit interface copies
                // below repeat all sixteen operations.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetStandardDeliveryFees", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesRequestDTO),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.PerformOrderAction(global::ShoppingApi.Shared.DTO.Order.PerformOrderActionRequest request, global::System.Threading.CancellationToken canceller)
            {
                // As an explicit IShoppingApi implementation, this body runs for calls made
                // through an IShoppingApi reference, while calls on the concrete type run the
                // public PerformOrderAction above. The two bodies are identical, so a change to
                // one must be copied to the other or the two call paths will diverge.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("PerformOrderAction", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.PerformOrderActionRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.GetOrder(global::ShoppingApi.Shared.DTO.Order.GetOrderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface path for GetOrder. Its arrays and cast must stay identical
                // to the public GetOrder, including the PerformOrderActionResponse result type.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetOrder", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.GetOrderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SetOrderConsignment(global::ShoppingApi.Shared.DTO.Order.SetOrderConsignmentRequest request, global::System.Threading.CancellationToken canceller)
            {
                // Through IShoppingApi, SetOrderConsignment lands here rather than on the public
                // method; the name and types passed to the builder are the same.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderConsignment", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderConsignmentRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SetOrderCustomer(global::ShoppingApi.Shared.DTO.Order.SetOrderCustomerRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of SetOrderCustomer. Slot 0 is the request and slot 1
                // the token, matching the Type array.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderCustomer", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderCustomerRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SetOrderDeliveryProvider(global::ShoppingApi.Shared.DTO.Order.SetOrderDeliveryProviderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // Calls to SetOrderDeliveryProvider through the interface run this copy, which
                // builds the same lookup as the public version.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderDeliveryProvider", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderDeliveryProviderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SetOrderItemQuantities(global::ShoppingApi.Shared.DTO.Order.SetOrderItemQuantitiesRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of SetOrderItemQuantities. It asks the builder again
                // on each call rather than reusing anything from the public method.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderItemQuantities", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderItemQuantitiesRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SetOrderPaymentMethod(global::ShoppingApi.Shared.DTO.Order.SetOrderPaymentMethodRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface path for SetOrderPaymentMethod. Keep its name string in
                // step with both the interface member and the public copy.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SetOrderPaymentMethod", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SetOrderPaymentMethodRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse> global::ShoppingApi.Client.IShoppingApi.SubmitOrder(global::ShoppingApi.Shared.DTO.Order.SubmitOrderRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of SubmitOrder and returns the same task type as the
                // other order operations.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("SubmitOrder", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Order.SubmitOrderRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductResponse> global::ShoppingApi.Client.IShoppingApi.GetProduct(global::ShoppingApi.Shared.DTO.Product.GetProductRequest request, global::System.Threading.CancellationToken canceller)
            {
                // Product calls made through IShoppingApi start here; GetProduct resolves by name
                // plus [GetProductRequest, CancellationToken].
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProduct", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListResponse> global::ShoppingApi.Client.IShoppingApi.GetProductCategoryList(global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetProductCategoryList, with the same two arrays
                // as its public twin.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductCategoryList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductCategoryListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductListResponse> global::ShoppingApi.Client.IShoppingApi.GetProductList(global::ShoppingApi.Shared.DTO.Product.GetProductListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetProductList. The route it reaches is the one
                // declared on the interface, without an /api prefix.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersResponse> global::ShoppingApi.Client.IShoppingApi.GetProductListFilters(global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetProductListFilters. Its cast on the return line
                // must keep matching the interface return type.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductListFilters", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductListFiltersResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductReviewListResponse> global::ShoppingApi.Client.IShoppingApi.GetProductReviewList(global::ShoppingApi.Shared.DTO.Product.GetProductReviewListRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetProductReviewList, with the request in slot 0
                // and the token in slot 1.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductReviewList", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductReviewListRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductReviewListResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsResponse> global::ShoppingApi.Client.IShoppingApi.GetProductSuggestions(global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsRequest request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetProductSuggestions. Like every body here, it
                // returns the task unawaited.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetProductSuggestions", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsRequest),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.Product.GetProductSuggestionsResponse>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO> global::ShoppingApi.Client.IShoppingApi.GetDeliveryOptions(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                // This is the interface copy of GetDeliveryOptions, which resolves by name plus
                // the DeliveryOptions request type.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetDeliveryOptions", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO>)hasApiResponse;
            }

            /// <inheritdoc />
            Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO> global::ShoppingApi.Client.IShoppingApi.GetStandardDeliveryFees(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                // This is the last explicit member. It mirrors the public GetStandardDeliveryFees,
                // so edits to either must be made to both.
                var arguments = new object[] { request,canceller, };
                var hasApiResponse = ((global::System.Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod("GetStandardDeliveryFees", new global::System.Type[] { typeof(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesRequestDTO),typeof(global::System.Threading.CancellationToken), }))(Client, arguments);
                return (Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO>)hasApiResponse;
            }
        }
    }
} // end namespace Refit.Implementation
#pragma warning restore
