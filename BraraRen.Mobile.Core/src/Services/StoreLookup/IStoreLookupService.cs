namespace BraraRen.Mobile.Core.Services.StoreLookup
{
	/// <summary>
	/// Suburb and store searches can take a request with an optional canceller.
	/// </summary>
	public interface IStoreLookupService
	{
		Task<GetSuburbsResponseDTO> GetSuburbs(GetSuburbsRequestDTO request, CancellationToken canceller = default);
		Task<GetStoresResponseDTO> GetStores(GetStoresRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Looks up one store by id through the network.
		/// </summary>
		Task<GetStoreResponseDTO> FetchStoreProfile(string storeId, CancellationToken canceller = default);

		/// <summary>
		/// Provides a zone identifier for a consignment. This uses a best-guess at
		/// zone determination, up to and including going to the network. This is
		/// necessary because of some strange shopping cart semantics we are using
		/// which increases the utility of cached pricings.
		///
		/// To call this method, the parameters must constitute a complete mailing address
		/// (i.e. the suburb, state, postcode must be supplied.)
		/// </summary>
		/// <returns>The delivery zone.</returns>
		/// <param name="consignment">Consignment.</param>
		/// <param name="canceller">Canceller.</param>
		Task<string> GetDeliveryZoneForConsignment(string storeId, OrderConsignment consignment, CancellationToken canceller = default);
	}
}
