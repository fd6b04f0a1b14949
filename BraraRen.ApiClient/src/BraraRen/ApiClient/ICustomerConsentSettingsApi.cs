/*
 * Refit client that reads and writes customer consent settings. Both calls POST to their routes
 * and deserialize the reply into the same CustomerConsentSettingsDTO, so a set call returns the
 * settings shape rather than a separate response type.
 */
using CustomerApi.Shared.DTO;
using BraraRen.ApiClient.Base;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface ICustomerConsentSettingsApi : IAuthenticatedApi
    {
        [Post("/get-customer-consent-settings")]
        Task<CustomerConsentSettingsDTO> GetCustomerConsentSettings(GetCustomerConsentSettingsRequestDTO request, CancellationToken canceller = default);

        [Post("/set-customer-consent-settings")]
        Task<CustomerConsentSettingsDTO> SetCustomerConsentSettings(SetCustomerConsentSettingsRequestDTO request, CancellationToken canceller = default);
    }
}
