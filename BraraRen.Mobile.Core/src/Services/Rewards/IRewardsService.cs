/*
 * Declares rewards operations: the summary and the transaction history each have a Fetch method
 * that takes a request and a GetCached method that takes none, alongside loyalty account
 * confirmation, linking and verification-contact lookups.
 */
namespace BraraRen.Mobile.Core.Services.Rewards
{
	public interface IRewardsService
	{
		/// <summary>
		/// The canceller is optional here but required for the transaction history fetch.
		/// </summary>
		Task<GetRewardsSummaryResponseDTO> FetchRewardsSummary(GetRewardsSummaryRequestDTO request, CancellationToken canceller = default);

		Task<GetRewardsSummaryResponseDTO> GetCachedRewardsSummary();

		Task<GetRewardsTransactionHistoryResponseDTO> FetchRewardsTransactionHistory(
			GetRewardsTransactionHistoryRequestDTO request,
			CancellationToken canceller
		);

		Task<GetRewardsTransactionHistoryResponseDTO> GetCachedRewardsTransactionHistory();

		/// <summary>
		/// Requesting and confirming each take their own DTO and a required cancellation token.
		/// </summary>
		Task<RequestLoyaltyAccountConfirmationResponseDTO> RequestLoyaltyAccountConfirmation(
			RequestLoyaltyAccountConfirmationRequestDTO request,
			CancellationToken canceller
		);

		Task<ConfirmLoyaltyAccountResponseDTO> ConfirmLoyaltyAccount(
			ConfirmLoyaltyAccountRequestDTO request,
			CancellationToken canceller
		);

		Task<LinkLoyaltyAccountResponseDTO> LinkLoyaltyAccount(
			LinkLoyaltyAccountRequestDTO request,
			CancellationToken canceller
		);

		Task<GetRewardsVerificationContactResponseDTO> GetRewardsVerificationContact(
			GetRewardsVerificationContactRequestDTO request,
			CancellationToken canceller = default
		);
	}
}
