/*
 * Renders one purchase-history entry as a card with the order title, date and total, store name, a
 * coloured status badge and a receipt button. The constructor first builds the layout, which
 * assigns the label and button fields, and only then wires the bindings that write into them.
 * While the view is active, each non-null view model refreshes every control, and the subscription
 * is disposed on deactivation.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.More.OrderHistory.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory
{
    public class PurchaseHistoryCell : ReactiveContentView<CustomerPurchaseSummaryModel>
    {
        public PurchaseHistoryCell()
        {
            // Must run before SetBindings, because the subscription writes to the fields that
            // SetContent assigns through Assign.
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            this.WhenActivated(ds =>
            {
                // WhereNotNull keeps the handler from running without a model, and each new
                // non-null model re-runs it.
                this.WhenAnyValue(x => x.ViewModel)
                    .WhereNotNull()
                    .Subscribe(x =>
                    {
                        var (statusDescription, statusColour) = x.DescriptionForStatus();

                        // Any provider other than exactly Pickup, including null, is labelled as a
                        // delivery order.
                        var title = x.DeliveryProvider != "Pickup" ? "Delivery Order" : "Click & Collect Order";
                        TitleLabel.Text = $"{title} #{x.OrderNumber}";

                        // The purchase time is converted to local time and shown as day,
                        // abbreviated month and year. The bullet and total are added only when
                        // Total is greater than zero, so a null or zero total leaves just the
                        // date.
                        SubtitleLabel.Text = $"{x.PurchasedAt.ToLocalTime():dd MMM yyyy}{(x.Total > 0 ? $"  •  {x.Total?.ToDollarCurrencyString()}" : "")}";

                        // Removes that fixed prefix wherever it occurs in the store name, so only
                        // the rest of the name is shown.
                        StoreNameLabel.Text = x.StoreName.Replace("MelveNor Zalretor ", "");

                        StatusView.Text = statusDescription;
                        StatusView.Colour = statusColour;
                        // The receipt button is shown only for purchases whose kind is in_store.
                        DisclosureButton.IsVisible = x.PurchaseKind == "in_store";
                    })
                    .DisposeWith(ds);
            });
        }


        void SetContent()
        {
            Padding = 0;

            var grid = new GridCardView(20);
            grid.Content.Padding = 15;
            grid.Content.RowSpacing = 6;
            grid.Content.RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto);
            grid.Content.ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Auto);

            grid.Content.Children.Add(
                new Label { Text = "title", FontFamily = "Semibold", FontSize = 16 }.Assign(out TitleLabel).Row(0).Column(0));
            grid.Content.Children.Add(
                new Label { Text = "subtitle", FontSize = 14, TextColor = Styles.Instance.AppColours.GreyWeb }.Margins(0, 0, 0, 8).Assign(out SubtitleLabel).Row(1).Column(0));
            grid.Content.Children.Add(
                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label { Text = "store", FontFamily = "fa6-solid", FontSize = 12 }.CenterVertical(),
                        new Label { Text = "store name", FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation }.CenterVertical().Assign(out StoreNameLabel)
                    }

                }.Row(2).Column(0));
            grid.Content.Children.Add(
                new HighlightView { Text = "status", Colour = Styles.Instance.AppColours.Accent, TranslationY = 2 }
                    .Right().Bottom().Assign(out StatusView)
                    .Row(1, 2).Column(1));
            // The button spans rows 0 and 1 of the right column and is shifted right and up to sit
            // in the card's top-right corner beside the title.
            grid.Content.Children.Add(
                new Button { Text = "receipt", FontFamily = "fa6-regular", FontSize = 14,
                    BackgroundColor = Color.Transparent, TextColor = Styles.Instance.AppColours.GreyWeb,
                    TranslationX = 10, TranslationY = -8}
                    .Right().Top().Padding(0).Size(40,30).Assign(out DisclosureButton)
                    .Row(0, 2).Column(1));

            Content = grid.Margin(20, 8);
        }

        private Label TitleLabel;
        private Label SubtitleLabel;
        private Label StoreNameLabel;
        private Button DisclosureButton;
        private HighlightView StatusView;

    }
}
