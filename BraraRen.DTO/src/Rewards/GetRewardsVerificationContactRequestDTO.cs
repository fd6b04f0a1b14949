/*
 * An empty record, so making this request takes no input fields.
 */
namespace BraraRen.DTO.Rewards
{
    public record GetRewardsVerificationContactRequestDTO
    {

    }
}
