/*
 * Draws a one-unit-high, quarter-opacity grey line whose -20 horizontal margin stretches it past
 * its container's sides, with 15 units of margin above and below.
 */
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Views
{
    public class SectionDivider : BoxView
    {
        public SectionDivider()
        {
            HeightRequest = 1;
            BackgroundColor = Styles.Instance.AppColours.GreyWeb.MultiplyAlpha(0.25);
            Margin = new Thickness(-20, 15);
        }
    }
}
