/*
 * Forwards account creation and deactivation to the account API and returns its tasks unawaited,
 * so failures and cancellation reach the caller unchanged. The cache and API factory come in as
 * Lazy wrappers and are created only when first read.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Account;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Account
{
    /// <summary>
    /// Pass-through to the account API. No caching is involved.
    /// </summary>
    public class AccountService : ServiceBase<AccountService>,
                                       IAccountService
    {
        public AccountService(System.Lazy<ILogger> loggerFactory,
                              System.Lazy<ICache> cacheFactory,
                              System.Lazy<IRefitApiFactory<IAccountApi>> accountApiFactory) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _accountApiFactory = accountApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        /// <summary>
        /// The factory is created on first access, and its Api is read again on every call.
        /// </summary>
        public IAccountApi AccountApi => _accountApiFactory.Value.Api;

        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IAccountApi>> _accountApiFactory;

        /// <summary>
        /// With the default token the call cannot be cancelled.
        /// </summary>
        public Task<CreateAccountResponseDTO> CreateAccount(CreateAccountRequestDTO request,
                                                                    CancellationToken canceller = default)
        {
            // The request is passed on without any checks.
            return AccountApi.CreateAccount(request, canceller);
        }

        /// <summary>
        /// Always asks for full deactivation by passing softDelete as false.
        /// </summary>
        public Task<DeactivateAccountResponseDTO> DeactivateAccount(CancellationToken canceller = default)
            => DeactivateAccount(softDelete: false, canceller);

        /// <summary>
        /// A soft delete asks the server to deactivate only.
        /// </summary>
        public Task<DeactivateAccountResponseDTO> DeactivateAccount(bool softDelete, CancellationToken canceller = default)
        {
            // softDelete maps straight onto DeactivateOnly, so true sends DeactivateOnly = true.
            return AccountApi.DeactivateAccount(new DeactivateAccountRequestDTO { DeactivateOnly = softDelete }, canceller);
        }
    }
}
