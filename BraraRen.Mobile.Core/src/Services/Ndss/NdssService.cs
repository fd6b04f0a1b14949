/*
 * Forwards NDSS number and product-list requests to an INdssApi client that is created on first
 * use, and passes the caller's cancellation token through. The product-list methods build their
 * request DTOs from plain arguments, whereas SetNdssNumber takes a request that is already built.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Ndss;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Ndss
{
    public class NdssService
        : ServiceBase<NdssService>
        , INdssService
    {
        /// <summary>
        /// The cache is resolved only if the Cache property is read.
        /// </summary>
        private readonly Lazy<ICache> _cacheFactory;
        public ICache Cache => _cacheFactory.Value;

        private readonly Lazy<IRefitApiFactory<INdssApi>> _ndssApiFactory;
        /// <summary>
        /// Returns the INdssApi client and resolves the factory on first access.
        /// </summary>
        public INdssApi MedicationApi => _ndssApiFactory.Value.Api;

        /// <summary>
        /// Only stores the Lazy wrappers, and nothing is created until a property is read.
        /// </summary>
        public NdssService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<INdssApi>> ndssApiFactory
        ) : base(loggerFactory)
        {
            this._cacheFactory = cacheFactory;
            this._ndssApiFactory = ndssApiFactory;
        }

        /// <summary>
        /// The token has no default here, so callers must pass one, or CancellationToken.None if
        /// they have none.
        /// </summary>
        public Task<SetNdssNumberResponseDTO> SetNdssNumber(
            SetNdssNumberRequestDTO request,
            CancellationToken canceller
        )
            => this.MedicationApi.SetNdssNumber(
                request: request,
                canceller: canceller
            );

        /// <summary>
        /// Maps productDescription onto the DTO's Name and productIdentifier onto Identifier.
        /// </summary>
        public Task<AddNdssProductToListResponseDTO> AddNdssProductToList(
            string customerId,
            string productIdentifier,
            string productDescription,
            CancellationToken canceller
        )
            => this.MedicationApi.AddNdssProductToList(
                request: new()
                {
                    CustomerId = customerId,
                    Identifier = productIdentifier,
                    Name = productDescription,
                },
                canceller: canceller
            );

        /// <summary>
        /// Removal is keyed by customer and identifier only, and no name is sent.
        /// </summary>
        public Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(
            string customerId,
            string productIdentifier,
            CancellationToken canceller
        )
            => this.MedicationApi.RemoveNdssProductFromList(
                request: new()
                {
                    CustomerId = customerId,
                    Identifier = productIdentifier,
                },
                canceller: canceller
            );
    }
}
