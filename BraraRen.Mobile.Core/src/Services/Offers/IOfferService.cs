/*
 * Declares the offer calls to list, activate, finalise and remove offers; each takes its own
 * request DTO and an optional cancellation token.
 */
namespace BraraRen.Mobile.Core.Services.Offers
{
	public interface IOfferService
	{
		#region Offer API

		Task<GetOffersResponseDTO> GetOffers(GetOffersRequestDTO request, CancellationToken canceller = default);
		Task<ActivateOfferResponseDTO> ActivateOffer(ActivateOfferRequestDTO request, CancellationToken canceller = default);
		Task<FinaliseOfferResponseDTO> FinaliseOffer(FinaliseOfferRequestDTO request, CancellationToken canceller = default);
		Task<RemoveOfferResponseDTO> RemoveOffer(RemoveOfferRequestDTO request, CancellationToken canceller = default);

		#endregion
	}
}
