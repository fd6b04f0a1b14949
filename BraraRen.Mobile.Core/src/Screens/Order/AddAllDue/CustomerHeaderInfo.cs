/*
 * Immutable positional record pairing two flags, HasDue and HasAvailable, compared by value.
 */
namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    public record CustomerHeaderInfo(bool HasDue, bool HasAvailable);
}
