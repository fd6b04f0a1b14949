/*
 * A selectable card for one store option in an order store list. Its labels bind to an Item
 * property of the binding context for the store name, the distance and the availability messages.
 * The border binding uses the path "Selected", which resolves against the binding context rather
 * than this view's own Selected property. Accent marks a selected card; CardColour is used
 * otherwise.
 */
using System;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.StoreLookup.Views
{
    public class StoreLookupForOrderStoreOptionView : Frame
    {
        /// <summary>
        /// Labels take their colours when the constructor runs, while the border converter reads
        /// them each time it converts.
        /// </summary>
        public IAppColourSet Colours => Styles.Instance.AppColours;

        public bool Selected { get; set; }

        public StoreLookupForOrderStoreOptionView()
        {
            Padding = new Thickness(20, 10);

            // The name column stretches and the distance column sizes to its text; the second row
            // holds the availability messages.
            Content = new Grid
            {
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),
                ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Auto),
                ColumnSpacing = 10,

                Children = {
                    new Label { FontSize = 16, FontFamily = "Semibold" }
                        .Bind("Item.Display")
                        .Column(0),

                    new Label { FontSize = 16, TextColor = Colours.GreyWeb }
                        .Bind("Item.DistanceDisplay")
                        .Column(1),

                    new Label { FontSize = 14, TextColor = Colours.SELREFENRed, Text = "Online Shopping Unavailable", }
                        .Row(1).Column(0)
                        .Bind(IsVisibleProperty, "Item", convert: (StoreStubDTO item) => !item.OnlineShoppingAvailable),

                    new Label { FontSize = 14, TextColor = Colours.Accent, Text = "Click & Collect and Delivery Available", }
                        .Row(1).Column(0)
                        .Bind(IsVisibleProperty, "Item", convert: (StoreStubDTO item) => item.ClickCollectAndDeliveryAvailable),

                    new Label { FontSize = 14, TextColor = Colours.Accent, Text = "Click & Collect Available", }
                        .Row(1).Column(0)
                        .Bind(IsVisibleProperty, "Item", convert: (StoreStubDTO item) => item.DeliveryUnavailable),
                }
            };

            // ColumnSpan(2) sets an attached Grid property on this frame, which only takes effect
            // if a parent Grid hosts it.
            this
                .Bind(Frame.BorderColorProperty, nameof(Selected), BindingMode.OneWay, convert: (Boolean selected) => selected ? Colours.Accent : Colours.CardColour)
                .ColumnSpan(2)
                ;
        }

        /// <summary>
        /// Maps the same way as the border binding's converter: true gives Accent, false gives
        /// CardColour.
        /// </summary>
        private Color GetBorderColour(Boolean selected)
        {
            return selected ? Colours.Accent : Colours.CardColour;
        }
    }
}
