/*
 * Forwards customer preference list reads and writes to the preference API client, which is taken
 * from a lazily created Refit factory.
 */
using System;
using CustomerApi.Shared.DTO;
using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;

namespace BraraRen.Mobile.Core.Services.CustomerPreferences
{
    using System.Threading;
    using System.Threading.Tasks;

    public class CustomerPreferenceService : ServiceBase<CustomerPreferenceService>, ICustomerPreferenceService
    {
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<ICustomerPreferenceApi>> _customerPreferenceApiFactory;

        public CustomerPreferenceService(Lazy<ILogger> loggerFactory,
                                 Lazy<ICache> cacheFactory,
                                 Lazy<IRefitApiFactory<ICustomerPreferenceApi>> customerPreferenceApiFactory)
            : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _customerPreferenceApiFactory = customerPreferenceApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        /// <summary>
        /// The factory is resolved once on first use, but its Api property is read again on every
        /// access.
        /// </summary>
        public ICustomerPreferenceApi CustomerPreferenceApi => _customerPreferenceApiFactory.Value.Api;

        /// <summary>
        /// Nothing is cached here: the API task, including any failure or cancellation, goes
        /// straight back to the caller.
        /// </summary>
        public Task<GetCustomerPreferenceListResponseDTO> GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, CancellationToken canceller)
        {
            return CustomerPreferenceApi.GetCustomerPreferenceList(request, canceller);
        }

        public Task<SetCustomerPreferenceListResponseDTO> SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, CancellationToken canceller)
        {
            // Like the read, the write only passes the request and token through to the API.
            return CustomerPreferenceApi.SetCustomerPreferenceList(request, canceller);
        }
    }
}
