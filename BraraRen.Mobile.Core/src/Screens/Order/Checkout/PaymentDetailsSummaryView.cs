/*
 * Builds a checkout summary row on the base frame view with blank title and subtitle texts and an
 * accent-coloured underlined link on its right, and keeps that link label in a public field that
 * the constructor fills while building it.
 */
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms.Shapes;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using BraraRen.Mobile.Core.Screens.Product.Views;
using Forms = Xamarin.Forms;
using BraraRen.Mobile.Core.Style;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
        /// <summary>
        /// Payment summary row whose right side holds an underlined "Set" link.
        /// </summary>
        public class PaymentDetailsSummaryView : CheckoutConfirmationOptionFrameView
        {
            /// <summary>
            /// The negative side margins of 5 make the row reach slightly past its container on
            /// both sides, and the top margin of 15 separates it from the content above.
            /// </summary>
            public PaymentDetailsSummaryView()
            {
                // set initial properties
                Margin = new Thickness(-5, 15, -5, 0d);
            
                Padding = new Forms.Thickness(0, 0);

                // Title and subtitle start blank and are filled in elsewhere.
                TitleLabel.Text = "";
                SubtitleLabel.Text = "";
            
                // Assign stores the new label in AddOrChangeLabel within this same expression, so
                // the field is set before the constructor returns.
                RightContentView.Content = (new Forms.Label
                {
                    Text = "Set",
                    FontSize = 14,
                    FontFamily = "Semibold", 
                    TextColor = Styles.Instance.AppColours.Accent,
                    TextDecorations = TextDecorations.Underline
                }).Assign(out AddOrChangeLabel);


            }

            /// <summary>
            /// Assigning a different label to this field later does not change which label
            /// RightContentView shows.
            /// </summary>
            public Forms.Label AddOrChangeLabel;
            
            
        }  
    
}
