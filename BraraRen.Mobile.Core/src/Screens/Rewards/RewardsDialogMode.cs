/*
 * Modes of the rewards dialog; Default aliases ChangeNumber, and both equal zero.
 */
namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public enum RewardsDialogMode
    {
        ChangeNumber=0,
        Default = ChangeNumber,
        SetNumberForMultipleMatch,
        EnterVerificationCode
    }
}
