/*
 * A dark colour set adding nothing to AppColourSet.
 */
namespace BraraRen.Mobile.Core.Style;

public class DarkAppColourSet : AppColourSet
{
}
