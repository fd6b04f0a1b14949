/*
 * Refit client for customer messages: adding one, fetching the message list and marking the list
 * as viewed. Each is a POST that returns its response DTO.
 */
using BraraRen.DTO.Messaging;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Interface-level header sent on all three calls; its value gives the Bearer scheme with no
    /// token written here.
    /// </summary>
    [Headers("Authorization: Bearer ")]
    public interface IMessagingApi
    {
        [Post("/add-customer-message")]
        Task<AddCustomerMessageResponseDTO> AddCustomerMessage(AddCustomerMessageRequestDTO request, CancellationToken canceller = default);

        [Post("/get-customer-message-list")]
        Task<GetCustomerMessageListResponseDTO> GetCustomerMessageList(GetCustomerMessageListRequestDTO request, CancellationToken canceller = default);

        [Post("/set-customer-message-list-as-viewed")]
        Task<SetCustomerMessageListAsViewedResponseDTO> SetCustomerMessageListAsViewed(SetCustomerMessageListAsViewedRequestDTO request, CancellationToken canceller = default);
    }
}
