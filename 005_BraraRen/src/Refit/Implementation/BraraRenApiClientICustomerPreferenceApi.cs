// Client of ICustomerPreferenceApi in the form of the checked-in clients beside it, which lack one for it:
// each call hands its arguments to the request builder Refit makes for the interface.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;

namespace Refit.Implementation
{
    static partial class Generated
    {
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        private class BraraRenApiClientICustomerPreferenceApi : global::BraraRen.ApiClient.ICustomerPreferenceApi
        {
            readonly IRequestBuilder requestBuilder;

            public HttpClient Client { get; }

            public BraraRenApiClientICustomerPreferenceApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            Task<TResponse> Send<TRequest, TResponse>(string method, TRequest request, CancellationToken canceller) =>
                (Task<TResponse>)requestBuilder.BuildRestResultFuncForMethod(method, new[] { typeof(TRequest), typeof(CancellationToken) })(Client, new object[] { request, canceller });

            public Task<GetCustomerPreferenceListResponseDTO> GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, CancellationToken canceller) =>
                Send<GetCustomerPreferenceListRequestDTO, GetCustomerPreferenceListResponseDTO>(nameof(GetCustomerPreferenceList), request, canceller);

            public Task<SetCustomerPreferenceListResponseDTO> SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, CancellationToken canceller) =>
                Send<SetCustomerPreferenceListRequestDTO, SetCustomerPreferenceListResponseDTO>(nameof(SetCustomerPreferenceList), request, canceller);
        }
    }
}
