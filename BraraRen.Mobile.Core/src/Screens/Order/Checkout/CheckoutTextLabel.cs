/*
 * Provides a label preset for checkout body text: regular 14-point text in the primary app colour
 * with a 4-unit bottom margin; the text constructor applies this styling first.
 */
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutTextLabel : Label
    {
        public CheckoutTextLabel(string title) : this()
        {
            Text = title;
        }
        
        public CheckoutTextLabel()
        {
            TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary;
            FontFamily = "Regular";
            FontSize = 14;
            this.Margins(0, 0, 0, 4);
        }
    }
}
