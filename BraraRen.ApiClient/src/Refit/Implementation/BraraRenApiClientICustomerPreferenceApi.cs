// Client of ICustomerPreferenceApi, which the checked-in clients beside it lack (see RequestBuilderClient).
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;

namespace Refit.Implementation
{
    static partial class Generated
    {
        /// <summary>
        /// Implements the interface by passing every call to Send in RequestBuilderClient, so the
        /// verb, path, headers and JSON come from the request builder's reading of the interface.
        /// </summary>
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        private class BraraRenApiClientICustomerPreferenceApi : RequestBuilderClient, global::BraraRen.ApiClient.ICustomerPreferenceApi
        {
            /// <summary>
            /// Send later runs each built request on this HttpClient, so its base address and
            /// handler apply.
            /// </summary>
            public BraraRenApiClientICustomerPreferenceApi(HttpClient client, IRequestBuilder requestBuilder) : base(client, requestBuilder)
            {
            }

            /// <summary>
            /// Send finds the method by this name plus the types (request DTO, CancellationToken),
            /// so these must match the interface.
            /// </summary>
            public Task<GetCustomerPreferenceListResponseDTO> GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, CancellationToken canceller) =>
                Send<GetCustomerPreferenceListRequestDTO, GetCustomerPreferenceListResponseDTO>(nameof(GetCustomerPreferenceList), request, canceller);

            /// <summary>
            /// Same path as GetCustomerPreferenceList, with this method's own name and DTO types.
            /// </summary>
            public Task<SetCustomerPreferenceListResponseDTO> SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, CancellationToken canceller) =>
                Send<SetCustomerPreferenceListRequestDTO, SetCustomerPreferenceListResponseDTO>(nameof(SetCustomerPreferenceList), request, canceller);
        }
    }
}
