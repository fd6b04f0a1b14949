/*
 * Makes tab icons from a glyph in a fixed 16-point font.
 */
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard;

public static class TabIcon
{
    public static ImageSource Create(string icon) => new FontImageSource
        { FontFamily = "fa6-regular", Size = 16, Glyph = icon };
}
