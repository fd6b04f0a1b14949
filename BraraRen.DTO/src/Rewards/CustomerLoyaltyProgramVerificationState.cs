/*
 * Verification states for a loyalty program, from Unset through pending to verified.
 */
namespace BraraRen.DTO.Rewards
{
    public enum CustomerLoyaltyProgramVerificationState
    {
        Unset,
        PendingVerification,
        Verified,
    }
}
