/*
 * Declares operations for setting a customer's NDSS number and for adding or removing products on
 * that customer's list; every method requires a cancellation token.
 */
namespace BraraRen.Mobile.Core.Services.Ndss
{
	public interface INdssService
	{
		Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller);
		Task<AddNdssProductToListResponseDTO> AddNdssProductToList(string customerId, string productIdentifier, string productDescription, CancellationToken canceller);
		Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(string customerId, string productIdentifier, CancellationToken canceller);
	}
}
