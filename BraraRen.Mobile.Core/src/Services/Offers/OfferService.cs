/*
 * Passes offer requests (list, activate, finalise and remove) straight through to an IOfferApi
 * client that is created on first use, along with the caller's cancellation token.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Offers;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Offers
{
    public class OfferService
        : ServiceBase<OfferService>
        , IOfferService
    {
        /// <summary>
        /// The cache is resolved only if the Cache property is read.
        /// </summary>
        private readonly Lazy<ICache> _cacheFactory;
        public ICache Cache => _cacheFactory.Value;

        private readonly Lazy<IRefitApiFactory<IOfferApi>> _offerApiFactory;
        /// <summary>
        /// Resolves the factory on first read, and every call below goes through this property.
        /// </summary>
        public IOfferApi OffersApi => _offerApiFactory.Value.Api;

        public OfferService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IOfferApi>> offerApiFactory
        ) : base(loggerFactory)
        {
            this._cacheFactory = cacheFactory;
            this._offerApiFactory = offerApiFactory;
        }

        /// <summary>
        /// Each method requires a token with no default, and it returns the API's task directly
        /// without awaiting it here.
        /// </summary>
        public Task<GetOffersResponseDTO> GetOffers(
            GetOffersRequestDTO request,
            CancellationToken canceller
        )
            => this.OffersApi.GetOffers(
                request: request,
                canceller: canceller
            );

        /// <summary>
        /// Activation and finalisation are separate calls, and this code enforces no order between
        /// them.
        /// </summary>
        public Task<ActivateOfferResponseDTO> ActivateOffer(
            ActivateOfferRequestDTO request,
            CancellationToken canceller
        )
            => this.OffersApi.ActivateOffer(
                request: request,
                canceller: canceller
            );

        public Task<FinaliseOfferResponseDTO> FinaliseOffer(
            FinaliseOfferRequestDTO request,
            CancellationToken canceller
        )
            => this.OffersApi.FinaliseOffer(
                request: request,
                canceller: canceller
            );

        /// <summary>
        /// Like the others, it adds no checks and changes no local state.
        /// </summary>
        public Task<RemoveOfferResponseDTO> RemoveOffer(
            RemoveOfferRequestDTO request,
            CancellationToken canceller
        )
            => this.OffersApi.RemoveOffer(
                request: request,
                canceller: canceller
            );
    }
}
