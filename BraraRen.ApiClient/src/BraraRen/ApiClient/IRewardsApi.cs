/*
 * Refit client for rewards and loyalty accounts: reading the summary and the transaction history,
 * requesting account confirmation, confirming an account, linking one, and getting the
 * verification contact. Each method POSTs its request DTO and returns the matching response DTO,
 * with an optional CancellationToken.
 */
using BraraRen.DTO.Rewards;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Interface-level header sent on all six calls; its value gives only the Bearer scheme, with
    /// no token written here.
    /// </summary>
    [Headers("Authorization: Bearer ")]
    public interface IRewardsApi
    {
        [Post("/get-rewards-summary")]
        Task<GetRewardsSummaryResponseDTO> GetRewardsSummary(GetRewardsSummaryRequestDTO request, CancellationToken canceller = default);

        [Post("/get-rewards-transaction-history")]
        Task<GetRewardsTransactionHistoryResponseDTO> GetRewardsTransactionHistory(GetRewardsTransactionHistoryRequestDTO request, CancellationToken canceller = default);

        [Post("/request-loyalty-account-confirmation")]
        Task<RequestLoyaltyAccountConfirmationResponseDTO> RequestLoyaltyAccountConfirmation(RequestLoyaltyAccountConfirmationRequestDTO request, CancellationToken canceller = default);

        [Post("/confirm-loyalty-account")]
        Task<ConfirmLoyaltyAccountResponseDTO> ConfirmLoyaltyAccount(ConfirmLoyaltyAccountRequestDTO request, CancellationToken canceller = default);

        [Post("/link-loyalty-account")]
        Task<LinkLoyaltyAccountResponseDTO> LinkLoyaltyAccount(LinkLoyaltyAccountRequestDTO request, CancellationToken canceller = default);

        [Post("/get-rewards-verification-contact")]
        Task<GetRewardsVerificationContactResponseDTO> GetRewardsVerificationContact(GetRewardsVerificationContactRequestDTO request, CancellationToken canceller = default);
    }
}
