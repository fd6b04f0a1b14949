/*
 * Declares a Refit client for a customer's preference list; Refit supplies the implementation,
 * which POSTs each request object as the body.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;
using BraraRen.ApiClient.Base;

namespace BraraRen.ApiClient
{
    public interface ICustomerPreferenceApi : IAuthenticatedApi
    {
        [Post("/get-customer-preference-list")]
        Task<GetCustomerPreferenceListResponseDTO> GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Writing uses its own route and response type, separate from reading.
        /// </summary>
        [Post("/set-customer-preference-list")]
        Task<SetCustomerPreferenceListResponseDTO> SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, CancellationToken canceller = default);
    }
}
