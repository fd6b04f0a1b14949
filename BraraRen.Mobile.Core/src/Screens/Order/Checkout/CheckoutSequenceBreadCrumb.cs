/*
 * Builds one checkout step marker as a three-span formatted label: an icon-font glyph, a two-space
 * gap and the step name, all drawn in the accent colour.
 */
using System;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public partial class CheckoutSequenceBreadCrumb : Xamarin.Forms.Label
    {
        /// <summary>
        /// Read once by the static constructor, so every breadcrumb shares the accent colour the
        /// styles singleton held when this type was first used.
        /// </summary>
        private static readonly Color Colour;

        static CheckoutSequenceBreadCrumb()
        {
            Colour = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent;
        }

        public CheckoutSequenceBreadCrumb(string text)
        {
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        // SetStage in the breadcrumb view swaps this first span's font family
                        // between regular and solid, so this span must stay at index zero.
                        FontFamily = "fa6-regular",
                        Text = "circle",
                        TextColor = Colour
                    }, new Span
                    {
                        Text = "  ",
                        TextColor = Colour
                    }, new Span
                    {
                        Text = text,
                        TextColor = Colour,
                        FontFamily = "Regular",
                        FontSize = 14
                    }
                }
            };
            // These label-level values sit beside the spans; the step-name span sets its own font,
            // size and colour.
            FontSize = 12;
            TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Primary;
            this.CenterVertical();
            this.TextCenterVertical();
        }
    }
}
