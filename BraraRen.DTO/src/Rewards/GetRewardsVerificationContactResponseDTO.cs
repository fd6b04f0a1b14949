/*
 * Carries a success flag and optional result text, which default to false and null until set.
 */
namespace BraraRen.DTO.Rewards
{
    public record GetRewardsVerificationContactResponseDTO
    {
        public bool Success { get; set; } = false;

        public string? Result { get; set; } = null;
    }
}
