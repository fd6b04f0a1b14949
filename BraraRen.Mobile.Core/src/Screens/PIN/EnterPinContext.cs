/*
 * Two contexts in which the PIN entry screen can be shown.
 */
namespace BraraRen.Mobile.Core.Screens.PIN;

public enum EnterPinContext
{
    Launch,
    ChangePin,
}
