/*
 * Declares a Refit client for user-account endpoints. Refit builds the implementation from these
 * attributes, so each call sends its request object as the body of an HTTP POST to the listed
 * path, resolved against the client's base address, and deserializes the reply into the response
 * type. The calls share no state here beyond whatever the base interface and the configured
 * HttpClient carry. The two aliases below pin RemoveDependantRequestDTO and RedeemTokenRequestDTO
 * to their BraraRen.DTO.User versions.
 */
using BraraRen.ApiClient.Base;
using Refit;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.User;
using BraraRen.DTO.Device;
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.NotificationHistory;
using BraraRen.DTO.Address;
using RemoveDependantRequestDTO = BraraRen.DTO.User.RemoveDependantRequestDTO;
using RedeemTokenRequestDTO = BraraRen.DTO.User.RedeemTokenRequestDTO;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Each method takes one request DTO and a CancellationToken, which Refit passes to the HTTP
    /// call so that cancelling it aborts the pending request.
    /// </summary>
    public interface IUserApi : IAuthenticatedApi
    {
        /// <summary>
        /// Lookups are POSTs too, so their criteria travel in the request body, not in a query
        /// string.
        /// </summary>
        [Post("/get-user-profile")]
        Task<GetUserProfileResponseDTO> GetUserProfile(GetUserProfileRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Device and push-token calls sit under the "/actions/" prefix, while the other paths sit
        /// directly under the base address.
        /// </summary>
        [Post("/actions/update-device-details")]
        Task<UpdateDeviceDetailsResponseDTO> UpdateDeviceDetails(UpdateDeviceDetailsRequestDTO request, CancellationToken canceller = default);

        [Post("/actions/unregister-device-details")]
        Task<UnregisterDeviceResponseDTO> UnregisterDeviceDetails(UnregisterDeviceRequestDTO request, CancellationToken canceller = default);

        [Post("/actions/register-push-token")]
        Task<RegisterPushTokenResponseDTO> RegisterPushToken(RegisterPushTokenRequestDTO request, CancellationToken canceller = default);

        [Post("/actions/unregister-push-token")]
        Task<UnregisterPushTokenResponseDTO> UnregisterPushToken(UnregisterPushTokenRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Unlike every other method here, this token has no default, so each caller must pass one,
        /// even if it is CancellationToken.None.
        /// </summary>
        [Post("/actions/set-primary-store")]
        Task<SetPrimaryStoreResponseDTO> SetPrimaryStore(SetPrimaryStoreRequestDTO request, CancellationToken canceller);

        [Post("/update-address")]
        Task<UpdateAddressResponseDTO> UpdateAddress(UpdateAddressRequestDTO request, CancellationToken canceller = default);

        [Post("/get-payment-methods")]
        Task<GetPaymentMethodsResponseDTO> GetPaymentMethods(GetPaymentMethodsRequestDTO request, CancellationToken canceller = default);

        [Post("/update-payment-method")]
        Task<UpdatePaymentMethodResponseDTO> UpdatePaymentMethod(UpdatePaymentMethodRequestDTO request, CancellationToken canceller = default);

        [Post("/update-account")]
        Task<UpdateAccountResponseDTO> UpdateAccount(UpdateAccountRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// The reply is deserialized into GetAppDashboardResponse rather than a type ending in
        /// ResponseDTO like the other methods.
        /// </summary>
        [Post("/get-dashboard")]
        Task<GetAppDashboardResponse> GetDashboard(GetDashboardRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Through the alias above, this request type resolves to BraraRen.DTO.User, as does
        /// RedeemTokenRequestDTO on RedeemToken.
        /// </summary>
        [Post("/remove-dependant")]
        Task<RemoveDependantResponseDTO> RemoveDependant(RemoveDependantRequestDTO request, CancellationToken canceller = default);

        [Post("/update-dependant")]
        Task<UpdateDependantResponseDTO> UpdateDependant(UpdateDependantRequestDTO request, CancellationToken canceller = default);

        [Post("/redeem-token")]
        Task<RedeemTokenResponseDTO> RedeemToken(RedeemTokenRequestDTO request, CancellationToken canceller = default);

        [Post("/update-generics-preference")]
        Task<UpdateGenericsPreferenceResponseDTO> UpdateGenericsPreference(UpdateGenericsPreferenceRequestDTO request, CancellationToken canceller = default);

        [Post("/get-feedback-request")]
        Task<GetFeedbackRequestResponseDTO> GetFeedbackRequest(GetFeedbackRequestRequestDTO request, CancellationToken canceller = default);

        [Post("/set-feedback")]
        Task<SetFeedbackResponseDTO> SetFeedback(SetFeedbackRequestDTO request, CancellationToken canceller = default);

        [Post("/get-notification-history")]
        Task<GetNotificationHistoryResponseDTO> GetNotificationHistory(GetNotificationHistoryRequestDTO request, CancellationToken canceller = default);
    }
}
