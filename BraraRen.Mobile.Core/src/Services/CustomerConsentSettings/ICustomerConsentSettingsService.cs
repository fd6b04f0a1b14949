namespace BraraRen.Mobile.Core.Services.CustomerConsentSettings
{
    using System.Threading;
    using System.Threading.Tasks;
    using CustomerApi.Shared.DTO;

    /// <summary>
    /// Describes customer consent settings service
    /// </summary>
    public interface ICustomerConsentSettingsService
    {
        /// <summary>
        /// Gets the Client Consent Settings.
        /// </summary>
        /// <param name="request">The request</param>
        /// <param name="canceller">Cancels the request</param>
        /// <returns>the response</returns>
        Task<CustomerConsentSettingsDTO> GetCustomerConsentSettings(GetCustomerConsentSettingsRequestDTO request, CancellationToken canceller);

        /// <summary>
        /// Sets the client consent setttings
        /// </summary>
        /// <param name="request">The request</param>
        /// <param name="canceller">Cancels the request</param>
        /// <returns>the response</returns>
        Task<CustomerConsentSettingsDTO> SetCustomerConsentSettings(SetCustomerConsentSettingsRequestDTO request, CancellationToken canceller);
    }
}
