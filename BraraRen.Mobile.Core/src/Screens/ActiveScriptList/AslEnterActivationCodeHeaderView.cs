/*
 * Builds a fixed card of three small explanatory labels shown above the activation details entry.
 * Nothing is bound, so the text never changes after construction.
 */
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class AslEnterActivationCodeHeaderView : BaseContentView
{
    public AslEnterActivationCodeHeaderView(IStyles styles) : base(styles)
    {
        // The trailing Margin(0) zeroes the card's outer margin so it sits flush in this view, and
        // the stack places the labels 8 units apart.
        Content = new CardView(16)
        {
            Content = new StackLayout
            {
                Spacing = 8,

                Children =
                {
                    new Label
                    {
                        // Each label sets its own size of 12; the stack has no shared text style.
                        FontSize = 12,

                        Text = "Please ensure the details entered below match to those on file at your pharmacy. "
                    },

                    new Label
                    {
                        FontSize = 12,

                        Text = "If you're connecting on behalf of someone else, make sure you're authorised to access their My Script List."
                    },

                    new Label
                    {
                        FontSize = 12,

                        Text = "Your details will be checked against the My Script List registry upon tapping 'Connect'."
                    }
                }
            }
        }
        .Margin(0);
    }
}
