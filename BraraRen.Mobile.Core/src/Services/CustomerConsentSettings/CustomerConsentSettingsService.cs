/*
 * Reads and updates the customer's consent settings by forwarding each request to the consent
 * settings API, which a lazy Refit factory builds on first use. Both calls return the same
 * settings DTO type, so callers handle one shape for reads and updates.
 */
using CustomerApi.Shared.DTO;
using BraraRen.ApiClient;
using BraraRen.DTO.Debug;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.CustomerConsentSettings
{
    public class CustomerConsentSettingsService : ServiceBase<CustomerConsentSettingsService>,
                                                  ICustomerConsentSettingsService
    {
        public CustomerConsentSettingsService(System.Lazy<ILogger> loggerFactory,
                            System.Lazy<ICache> cacheFactory,
                            System.Lazy<IRefitApiFactory<ICustomerConsentSettingsApi>> CustomerConsentSettingsApiFactory) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _CustomerConsentSettingsApiFactory = CustomerConsentSettingsApiFactory;
        }
        
        public ICache Cache => _cacheFactory.Value;
        /// <summary>
        /// Each read goes to the factory's Api property, and the Lazy makes sure the factory itself
        /// is built only once.
        /// </summary>
        public ICustomerConsentSettingsApi CustomerConsentSettingsApi => _CustomerConsentSettingsApiFactory.Value.Api;

        private readonly System.Lazy<ICache> _cacheFactory;
        private readonly System.Lazy<IRefitApiFactory<ICustomerConsentSettingsApi>> _CustomerConsentSettingsApiFactory;

        /// <summary>
        /// The request and token go to the API unchanged and its task is returned as it is, so
        /// failures and cancellation surface to the caller.
        /// </summary>
        public Task<CustomerConsentSettingsDTO> GetCustomerConsentSettings(GetCustomerConsentSettingsRequestDTO request, CancellationToken canceller)
        {
            return CustomerConsentSettingsApi.GetCustomerConsentSettings(request, canceller);
        }

        /// <summary>
        /// The update is neither cached nor merged locally; the result is whatever the API returns.
        /// </summary>
        public Task<CustomerConsentSettingsDTO> SetCustomerConsentSettings(SetCustomerConsentSettingsRequestDTO request, CancellationToken canceller)
        {
            return CustomerConsentSettingsApi.SetCustomerConsentSettings(request, canceller);
        }
    }
}
