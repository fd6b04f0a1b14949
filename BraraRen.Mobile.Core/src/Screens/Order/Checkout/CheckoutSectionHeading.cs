/*
 * Provides a label preset for checkout section headings: semibold 16-point text in the primary app
 * colour with an 8-unit bottom margin; the text constructor chains here first, so styling comes
 * before the text.
 */
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutSectionHeading : Label
    {
        public CheckoutSectionHeading(string title) : this()
        {
            Text = title;
        }
        
        public CheckoutSectionHeading()
        {
            TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary;
            FontFamily = "Semibold";
            FontSize = 16;
            this.Margins(0, 0, 0, 8);
        }
    }
}
