/*
 * Turns IStoreLookupApi calls for suburbs, a list of stores and a single store into HTTP requests
 * through Refit's request builder. The constructor keeps an HttpClient and an IRequestBuilder, and
 * neither changes afterwards. Each method packs its request DTO and cancellation token into an
 * array, looks up a call delegate by interface method name and parameter types, runs it against
 * Client and awaits the typed response. Each operation exists twice: a public method reached
 * through the concrete class and an explicit implementation reached through the interface, and
 * both send the same request.
 */
namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Refit;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading;
    using BraraRen.ApiClientRefitInternalGenerated;
    static partial class Generated
    {
        /// <summary>
        /// These attributes keep the class out of code coverage, let the debugger step over it and
        /// hide it from IntelliSense.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve]
        [Obfuscation(Exclude=true)]
        class BraraRenApiClientIStoreLookupApi : global::BraraRen.ApiClient.IStoreLookupApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi
        {
            /// <summary>
            /// Static, so one array serves every instance and call. Its element types and their
            /// order must equal GetSuburbs's parameter list or the lookup finds no method.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetSuburbsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Maps an interface method name and its parameter types to a delegate that performs
            /// the HTTP call. It is set only by the constructor.
            /// </summary>
            readonly IRequestBuilder requestBuilder;
            /// <summary>
            /// Handed to each delegate as the client that sends the request. It is get-only, so it
            /// stays the instance given at construction.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies exactly as given, and every method below reads them.
            /// </summary>
            public BraraRenApiClientIStoreLookupApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <summary>
            /// Reached only through the concrete class type; a call through IStoreLookupApi lands
            /// on the explicit GetSuburbs further down.
            /// </summary>
            public async Task<global::BraraRen.DTO.StoreLookup.GetSuburbsResponseDTO> GetSuburbs(global::BraraRen.DTO.StoreLookup.GetSuburbsRequestDTO request, CancellationToken canceller)
            {
                // Order must be request then token, matching the interface parameters, because the
                // delegate takes its arguments by position.
                var ______arguments = new object[] { request, canceller };
                
                // The name is an unchecked string, so it has to match the interface method name
                // exactly. The type array tells apart overloads that share a name.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetSuburbs", ______typeParameters );
                try
                {
                    // The delegate returns object; the cast throws InvalidCastException unless the
                    // interface returns this DTO. ConfigureAwait(false) avoids resuming on the
                    // caller's synchronization context.
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetSuburbsResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // Errors from invoking the delegate, from the cast or from the awaited
                    // request, including cancellation, reach the caller as the same exception
                    // object.
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters0 = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetStoresRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Same steps as GetSuburbs, paired with typeParameters0.
            /// </summary>
            public async Task<global::BraraRen.DTO.StoreLookup.GetStoresResponseDTO> GetStores(global::BraraRen.DTO.StoreLookup.GetStoresRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStores", ______typeParameters0 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetStoresResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters1 = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetStoreRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Same steps, paired with typeParameters1; one request DTO yields one
            /// GetStoreResponseDTO.
            /// </summary>
            public async Task<global::BraraRen.DTO.StoreLookup.GetStoreResponseDTO> GetStore(global::BraraRen.DTO.StoreLookup.GetStoreRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStore", ______typeParameters1 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetStoreResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters2 = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetSuburbsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public GetSuburbs. typeParameters2 holds the same types
            /// as typeParameters, so both paths look up the same interface method.
            /// </summary>
            async Task<global::BraraRen.DTO.StoreLookup.GetSuburbsResponseDTO> global::BraraRen.ApiClient.IStoreLookupApi.GetSuburbs(global::BraraRen.DTO.StoreLookup.GetSuburbsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetSuburbs", ______typeParameters2 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetSuburbsResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters3 = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetStoresRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public GetStores, with typeParameters3 matching
            /// typeParameters0.
            /// </summary>
            async Task<global::BraraRen.DTO.StoreLookup.GetStoresResponseDTO> global::BraraRen.ApiClient.IStoreLookupApi.GetStores(global::BraraRen.DTO.StoreLookup.GetStoresRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStores", ______typeParameters3 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetStoresResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters4 = new Type[] {typeof(global::BraraRen.DTO.StoreLookup.GetStoreRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public GetStore, with typeParameters4 matching
            /// typeParameters1.
            /// </summary>
            async Task<global::BraraRen.DTO.StoreLookup.GetStoreResponseDTO> global::BraraRen.ApiClient.IStoreLookupApi.GetStore(global::BraraRen.DTO.StoreLookup.GetStoreRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetStore", ______typeParameters4 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.StoreLookup.GetStoreResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
