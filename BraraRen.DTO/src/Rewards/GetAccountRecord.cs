/*
 * Request and response records for rewards history, the two-step account confirmation by token,
 * and linking a rewards number. Members without JsonPropertyName take their JSON names from the
 * serializer options.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

#nullable enable

namespace BraraRen.DTO.Rewards
{
	public record GetRewardsTransactionHistoryRequestDTO()
	{
	}

	public record GetRewardsTransactionHistoryResponseDTO()
	{
		[JsonPropertyName("transactions")]
		public List<LoyaltyOneApiTransactionDTO> Transactions { get; set; } = new List<LoyaltyOneApiTransactionDTO>();
	}


	public record RequestLoyaltyAccountConfirmationRequestDTO()
	{
	}

	public record RequestLoyaltyAccountConfirmationResponseDTO()
	{
		public bool Success { get; set; }

		public string? Message { get; set; }
	}


	public record ConfirmLoyaltyAccountRequestDTO()
	{
		public string? Token { get; set; }
	}

	public record ConfirmLoyaltyAccountResponseDTO()
	{
		public bool Success { get; set; }

		public string? Message { get; set; }
	}


	public record LinkLoyaltyAccountRequestDTO()
	{
		public string? RewardsNumber { get; set; }
	}

	public record LinkLoyaltyAccountResponseDTO()
	{
		public string? RewardsNumber { get; set; }

		/// <summary>
		/// Reuses CustomerLoyaltyProgramDTO, so its derived verified_state fields are serialized
		/// with the link result.
		/// </summary>
		public CustomerLoyaltyProgramDTO? Summary { get; set; }
	}
}
