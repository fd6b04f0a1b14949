/*
 * Implements four HTTP API client interfaces, covering messaging, new feature sets, offers and
 * orders, by passing every call to a Refit IRequestBuilder instead of writing requests by hand.
 * Every method takes the same path: it packs its request object and cancellation token into an
 * argument array, asks the builder for a delegate keyed by its method name and a static array of
 * parameter types, runs that delegate against the class's HttpClient, and casts the returned
 * object to the task type it must return. Most operations exist twice, as a public method and as
 * an explicit interface implementation, and each copy has its own type array with identical
 * contents. The feature, offer and order classes take the HttpClient and request builder in their
 * constructors and use them for every call on that instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text.Json;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Refit;

namespace Refit.Implementation
{
    static partial class Generated
    {
    
        /// <inheritdoc />
        partial class BraraRenApiClientIMessagingApi : global::BraraRen.ApiClient.IMessagingApi
        {
    
        /// <summary>
        /// Adds a customer message through the request builder's delegate; the returned task
        /// completes with the response object, or faults with whatever the delegate or the HTTP
        /// call throws.
        /// </summary>
        public async Task<global::BraraRen.DTO.Messaging.AddCustomerMessageResponseDTO> AddCustomerMessage(global::BraraRen.DTO.Messaging.AddCustomerMessageRequestDTO request,System.Threading.CancellationToken canceller)
        {
            // Request first, token second: this order must match ______typeParameters, because the
            // builder pairs argument values with parameter types by position.
            var arguments = new object[] { request, canceller};
            // The method name plus the parameter type array lets the builder find the matching
            // interface method even among overloads; the null third argument means no generic type
            // arguments, since this method is not generic.
            var func = requestBuilder.BuildRestResultFuncForMethod("AddCustomerMessage", ______typeParameters, null);
            // The try covers only running and awaiting the delegate; an exception from
            // BuildRestResultFuncForMethod on the line above is not routed through this catch.
            try
            {
                
                // The delegate returns object, so this cast to the exact Task type is required,
                // and it throws InvalidCastException if the builder produced a task of another
                // result type. ConfigureAwait(false) lets the continuation run without returning
                // to the caller's synchronization context.
                return await ((Task<global::BraraRen.DTO.Messaging.AddCustomerMessageResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                // Any failure from the call, including cancellation through the token, reaches the
                // caller with its original exception type.
                throw ex;
            }
        }
    
        /// <summary>
        /// Static and readonly, so one array is shared by every instance of the class; its element
        /// order matches the arguments array built in AddCustomerMessage.
        /// </summary>
        readonly static Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.Messaging.AddCustomerMessageRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Requests a customer message list; same flow as AddCustomerMessage, but keyed by its own
        /// method name and type array so the builder resolves a different interface method.
        /// </summary>
        public async Task<global::BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO> GetCustomerMessageList(global::BraraRen.DTO.Messaging.GetCustomerMessageListRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            // Passing ______typeParameters0 here instead of ______typeParameters matters: the
            // builder uses these types to choose the method, and a mismatched array would resolve
            // the wrong signature or none.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerMessageList", ______typeParameters0, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// The numeric suffix only keeps the field names distinct inside the class; each method
        /// refers to the array declared right after it.
        /// </summary>
        readonly static Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.Messaging.GetCustomerMessageListRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Sends the mark-as-viewed request; the response type in the signature and the one in the
        /// cast below must stay identical or the cast fails at run time.
        /// </summary>
        public async Task<global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO> SetCustomerMessageListAsViewed(global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerMessageListAsViewed", ______typeParameters1, null);
            try
            {
                
                // If the token passed in as canceller is cancelled before the response arrives,
                // this await ends with a cancellation exception rather than a response.
                return await ((Task<global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Messaging.AddCustomerMessageResponseDTO> global::BraraRen.ApiClient.IMessagingApi.AddCustomerMessage(global::BraraRen.DTO.Messaging.AddCustomerMessageRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Callers holding the interface type reach this explicit implementation, not the
            // public method above; it builds its delegate the same way, but from
            // ______typeParameters2.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("AddCustomerMessage", ______typeParameters2, null);
            try
            {
                
                // Same cast rule as the public method: the Task type must equal the interface's
                // declared return type.
                return await ((Task<global::BraraRen.DTO.Messaging.AddCustomerMessageResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Holds the same two types as ______typeParameters; changing a parameter on the interface
        /// means updating both arrays and both argument arrays.
        /// </summary>
        readonly static Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.Messaging.AddCustomerMessageRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO> global::BraraRen.ApiClient.IMessagingApi.GetCustomerMessageList(global::BraraRen.DTO.Messaging.GetCustomerMessageListRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // The request is not checked for null here; it goes into the array as given and the
            // builder decides what an empty body means.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerMessageList", ______typeParameters3, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters3 = new Type[] { typeof(global::BraraRen.DTO.Messaging.GetCustomerMessageListRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO> global::BraraRen.ApiClient.IMessagingApi.SetCustomerMessageListAsViewed(global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedRequestDTO request, System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            // Uses ______typeParameters4 rather than ______typeParameters1, although both list the
            // same request and token types.
            var func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerMessageListAsViewed", ______typeParameters4, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Last type array of the messaging class; its suffix follows the order of declaration, not
        /// any property of the method.
        /// </summary>
        readonly static Type[] ______typeParameters4 = new Type[] { typeof(global::BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedRequestDTO), typeof(System.Threading.CancellationToken)};
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class BraraRenApiClientINewFeaturesApi : global::BraraRen.ApiClient.INewFeaturesApi
        {
        /// <summary>
        /// Every call on this instance is sent through this HttpClient, so its base address,
        /// headers and handlers apply to all feature requests.
        /// </summary>
        public HttpClient Client { get; }
        /// <summary>
        /// Produces the per-method delegates; readonly, so it cannot be replaced after
        /// construction.
        /// </summary>
        readonly IRequestBuilder requestBuilder;
    
        /// <summary>
        /// Neither argument is checked here; a null value is stored as is and only matters once a
        /// method runs.
        /// </summary>
        public BraraRenApiClientINewFeaturesApi(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }
    
        /// <summary>
        /// Fetches the new feature sets by resolving the delegate for GetNewFeatureSets against
        /// ______typeParameters.
        /// </summary>
        public async Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO> GetNewFeatureSets(global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNewFeatureSets", ______typeParameters, null);
            try
            {
                
                // Awaits the delegate's task after the cast; the result is whatever object the
                // builder deserialized from the response.
                return await ((Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Takes a SetSeenFeatureSetRequestDTO yet completes with GetNewFeatureSetsResponseDTO, and
        /// the cast below uses that same type, so the signature and cast must change together.
        /// </summary>
        public async Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO> SetSeenFeatureSet(global::BraraRen.DTO.NewFeatures.SetSeenFeatureSetRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("SetSeenFeatureSet", ______typeParameters0, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Lists SetSeenFeatureSetRequestDTO first, matching the position of the request in the
        /// arguments array of SetSeenFeatureSet.
        /// </summary>
        readonly static Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.NewFeatures.SetSeenFeatureSetRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO> global::BraraRen.ApiClient.INewFeaturesApi.GetNewFeatureSets(global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface version of GetNewFeatureSets; behaves like the public one, using
            // ______typeParameters1 for method lookup.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNewFeatureSets", ______typeParameters1, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO> global::BraraRen.ApiClient.INewFeaturesApi.SetSeenFeatureSet(global::BraraRen.DTO.NewFeatures.SetSeenFeatureSetRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface version of SetSeenFeatureSet, resolved by name with
            // ______typeParameters2.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("SetSeenFeatureSet", ______typeParameters2, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.NewFeatures.GetNewFeatureSetsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Same contents as ______typeParameters0; both must describe the interface method's
        /// parameters for the lookup to succeed.
        /// </summary>
        readonly static Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.NewFeatures.SetSeenFeatureSetRequestDTO), typeof(System.Threading.CancellationToken)};
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class BraraRenApiClientIOfferApi : global::BraraRen.ApiClient.IOfferApi
        {
        /// <summary>
        /// Shared by all four offer operations on this instance; any per-request headers must come
        /// from the builder or the client's handlers.
        /// </summary>
        public HttpClient Client { get; }
        readonly IRequestBuilder requestBuilder;
    
        /// <summary>
        /// Stores the client and builder without validation; the instance is usable only once both
        /// are real objects.
        /// </summary>
        public BraraRenApiClientIOfferApi(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }
    
        /// <summary>
        /// Requests offers; the builder maps GetOffersRequestDTO and the token to an HTTP call as
        /// the interface attributes describe.
        /// </summary>
        public async Task<global::BraraRen.DTO.Offers.GetOffersResponseDTO> GetOffers(global::BraraRen.DTO.Offers.GetOffersRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOffers", ______typeParameters, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.GetOffersResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.Offers.GetOffersRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Activates an offer through the same path, keyed by "ActivateOffer" and
        /// ______typeParameters0.
        /// </summary>
        public async Task<global::BraraRen.DTO.Offers.ActivateOfferResponseDTO> ActivateOffer(global::BraraRen.DTO.Offers.ActivateOfferRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("ActivateOffer", ______typeParameters0, null);
            try
            {
                
                // The cast target must match ActivateOfferResponseDTO in the signature, or the
                // await throws before any result is returned.
                return await ((Task<global::BraraRen.DTO.Offers.ActivateOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.Offers.ActivateOfferRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Finalises an offer; the request object and token travel in the arguments array in that
        /// fixed order.
        /// </summary>
        public async Task<global::BraraRen.DTO.Offers.FinaliseOfferResponseDTO> FinaliseOffer(global::BraraRen.DTO.Offers.FinaliseOfferRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("FinaliseOffer", ______typeParameters1, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.FinaliseOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.Offers.FinaliseOfferRequestDTO), typeof(System.Threading.CancellationToken)};

        /// <summary>
        /// Removes an offer, resolved by "RemoveOffer" with ______typeParameters2; a cancelled
        /// token ends the task with a cancellation exception.
        /// </summary>
        public async Task<global::BraraRen.DTO.Offers.RemoveOfferResponseDTO> RemoveOffer(global::BraraRen.DTO.Offers.RemoveOfferRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("RemoveOffer", ______typeParameters2, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.RemoveOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Last array for the public offer methods; the explicit implementations below use suffixes
        /// 3 to 6.
        /// </summary>
        readonly static Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.Offers.RemoveOfferRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Offers.GetOffersResponseDTO> global::BraraRen.ApiClient.IOfferApi.GetOffers(global::BraraRen.DTO.Offers.GetOffersRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface GetOffers; identical behaviour to the public method, with its own
            // type array.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOffers", ______typeParameters3, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.GetOffersResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters3 = new Type[] { typeof(global::BraraRen.DTO.Offers.GetOffersRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Offers.ActivateOfferResponseDTO> global::BraraRen.ApiClient.IOfferApi.ActivateOffer(global::BraraRen.DTO.Offers.ActivateOfferRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface ActivateOffer, resolved with ______typeParameters4, which repeats
            // ______typeParameters0.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("ActivateOffer", ______typeParameters4, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.ActivateOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters4 = new Type[] { typeof(global::BraraRen.DTO.Offers.ActivateOfferRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Offers.FinaliseOfferResponseDTO> global::BraraRen.ApiClient.IOfferApi.FinaliseOffer(global::BraraRen.DTO.Offers.FinaliseOfferRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface FinaliseOffer; the string name must match the interface method
            // name exactly for the builder to find it.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("FinaliseOffer", ______typeParameters5, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.FinaliseOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        readonly static Type[] ______typeParameters5 = new Type[] { typeof(global::BraraRen.DTO.Offers.FinaliseOfferRequestDTO), typeof(System.Threading.CancellationToken)};
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Offers.RemoveOfferResponseDTO> global::BraraRen.ApiClient.IOfferApi.RemoveOffer(global::BraraRen.DTO.Offers.RemoveOfferRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface RemoveOffer, looked up with ______typeParameters6.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("RemoveOffer", ______typeParameters6, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Offers.RemoveOfferResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
    
        /// <summary>
        /// Same contents as ______typeParameters2, describing RemoveOffer's request and token.
        /// </summary>
        readonly static Type[] ______typeParameters6 = new Type[] { typeof(global::BraraRen.DTO.Offers.RemoveOfferRequestDTO), typeof(System.Threading.CancellationToken)};
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        partial class BraraRenApiClientIOrderApi : global::BraraRen.ApiClient.IOrderApi
        {
        /// <summary>
        /// All order and delivery calls on this instance go through this client.
        /// </summary>
        public HttpClient Client { get; }
        readonly IRequestBuilder requestBuilder;
    
        /// <summary>
        /// Keeps the client and builder for every order method; no checks are made on either.
        /// </summary>
        public BraraRenApiClientIOrderApi(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }
    
        /// <summary>
        /// Performs an order action and completes with PerformOrderActionResponseDTO, the same
        /// response type that GetMobileCrossOrder and UpdateOrderAvailability return.
        /// </summary>
        public async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> PerformOrderAction(global::BraraRen.DTO.Order.PerformOrderActionRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("PerformOrderAction", ______typeParameters, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Requests product suggestions for an order through the builder, keyed by
        /// "GetOrderProductSuggestions".
        /// </summary>
        public async Task<global::BraraRen.DTO.Order.GetOrderProductSuggestionsResponseDTO> GetOrderProductSuggestions(global::BraraRen.DTO.Order.GetOrderProductSuggestionsRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOrderProductSuggestions", ______typeParameters0, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.GetOrderProductSuggestionsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches order history; the task completes with GetOrderHistoryResponseDTO or faults with
        /// the call's exception.
        /// </summary>
        public async Task<global::BraraRen.DTO.Order.GetOrderHistoryResponseDTO> GetOrderHistory(global::BraraRen.DTO.Order.GetOrderHistoryRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOrderHistory", ______typeParameters1, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.GetOrderHistoryResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes a GetMobileCrossOrderRequestDTO but completes with PerformOrderActionResponseDTO,
        /// so the cast below uses that type.
        /// </summary>
        public async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> GetMobileCrossOrder(global::BraraRen.DTO.Order.GetMobileCrossOrderRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetMobileCrossOrder", ______typeParameters2, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends an availability update and also completes with PerformOrderActionResponseDTO; the
        /// builder is asked for "UpdateOrderAvailability".
        /// </summary>
        public async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> UpdateOrderAvailability(global::BraraRen.DTO.Order.UpdateOrderAvailabilityRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateOrderAvailability", ______typeParameters3, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Delivery option request and response types come from a shared DTO namespace rather than
        /// the order DTOs, but the call path is unchanged.
        /// </summary>
        public async Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO> GetDeliveryOptions(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetDeliveryOptions", ______typeParameters4, null);
            try
            {
                
                return await ((Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets standard delivery fees through the builder keyed by "GetStandardDeliveryFees" and
        /// ______typeParameters5.
        /// </summary>
        public async Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO> GetStandardDeliveryFees(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesRequestDTO request,System.Threading.CancellationToken canceller)
        {
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStandardDeliveryFees", ______typeParameters5, null);
            try
            {
                
                return await ((Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetStandardDeliveryFeesResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> global::BraraRen.ApiClient.IOrderApi.PerformOrderAction(global::BraraRen.DTO.Order.PerformOrderActionRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface PerformOrderAction, resolved with ______typeParameters6.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("PerformOrderAction", ______typeParameters6, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Order.GetOrderProductSuggestionsResponseDTO> global::BraraRen.ApiClient.IOrderApi.GetOrderProductSuggestions(global::BraraRen.DTO.Order.GetOrderProductSuggestionsRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface GetOrderProductSuggestions, using ______typeParameters7 for
            // lookup.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOrderProductSuggestions", ______typeParameters7, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.GetOrderProductSuggestionsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Order.GetOrderHistoryResponseDTO> global::BraraRen.ApiClient.IOrderApi.GetOrderHistory(global::BraraRen.DTO.Order.GetOrderHistoryRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface GetOrderHistory; same flow as the public method with
            // ______typeParameters8.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOrderHistory", ______typeParameters8, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.GetOrderHistoryResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> global::BraraRen.ApiClient.IOrderApi.GetMobileCrossOrder(global::BraraRen.DTO.Order.GetMobileCrossOrderRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface GetMobileCrossOrder; its cast also targets
            // PerformOrderActionResponseDTO, matching the interface return type.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetMobileCrossOrder", ______typeParameters9, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO> global::BraraRen.ApiClient.IOrderApi.UpdateOrderAvailability(global::BraraRen.DTO.Order.UpdateOrderAvailabilityRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface UpdateOrderAvailability, resolved with ______typeParameters10.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateOrderAvailability", ______typeParameters10, null);
            try
            {
                
                return await ((Task<global::BraraRen.DTO.Order.PerformOrderActionResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <inheritdoc/>
        async Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO> global::BraraRen.ApiClient.IOrderApi.GetDeliveryOptions(global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsRequestDTO request, System.Threading.CancellationToken canceller)
        {
            // Explicit interface GetDeliveryOptions, resolved with ______typeParameters11.
            var arguments = new object[] { request, canceller};
            var func = requestBuilder.BuildRestResultFuncForMethod("GetDeliveryOptions", ______typeParameters11, null);
            try
            {
                
                return await ((Task<global::ShoppingApi.Shared.DTO.DeliveryOptions.GetDeliveryOptionsResponseDTO>)func(Client, arguments)).ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                // Exceptions from this last delivery call leave the method with their original
                // type, like every other method in these classes.
                throw ex;
            }
        }
        }
    }
}
