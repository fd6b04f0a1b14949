/*
 * Response carrying the loyalty program summary, or null when absent.
 */
namespace BraraRen.DTO.Rewards;

public record GetRewardsSummaryResponseDTO
{
  public CustomerLoyaltyProgramDTO? RewardsSummary { get; set; }
}
