/*
 * Defines named colours for the script screens, each built from a hex string.
 */
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

#nullable enable

public static class NewColours
{
    /// <summary>
    /// Red through MySLBlu are expression-bodied, so each read calls Color.FromHex again. The
    /// get-only auto-properties from MySLBluBackground onward are computed once, when the type is
    /// initialised.
    /// </summary>
    public static Color Red => Color.FromHex("#ED1C24");
    public static Color AnotherSlate => Color.FromHex("#3C5C73");
    public static Color Slate => Color.FromHex("#51738C");
    public static Color SkyBlue => Color.FromHex("#DCF2FF");
    public static Color DarkSkyBlue => Color.FromHex("#3478F6");
    public static Color MySLBlu => Color.FromHex("#8CD3FF");
    public static Color MySLBluBackground { get; } = Color.FromHex("#005488");
    public static Color MySLBlueDot { get; } = Color.FromHex("#36ADF6");
    public static Color MySLBluTitle { get; } = Color.FromHex("#BBE5FF");
    /// <summary>
    /// The Positive, Warning and Negative colours come in text and background pairs, meant to be
    /// used together.
    /// </summary>
    public static Color PositiveText { get; } = Color.FromHex("#3F621A");
    public static Color PositiveTextBackground { get; } = Color.FromHex("#E9F3D6");
    public static Color WarningText { get; } = Color.FromHex("#B54908");
    public static Color WarningTextBackground { get; } = Color.FromHex("#FEF0C7");
    public static Color NegativeText { get; } = Color.FromHex("#CA2929");
    public static Color NegativeTextBackground { get; } = Color.FromHex("#FFE3E3");

}
