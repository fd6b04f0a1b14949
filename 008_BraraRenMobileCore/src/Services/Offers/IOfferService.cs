namespace BraraRen.Mobile.Core.Services.Offers
{
	/// <summary>
	/// Offers move through activate, finalise and remove calls, each taking its own request DTO and
	/// a required canceller.
	/// </summary>
	public interface IOfferService
	{
		#region Offer API

		/// <summary>
		/// Every call here goes through the request object; the interface has no cached variant for
		/// offers.
		/// </summary>
		Task<GetOffersResponseDTO> GetOffers(GetOffersRequestDTO request, CancellationToken canceller);
		Task<ActivateOfferResponseDTO> ActivateOffer(ActivateOfferRequestDTO request, CancellationToken canceller);
		Task<FinaliseOfferResponseDTO> FinaliseOffer(FinaliseOfferRequestDTO request, CancellationToken canceller);
		Task<RemoveOfferResponseDTO> RemoveOffer(RemoveOfferRequestDTO request, CancellationToken canceller);

		#endregion
	}
}
