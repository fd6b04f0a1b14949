/*
 * Implements the account, active-script-list, address, app-version and auth API interfaces as
 * Refit proxies that turn each interface call into an HTTP call. Every method here follows the
 * same steps. It packs its arguments into an object array and asks the injected IRequestBuilder
 * for the request delegate matching the method name and a static list of parameter types. It then
 * runs that delegate against the instance's HttpClient and awaits the result, cast to the
 * interface's response DTO type. Each proxy instance sets one HttpClient and one request builder
 * in its constructor, never replaces them, and reuses them for every call. Most operations appear
 * twice, as a public method and as an explicit interface implementation, and both routes do the
 * same lookup and call.
 */
#pragma warning disable
using BraraRen.ApiClientRefitInternalGenerated;

namespace Refit.Implementation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Linq;
    using global::System.Net;
    using global::System.Net.Http;
    using global::System.Net.Http.Headers;
    using global::System.Reflection;
    using global::System.Runtime.Serialization;
    using global::System.Text;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::System.Xml.Serialization;
    using global::Refit;

    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Preserve]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obfuscation(Exclude = true)]
    internal static partial class Generated
    {
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private class BraraRenApiClientIAccountApi : global::BraraRen.ApiClient.IAccountApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Refit request builder that turns interface method metadata into callable request
            /// delegates; readonly, so every call on this instance uses the builder it was
            /// constructed with.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public BraraRenApiClientIAccountApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Both dependencies are stored as given, with no validation, so a null argument is
                // not rejected at construction time.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Parameter types of CreateAccount in declaration order. Refit uses this list together
            /// with the method name to find the matching interface method, so it must change
            /// whenever that signature gains, loses or reorders parameters. Being static, the array
            /// is built once for the class rather than on each call.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.Account.CreateAccountRequestDTO), typeof(CancellationToken) }; // Account.CreateAccountRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.Account.CreateAccountResponseDTO> CreateAccount(global::BraraRen.DTO.Account.CreateAccountRequestDTO request, CancellationToken canceller)
            {
                // Arguments go in the same order as the type list: index 0 is the request DTO and
                // index 1 the cancellation token, which Refit recognises by its type and applies
                // to the send rather than treating as request data.
                var ______arguments = new object[] { request, canceller };
                // Resolves the request delegate for this method on every call; this sits outside
                // the try, so a failed lookup, such as a name no interface method carries, throws
                // to the caller before any request is sent.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAccount", ______typeParameters);
                // The try covers only invoking the delegate and awaiting its task, which is where
                // HTTP, status-code and deserialisation failures surface.
                try
                {
                    // The delegate returns a plain object; for this Task-returning method it is a
                    // Task of the response DTO, so the cast holds only while it agrees with the
                    // interface's return type. ConfigureAwait(false) lets the continuation run
                    // without going back to the caller's synchronization context.
                    var ______result = await ((Task<global::BraraRen.DTO.Account.CreateAccountResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Any exception from the request is rethrown as the same object, so callers
                    // catch the same exception types the delegate produced.
                    throw ex;
                }
            }

            /// <summary>
            /// Type list for DeactivateAccount, kept separate from CreateAccount's so each method
            /// name resolves against its own signature.
            /// </summary>
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.Account.DeactivateAccountRequestDTO), typeof(CancellationToken) }; // Account.DeactivateAccountRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.Account.DeactivateAccountResponseDTO> DeactivateAccount(global::BraraRen.DTO.Account.DeactivateAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeactivateAccount", ______typeParameters0);
                try
                {
                    // Same shape as CreateAccount: the awaited task yields a
                    // DeactivateAccountResponseDTO once the HTTP exchange and deserialisation
                    // complete.
                    var ______result = await ((Task<global::BraraRen.DTO.Account.DeactivateAccountResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// A separate but identical type array backs the explicit implementation below; if the
            /// signature changes, both arrays must be edited together or the two call routes would
            /// look up different signatures.
            /// </summary>
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.Account.CreateAccountRequestDTO), typeof(CancellationToken) }; // Account.CreateAccountRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Explicit interface implementation. Calls made through an IAccountApi reference land
            /// here rather than on the public method above, because the explicit member is the one
            /// mapped to the interface.
            /// </summary>
            async Task<global::BraraRen.DTO.Account.CreateAccountResponseDTO> global::BraraRen.ApiClient.IAccountApi.CreateAccount(global::BraraRen.DTO.Account.CreateAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // Resolution happens again on each call; this class keeps no cached delegate
                // between calls.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateAccount", ______typeParameters1);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.Account.CreateAccountResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Errors propagate unchanged to the interface caller, matching the public
                    // route.
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.Account.DeactivateAccountRequestDTO), typeof(CancellationToken) }; // Account.DeactivateAccountRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed DeactivateAccount, mirroring the public method but with its own
            /// type array.
            /// </summary>
            async Task<global::BraraRen.DTO.Account.DeactivateAccountResponseDTO> global::BraraRen.ApiClient.IAccountApi.DeactivateAccount(global::BraraRen.DTO.Account.DeactivateAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeactivateAccount", ______typeParameters2);
                try
                {
                    // The cast must name the same response type as the interface declaration, or
                    // an InvalidCastException is thrown before anything is awaited.
                    var ______result = await ((Task<global::BraraRen.DTO.Account.DeactivateAccountResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private class BraraRenApiClientIActiveScriptListApi : global::BraraRen.ApiClient.IActiveScriptListApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Builder shared by all seven active-script-list operations on this instance.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public BraraRenApiClientIActiveScriptListApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Client and builder are captured once here, so the client's configuration applies
                // to every operation below.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// GetAslsSummary takes a request DTO and then a token; the array mirrors that order
            /// for Refit's method matching.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.GetAslsSummaryRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryResponseDTO> GetAslsSummary(global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryRequestDTO request, CancellationToken canceller)
            {
                // CancellationToken is a struct, so storing it in the object array boxes a copy.
                // Cancelling the originating source still reaches that copy, because token copies
                // share the same source.
                var ______arguments = new object[] { request, canceller };
                // The name string and the type array together select the method; a string that
                // matches no interface method fails here, before any network traffic.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAslsSummary", ______typeParameters);
                try
                {
                    // Awaiting inside the try means a faulted task raises its exception into the
                    // catch below rather than escaping unobserved.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Activation request type list; it must follow ActivateAsl's parameter order exactly.
            /// </summary>
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.ActivateAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.ActivateAslRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.ActivateAslResponseDTO> ActivateAsl(global::BraraRen.DTO.ActiveScriptList.ActivateAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // Looks up ActivateAsl by its own name, independent of the summary and fetch
                // operations.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ActivateAsl", ______typeParameters0);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.ActivateAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// GetAsl's request type differs from GetAslsSummary's, so the two names map to
            /// separate signatures and separate request delegates.
            /// </summary>
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.GetAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.GetAslRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.GetAslResponseDTO> GetAsl(global::BraraRen.DTO.ActiveScriptList.GetAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAsl", ______typeParameters1);
                try
                {
                    // Result typed as GetAslResponseDTO; this cast and the interface return type
                    // have to stay identical.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.GetAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// RequestAslActivation and ActivateAsl are separate operations with separate request
            /// DTO types and separate lookups.
            /// </summary>
            static readonly Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.RequestAslActivationRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.RequestAslActivationRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.RequestAslActivationResponseDTO> RequestAslActivation(global::BraraRen.DTO.ActiveScriptList.RequestAslActivationRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestAslActivation", ______typeParameters2);
                try
                {
                    // Yields the RequestAslActivationResponseDTO produced by deserialising the
                    // HTTP response.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.RequestAslActivationResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Parameter list for SetAslConsentStatus: the consent request DTO, then the token.
            /// </summary>
            static readonly Type[] ______typeParameters3 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.SetAslConsentStatusRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusResponseDTO> SetAslConsentStatus(global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetAslConsentStatus", ______typeParameters3);
                try
                {
                    // Same await-and-return path; any failure from the exchange goes to the catch.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Parameter list for SetAslScriptVisibility: the visibility request DTO, then the
            /// token.
            /// </summary>
            static readonly Type[] ______typeParameters4 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.SetAslScriptVisibilityRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityResponseDTO> SetAslScriptVisibility(global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetAslScriptVisibility", ______typeParameters4);
                try
                {
                    // The visibility response DTO is returned exactly as the delegate's task
                    // completes.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// The request DTO name ends in RequestRequestDTO because the operation name
            /// CancelAslActivationRequest already ends in Request; the type here must match the
            /// interface declaration exactly.
            /// </summary>
            static readonly Type[] ______typeParameters5 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.CancelAslActivationRequestRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestResponseDTO> CancelAslActivationRequest(global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelAslActivationRequest", ______typeParameters5);
                try
                {
                    // The cast uses the matching CancelAslActivationRequestResponseDTO, following
                    // the same naming rule.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Parameter list for DeactivateAsl, the last of the seven public operations.
            /// </summary>
            static readonly Type[] ______typeParameters6 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.DeactivateAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.DeactivateAslRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.ActiveScriptList.DeactivateAslResponseDTO> DeactivateAsl(global::BraraRen.DTO.ActiveScriptList.DeactivateAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeactivateAsl", ______typeParameters6);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.DeactivateAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Rethrows the original exception object, as in every other operation.
                    throw ex;
                }
            }

            /// <summary>
            /// Second GetAslsSummary type array, used only by the explicit implementation below.
            /// </summary>
            static readonly Type[] ______typeParameters7 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.GetAslsSummaryRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Explicit implementation reached through IActiveScriptListApi references; it behaves
            /// the same as the public GetAslsSummary.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.GetAslsSummary(global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAslsSummary", ______typeParameters7);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.GetAslsSummaryResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters8 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.ActivateAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.ActivateAslRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed ActivateAsl; same lookup name and argument order as its public
            /// counterpart.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.ActivateAslResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.ActivateAsl(global::BraraRen.DTO.ActiveScriptList.ActivateAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ActivateAsl", ______typeParameters8);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.ActivateAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters9 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.GetAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.GetAslRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed GetAsl, resolving through ______typeParameters9.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.GetAslResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.GetAsl(global::BraraRen.DTO.ActiveScriptList.GetAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAsl", ______typeParameters9);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.GetAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters10 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.RequestAslActivationRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.RequestAslActivationRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed RequestAslActivation, resolving through ______typeParameters10.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.RequestAslActivationResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.RequestAslActivation(global::BraraRen.DTO.ActiveScriptList.RequestAslActivationRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestAslActivation", ______typeParameters10);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.RequestAslActivationResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters11 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.SetAslConsentStatusRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed SetAslConsentStatus, resolving through ______typeParameters11.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.SetAslConsentStatus(global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetAslConsentStatus", ______typeParameters11);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.SetAslConsentStatusResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters12 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.SetAslScriptVisibilityRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed SetAslScriptVisibility, resolving through ______typeParameters12.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.SetAslScriptVisibility(global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetAslScriptVisibility", ______typeParameters12);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.SetAslScriptVisibilityResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters13 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.CancelAslActivationRequestRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed CancelAslActivationRequest, resolving through
            /// ______typeParameters13.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.CancelAslActivationRequest(global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelAslActivationRequest", ______typeParameters13);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.CancelAslActivationRequestResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            static readonly Type[] ______typeParameters14 = new Type[] { typeof(global::BraraRen.DTO.ActiveScriptList.DeactivateAslRequestDTO), typeof(CancellationToken) }; // ActiveScriptList.DeactivateAslRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Interface-routed DeactivateAsl, the last of the seven explicit implementations.
            /// </summary>
            async Task<global::BraraRen.DTO.ActiveScriptList.DeactivateAslResponseDTO> global::BraraRen.ApiClient.IActiveScriptListApi.DeactivateAsl(global::BraraRen.DTO.ActiveScriptList.DeactivateAslRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeactivateAsl", ______typeParameters14);
                try
                {
                    // A cast that disagrees with the delegate's actual task type throws
                    // InvalidCastException here, inside the try, and the catch rethrows it.
                    var ______result = await ((Task<global::BraraRen.DTO.ActiveScriptList.DeactivateAslResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Errors reach the interface caller unchanged.
                    throw ex;
                }
            }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private class BraraRenApiClientIAddressApi : global::BraraRen.ApiClient.IAddressApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Builder for the two address operations on this instance.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public BraraRenApiClientIAddressApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Stores the client and builder used by both address lookups.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Parameter list for GetAddressSuggestion: the suggestion request DTO, then the token.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.Address.GetAddressSuggestionRequestDTO), typeof(CancellationToken) }; // Address.GetAddressSuggestionRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.Address.GetAddressSuggestionResponseDTO> GetAddressSuggestion(global::BraraRen.DTO.Address.GetAddressSuggestionRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The delegate for GetAddressSuggestion is resolved again on each call.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAddressSuggestion", ______typeParameters);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.Address.GetAddressSuggestionResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Parameter list for GetPlaceDetails: the place-details request DTO, then the token.
            /// </summary>
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.Address.GetPlaceDetailsRequestDTO), typeof(CancellationToken) }; // Address.GetPlaceDetailsRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.Address.GetPlaceDetailsResponseDTO> GetPlaceDetails(global::BraraRen.DTO.Address.GetPlaceDetailsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPlaceDetails", ______typeParameters0);
                try
                {
                    // Returns the GetPlaceDetailsResponseDTO produced by the request delegate.
                    var ______result = await ((Task<global::BraraRen.DTO.Address.GetPlaceDetailsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Duplicate of the suggestion type list, backing the explicit implementation.
            /// </summary>
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(global::BraraRen.DTO.Address.GetAddressSuggestionRequestDTO), typeof(CancellationToken) }; // Address.GetAddressSuggestionRequestDTO request, CancellationToken canceller

            /// <summary>
            /// Explicit implementation reached through IAddressApi references.
            /// </summary>
            async Task<global::BraraRen.DTO.Address.GetAddressSuggestionResponseDTO> global::BraraRen.ApiClient.IAddressApi.GetAddressSuggestion(global::BraraRen.DTO.Address.GetAddressSuggestionRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAddressSuggestion", ______typeParameters1);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.Address.GetAddressSuggestionResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Duplicate of the place-details type list, backing the explicit implementation.
            /// </summary>
            static readonly Type[] ______typeParameters2 = new Type[] { typeof(global::BraraRen.DTO.Address.GetPlaceDetailsRequestDTO), typeof(CancellationToken) }; // Address.GetPlaceDetailsRequestDTO request, CancellationToken canceller

            async Task<global::BraraRen.DTO.Address.GetPlaceDetailsResponseDTO> global::BraraRen.ApiClient.IAddressApi.GetPlaceDetails(global::BraraRen.DTO.Address.GetPlaceDetailsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPlaceDetails", ______typeParameters2);
                try
                {
                    // Same cast and await as the public GetPlaceDetails.
                    var ______result = await ((Task<global::BraraRen.DTO.Address.GetPlaceDetailsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Rethrows the original exception to the interface caller.
                    throw ex;
                }
            }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private class IAppVersionApi : global::IAppVersionApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Builder for the single app-version operation.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public IAppVersionApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Stores the client and builder; the one operation below uses both.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Parameter list for GetAppVersionStatus: the status request DTO, then the token.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] { typeof(global::BraraRen.DTO.AppVersion.GetAppVersionStatusRequestDTO), typeof(CancellationToken) }; // AppVersion.GetAppVersionStatusRequestDTO request, CancellationToken canceller

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.AppVersion.GetAppVersionStatusResponseDTO> GetAppVersionStatus(global::BraraRen.DTO.AppVersion.GetAppVersionStatusRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // Resolves GetAppVersionStatus by name and parameter types.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAppVersionStatus", ______typeParameters);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.AppVersion.GetAppVersionStatusResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Duplicate type list for the explicit implementation.
            /// </summary>
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(global::BraraRen.DTO.AppVersion.GetAppVersionStatusRequestDTO), typeof(CancellationToken) }; // AppVersion.GetAppVersionStatusRequestDTO request, CancellationToken canceller

            /// <summary>
            /// The nested class is itself named IAppVersionApi, so the global:: prefix is needed to
            /// reach the top-level interface; without it the name would resolve to this class, and
            /// the explicit implementation would not compile.
            /// </summary>
            async Task<global::BraraRen.DTO.AppVersion.GetAppVersionStatusResponseDTO> global::IAppVersionApi.GetAppVersionStatus(global::BraraRen.DTO.AppVersion.GetAppVersionStatusRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetAppVersionStatus", ______typeParameters0);
                try
                {
                    var ______result = await ((Task<global::BraraRen.DTO.AppVersion.GetAppVersionStatusResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Errors propagate unchanged, as in the public route.
                    throw ex;
                }
            }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obfuscation(Exclude = true)]
        private partial class BraraRenApiClientIAuthApi : global::BraraRen.ApiClient.IAuthApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Builder that RotateKey uses to resolve its request delegate.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public BraraRenApiClientIAuthApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // Stores the client and builder that RotateKey relies on.
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public async Task<global::BraraRen.DTO.Auth.RotateKeyResponseDTO> RotateKey(global::BraraRen.DTO.Auth.RotateKeyRequestDTO request, CancellationToken canceller)
            {
                // RotateKey follows the same sequence as the other operations: arguments packed in
                // parameter order, delegate resolved by name, then invoked with the instance's
                // client.
                var ______arguments = new object[] { request, canceller };
                // The type array passed here must list RotateKeyRequestDTO and then
                // CancellationToken for the lookup to find this method.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RotateKey", ______typeParameters);
                try
                {
                    // Cast to a Task of RotateKeyResponseDTO; the awaited value is the
                    // deserialised response.
                    var ______result = await ((Task<global::BraraRen.DTO.Auth.RotateKeyResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                    return ______result;
                }
                catch (Exception ex)
                {
                    // Rethrows the original exception object to the caller.
                    throw ex;
                }
            }
        }
    }
}
