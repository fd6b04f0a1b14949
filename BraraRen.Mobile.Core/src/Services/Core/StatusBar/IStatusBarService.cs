namespace BraraRen.Mobile.Core.Services.Core.StatusBar;

/// <summary>
/// Describes a platform specific status bar service.
/// </summary>
public interface IStatusBarService
{
    /// <summary>
    /// Sets the status bar text color.
    /// </summary>
    /// <param name="isWhiteText">If the text should be white.</param>
    void SetStatusBarTextColor(bool isWhiteText);

    /// <summary>
    /// Sets the status bar background color.
    /// </summary>
    void SetStatusBarColor(Color color);
}
