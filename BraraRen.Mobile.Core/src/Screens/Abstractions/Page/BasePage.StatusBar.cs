namespace BraraRen.Mobile.Core.Screens.Abstractions.Page;

public abstract partial class BasePage
{
    /// <summary>
    /// The status bar colour this page asks for; UpdateStatusBar applies it when the page appears.
    /// </summary>
    public Color StatusBarColor { get; set; } = Color.Default;
}
