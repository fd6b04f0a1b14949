namespace BraraRen.Mobile.Core.Screens.Scene.Models;

/// <summary>
/// The spacing steps used for padding and margins across the app's views.
/// </summary>
public static class AppThemeConstants
{
    public const double PaddingMedium = 8;
    public const double PaddingLarge = 16;
    public const double PaddingDoubleMedium = PaddingMedium * 2;
    public const double PaddingXLarge = 24;
}
