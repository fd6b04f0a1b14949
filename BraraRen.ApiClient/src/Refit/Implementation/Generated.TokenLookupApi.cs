/*
 * Turns ITokenLookupApi calls into HTTP requests through Refit's request builder: looking up a
 * token, refreshing tokens and adding a token to a list. The constructor keeps an HttpClient and
 * an IRequestBuilder that no method changes. Each method packs its request DTO and cancellation
 * token into an array, fetches the call delegate for the interface method with that name and those
 * parameter types, runs it against Client and awaits the typed response. Each operation appears as
 * a public method for callers holding the concrete class and as an explicit implementation for
 * callers using the interface, and both send the same request.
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
        /// These attributes exclude the class from code coverage, mark it as non-user code for the
        /// debugger and hide it from IntelliSense.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve]
        [Obfuscation(Exclude=true)]
        class BraraRenApiClientITokenLookupApi : global::BraraRen.ApiClient.ITokenLookupApi
        {
            /// <summary>
            /// Built once per class and shared by all calls. The two types must match LookupToken's
            /// parameters in order or the lookup finds nothing.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.LookupTokenRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Resolves interface methods to delegates that perform the HTTP call; assigned only in
            /// the constructor.
            /// </summary>
            readonly IRequestBuilder requestBuilder;
            /// <summary>
            /// The client every delegate sends through; get-only, so it stays the instance supplied
            /// at construction.
            /// </summary>
            public HttpClient Client { get; }
            /// <summary>
            /// Stores both dependencies as given for the methods below to read.
            /// </summary>
            public BraraRenApiClientITokenLookupApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            /// <summary>
            /// Used when the caller holds the concrete class; calls through ITokenLookupApi go to
            /// the explicit LookupToken further down.
            /// </summary>
            public async Task<global::BraraRen.DTO.TokenLookup.LookupTokenResponseDTO> LookupToken(global::BraraRen.DTO.TokenLookup.LookupTokenRequestDTO request, CancellationToken canceller)
            {
                // Positional: the delegate expects the request first and the token second, as the
                // interface declares them.
                var ______arguments = new object[] { request, canceller };
                
                // The method name is a plain string, so renaming the interface method without
                // updating it breaks this lookup at call time.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LookupToken", ______typeParameters );
                try
                {
                    // Casts the object returned by the delegate; a different declared return type
                    // on the interface would make this throw InvalidCastException.
                    // ConfigureAwait(false) skips resuming on the caller's synchronization
                    // context.
                    return await ((Task<global::BraraRen.DTO.TokenLookup.LookupTokenResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // Any failure from the delegate, the cast or the awaited request, cancellation
                    // included, is thrown on to the caller as the same exception object.
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters0 = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.RefreshTokensRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Same steps as LookupToken, paired with typeParameters0.
            /// </summary>
            public async Task<global::BraraRen.DTO.TokenLookup.RefreshTokensResponseDTO> RefreshTokens(global::BraraRen.DTO.TokenLookup.RefreshTokensRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RefreshTokens", ______typeParameters0 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.TokenLookup.RefreshTokensResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters1 = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.AddTokenToListRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Same steps, paired with typeParameters1.
            /// </summary>
            public async Task<global::BraraRen.DTO.TokenLookup.AddTokenToListResponseDTO> AddTokenToList(global::BraraRen.DTO.TokenLookup.AddTokenToListRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AddTokenToList", ______typeParameters1 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.TokenLookup.AddTokenToListResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters2 = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.LookupTokenRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public LookupToken. typeParameters2 has the same types
            /// as typeParameters, so both resolve the same interface method.
            /// </summary>
            async Task<global::BraraRen.DTO.TokenLookup.LookupTokenResponseDTO> global::BraraRen.ApiClient.ITokenLookupApi.LookupToken(global::BraraRen.DTO.TokenLookup.LookupTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LookupToken", ______typeParameters2 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.TokenLookup.LookupTokenResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters3 = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.RefreshTokensRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public RefreshTokens, with typeParameters3 matching
            /// typeParameters0.
            /// </summary>
            async Task<global::BraraRen.DTO.TokenLookup.RefreshTokensResponseDTO> global::BraraRen.ApiClient.ITokenLookupApi.RefreshTokens(global::BraraRen.DTO.TokenLookup.RefreshTokensRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RefreshTokens", ______typeParameters3 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.TokenLookup.RefreshTokensResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters4 = new Type[] {typeof(global::BraraRen.DTO.TokenLookup.AddTokenToListRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public AddTokenToList, with typeParameters4 matching
            /// typeParameters1.
            /// </summary>
            async Task<global::BraraRen.DTO.TokenLookup.AddTokenToListResponseDTO> global::BraraRen.ApiClient.ITokenLookupApi.AddTokenToList(global::BraraRen.DTO.TokenLookup.AddTokenToListRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AddTokenToList", ______typeParameters4 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.TokenLookup.AddTokenToListResponseDTO>)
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
