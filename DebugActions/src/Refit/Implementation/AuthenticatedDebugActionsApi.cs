#pragma warning disable CS1591
namespace Refit.Implementation
{
    static partial class Generated
    {
        /// <summary>
        /// Client of IAuthenticatedDebugActionsApi, which adds no call to IDebugActionsApi: the checked-in
        /// generated client serves it, with the request builder Refit makes for this interface (and so its
        /// header). RestService finds it by this name.
        /// </summary>
        [global::DebugActions.ApiClientRefitInternalGenerated.Preserve]
        class DebugActionsApiClientIAuthenticatedDebugActionsApi : DebugActionsApiClientIDebugActionsApi, global::DebugActions.ApiClient.IAuthenticatedDebugActionsApi
        {
            public DebugActionsApiClientIAuthenticatedDebugActionsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
                : base(client, requestBuilder)
            {
            }
        }
    }
}
