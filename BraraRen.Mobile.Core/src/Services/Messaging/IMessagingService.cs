/*
 * Declares customer message operations: adding a message, listing messages and marking a list as
 * viewed.
 */
namespace BraraRen.Mobile.Core.Services.Messaging
{
	public interface IMessagingService
	{
		Task<AddCustomerMessageResponseDTO> AddCustomerMessage(AddCustomerMessageRequestDTO request, CancellationToken canceller = default);
		Task<GetCustomerMessageListResponseDTO> GetCustomerMessageList(GetCustomerMessageListRequestDTO request, CancellationToken canceller = default);
		/// <summary>
		/// Returns the same DTO type as GetCustomerMessageList but takes no request and no
		/// cancellation token.
		/// </summary>
		Task<GetCustomerMessageListResponseDTO> GetCachedCustomerMessageList();
		Task<SetCustomerMessageListAsViewedResponseDTO> SetCustomerMessageListAsViewed(SetCustomerMessageListAsViewedRequestDTO request, CancellationToken canceller = default);
	}
}
