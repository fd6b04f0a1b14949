/*
 * Draws a bordered card for one delivery choice, bound to a context that exposes an Item holding
 * the option and a Selected flag. It shows the option's title and its price, "FREE" or
 * "Unavailable", plus a check icon. The border colour follows the selection, and the card fades to
 * half opacity when the option is unavailable.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class DeliveryOptionView: Frame
    {
        public DeliveryOptionView()
        {
            CornerRadius = 6;
            Padding = new Thickness(12,8);
            BackgroundColor = Styles.Instance.AppColours.CardColour;
            BorderColor = Styles.Instance.AppColours.GreyWeb;
            HasShadow = false;
            // Splits the width 80/20: title and price are on the left, and the check icon is
            // right-aligned in the narrow column.
            Content = new Grid
            {
                ColumnDefinitions = Columns.Define(
                    new GridLength(0.8, GridUnitType.Star), 
                    new GridLength(0.2, GridUnitType.Star)
                    ),
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),
                RowSpacing = 4,
                Children =
                {
                    new Label{FontSize = 14}
                        .Column(0).Row(0)
                        .Bind($"Item.{nameof(DeliveryOption.Title)}", BindingMode.OneWay),
                    new Label{FontSize = 14, FontFamily = "Semibold"}
                        .Column(0)
                        .Row(1)
                        .Bind(
                            "Item", 
                            BindingMode.OneWay, 
                            convert: (DeliveryOption x) => x is null || x.Available
                                ? x?.Price is not null and >0
                                    ? x.Price.Value.ToDollarCurrencyString()
                                    : "FREE"
                                : "Unavailable"),
                    new Label{
                            Opacity = 1, Text = "check-circle",
                            TextColor = Styles.Instance.AppColours.Accent,
                            FontFamily = "fa6-solid", FontSize = 15
                        }
                        .Column(1).Row(0)
                        .Right()
                        .Bind(OpacityProperty, "Selected", BindingMode.OneWay)
                }
            };
            // Once a context is bound, this replaces the grey border set above. An unselected card
            // gets its own background colour as the border, so only the selected card shows a
            // visible outline.
            this.Bind(
                BorderColorProperty, 
                "Selected", 
                BindingMode.OneWay,
                convert: (bool x) => x ? Styles.Instance.AppColours.Accent : Styles.Instance.AppColours.CardColour);
            // Available options render at full opacity and unavailable ones at 0.5, which dims the
            // whole card, including the icon.
            this.Bind(
                OpacityProperty,     
                $"Item.{nameof(DeliveryOption.Available)}",
                BindingMode.OneWay,
                convert: (bool x) => x ? 1.0 : 0.5);
        }
    }
}
