/*
 * Empty request record for fetching the caller's rewards summary.
 */
namespace BraraRen.DTO.Rewards;

public record GetRewardsSummaryRequestDTO;
