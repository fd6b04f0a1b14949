namespace BraraRen.Mobile.Core.Style;

/// <summary>
/// Base class containing the colours for the application. Use the <seealso cref="ApplyThemeAttribute"/> to override colours for specific
/// pages and views.
/// </summary>
public abstract class AppColourSet : IAppColourSet
{
}
