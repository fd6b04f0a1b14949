/*
 * Refit client for offers: listing, activating, finalising and removing them. Each is a POST of
 * its request DTO that returns a matching response DTO, with an optional CancellationToken passed
 * to the HTTP call.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Offers;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IOfferApi : IAuthenticatedApi
    {
        [Post("/get-offers")]
        Task<GetOffersResponseDTO> GetOffers(GetOffersRequestDTO request, CancellationToken canceller = default);

        [Post("/activate-offer")]
        Task<ActivateOfferResponseDTO> ActivateOffer(ActivateOfferRequestDTO request, CancellationToken canceller = default);

        [Post("/finalise-offer")]
        Task<FinaliseOfferResponseDTO> FinaliseOffer(FinaliseOfferRequestDTO request, CancellationToken canceller = default);

        [Post("/remove-offer")]
        Task<RemoveOfferResponseDTO> RemoveOffer(RemoveOfferRequestDTO request, CancellationToken canceller = default);

    }
}
