/*
 * A collapsible order-totals panel with a header strip (headline total, item count, action button)
 * and a body of subtotal rows that opens upward above it. The constructor builds the Expander from
 * GetHeader and GetContent, which fill the public label fields through Assign(out ...), so those
 * builders must run before any subscription or handler that touches the fields. Each non-null
 * change to the view model's CurrentOrder goes through ThrottleToUI into SetOrderTotals, which
 * updates label texts, shows or hides rows and resizes the expander. Tapping the header, the body
 * or the optional background overlay collapses the panel.
 */
using System;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Services.Order;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Button = Xamarin.Forms.Button;
using ReactiveUI;
using ReactiveUI.XamForms;
using BraraRen.Mobile.Core.Screens.Scene.Models;

namespace BraraRen.Mobile.Core.Screens.Order.Views
{
    public class OrderTotalsView : ReactiveContentView<IHaveOrderService>
    {
        /// <summary>
        /// The label fields stay null until GetHeader and GetContent assign them during
        /// construction; SetOrderTotals writes to them on every order update.
        /// </summary>
        public Label HeadlineTotalLabel;
        public Label ItemCountLabel;
        public Label ItemsPriceHeadingLabel;
        public Label ItemsPriceLabel;
        public Label ScriptsPriceHeadingLabel;
        public Label ScriptsPriceLabel;
        public Label NdssPriceHeadingLabel;
        public Label NdssPriceLabel;
        public Label NdssAndScriptsHeadingLabel;
        public Label NdssAndScriptsPriceLabel;
        public Label DeliveryHeadingLabel;
        public Label DeliveryPriceLabel;
        public Label TotalPriceLabel;
        public Label TbcExplanationLabel;
        public Label DeliveryExplanationLabel;
        public Label ClickAndCollectExplanationLabel;

        /// <summary>
        /// The constructor assigns this property, and the collapse handlers and the IsExpanded
        /// subscription read it.
        /// </summary>
        public Expander Expander { get; set; }

        /// <summary>
        /// This label shows an icon-font glyph and works as a chevron: the IsExpanded subscription
        /// rotates it to 180 degrees when open and back to 0 when closed.
        /// </summary>
        private Label ExpandCollapseButton;

        public Button ActionButton;

        /// <summary>
        /// When true, SetOrderTotals restyles ActionButton on each update; when false, the button
        /// keeps its initial style.
        /// </summary>
        private readonly bool _autoStyleBasedOnItems;
        /// <summary>
        /// Gates the click-and-collect explanation. Even if the order info asks for it, the
        /// explanation only shows when this is true.
        /// </summary>
        private readonly bool _showCollectionExplanations;

        /// <summary>
        /// Returns a new, hidden, 25%-black overlay on each call. It is meant to be passed as
        /// expandedBackgroundView and placed behind the panel by the host page.
        /// </summary>
        public static View GetExpandedBackgroundView() =>
            new ContentView
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.25),
                IsVisible = false
            };

        public OrderTotalsView(
            bool autoStyleBasedOnItems = false,
            View expandedBackgroundView = null,
            bool showCollectionExplanations = false)
        {
            _autoStyleBasedOnItems = autoStyleBasedOnItems;
            _showCollectionExplanations = showCollectionExplanations;
            // Near-opaque white (alpha 0.975) so the panel reads as solid over the page content.
            BackgroundColor = Color.White.MultiplyAlpha(0.975f);
            // The Header and Content builders run inside this initializer, before Expander is
            // assigned. Their tap handlers only read Expander when a tap fires, so by then it is
            // set.
            Content = Expander = new Expander
            {
                AnimationEasing = Easing.CubicOut,
                Header = GetHeader(),
                Content = GetContent(),
                IsExpanded = false,
                Direction = ExpandDirection.Up
            };

            // Observes the whole ViewModel.OrderService.CurrentOrder chain. WhereNotNull drops
            // null orders, so the labels keep the last shown values when the order is cleared.
            this.WhenAnyValue(x => x.ViewModel.OrderService.CurrentOrder)
                .WhereNotNull()
                .ThrottleToUI(_ => TimeSpan.FromSeconds(0.05))
                .Subscribe(SetOrderTotals);

            // Runs once with the initial false value, then again on each toggle. The rotation
            // takes 200 ms with the same easing as the expander.
            this.WhenAnyValue(x => x.Expander.IsExpanded)
                .Subscribe(x =>
                {
                    ExpandCollapseButton.RotateTo(x ? 180 : 0, 200, Easing.CubicOut);
                });

            // The overlay is only wired up when the caller supplies one; otherwise expanding
            // changes nothing outside this view.
            if (expandedBackgroundView != null)
            {
                Expander
                    .WhenAnyValue(x => x.IsExpanded)
                    .Subscribe(async expanded =>
                    {
                        if (expanded)
                        {
                            // Setting opacity to 0 before making the view visible lets it fade in
                            // from transparent instead of appearing at full opacity for a frame.
                            expandedBackgroundView.Opacity = 0;
                            expandedBackgroundView.IsVisible = true;
                            await expandedBackgroundView.FadeTo(1, 250);
                        }
                        else
                        {
                            // Fading out before hiding keeps the overlay visible for the whole 250
                            // ms animation; hiding first would cut it off.
                            await expandedBackgroundView.FadeTo(0, 250);
                            expandedBackgroundView.IsVisible = false;
                        }
                    });

                // Tapping the dimmed area outside the panel collapses it.
                expandedBackgroundView
                    .TapGesture(gr => gr.Tapped += (_, _) => Expander.IsExpanded = false);
            }

            // ActionButton was assigned inside GetHeader during the Expander initializer above, so
            // this line must stay after it. Clicking collapses the panel in addition to running
            // the bound ContinueCommand.
            ActionButton.Clicked += (_, _) => Expander.IsExpanded = false;
        }

        /// <summary>
        /// Maps the order's totals info onto the labels. The text updates run first, then the
        /// visibility flags, then the expander is re-measured.
        /// </summary>
        private void SetOrderTotals(MobileOrder order)
        {
            var orderTotalsInfo = order
                .GetOrderTotalsInfo();

            // Combines the flag with the constructor option. For example, info true with option
            // false gives false, so the explanation stays hidden on screens that did not opt in.
            orderTotalsInfo.ShowClickAndCollectExplanation &= _showCollectionExplanations;

            // Each label is paired with its new text and the whole set goes to
            // TransitionChangedLabels. For the delivery heading, the conditional binds loosest:
            // when the fee may be waived the title gets an asterisk ("Delivery" becomes
            // "Delivery*"), otherwise the title is used with null falling back to "".
            new (Label label, string text)[]
            {
                (HeadlineTotalLabel, orderTotalsInfo.HeadlinePriceDisplay),
                (ItemsPriceLabel, orderTotalsInfo.ItemsPriceDisplay),
                (ScriptsPriceHeadingLabel, orderTotalsInfo.ScriptsLabelDisplay),
                (ScriptsPriceLabel, orderTotalsInfo.ScriptsPriceDisplay),
                (NdssPriceHeadingLabel, orderTotalsInfo.NdssLabelDisplay),
                (NdssPriceLabel, orderTotalsInfo.NdssPriceDisplay),
                (NdssAndScriptsHeadingLabel, orderTotalsInfo.NdssAndScriptLabelDisplay),
                (NdssAndScriptsPriceLabel, orderTotalsInfo.NdssAndScriptPriceDisplay),
                (DeliveryPriceLabel, orderTotalsInfo.DeliveryPriceDisplay),
                (TotalPriceLabel, orderTotalsInfo.TotalPriceDisplay),
                (ItemCountLabel, orderTotalsInfo.ItemCountDisplay),
                (TbcExplanationLabel, orderTotalsInfo.TBCExplanation),
                (DeliveryExplanationLabel, orderTotalsInfo.DeliveryFeeExplanation),
                (DeliveryHeadingLabel, orderTotalsInfo.DeliveryFeeMayBeWaived ? orderTotalsInfo.DeliveryTitle + "*" : orderTotalsInfo.DeliveryTitle ?? ""),
                (ClickAndCollectExplanationLabel, orderTotalsInfo.ClickAndCollectExplanation)
            }
            .TransitionChangedLabels();

            // The items subtotal row only shows when there are ecommerce items that are not NDSS.
            ItemsPriceHeadingLabel.IsVisible = orderTotalsInfo.AnyEcomItemsThatArentNdss;
            ItemsPriceLabel.IsVisible = orderTotalsInfo.AnyEcomItemsThatArentNdss;
            // The combined NDSS & Scripts row replaces the separate rows. When ShowNdssAndScripts
            // is true, the scripts and NDSS rows are hidden even if their own flags are true, so
            // the two never show together.
            ScriptsPriceHeadingLabel.IsVisible = orderTotalsInfo.ShowScripts && !orderTotalsInfo.ShowNdssAndScripts;
            ScriptsPriceLabel.IsVisible = orderTotalsInfo.ShowScripts && !orderTotalsInfo.ShowNdssAndScripts;
            NdssPriceHeadingLabel.IsVisible = orderTotalsInfo.ShowNdss && !orderTotalsInfo.ShowNdssAndScripts;
            NdssPriceLabel.IsVisible = orderTotalsInfo.ShowNdss && !orderTotalsInfo.ShowNdssAndScripts;
            NdssAndScriptsHeadingLabel.IsVisible = orderTotalsInfo.ShowNdssAndScripts;
            NdssAndScriptsPriceLabel.IsVisible = orderTotalsInfo.ShowNdssAndScripts;
            
            if (_autoStyleBasedOnItems)
            {
                // Primary style when the order has any ecommerce items or medications, Secondary
                // otherwise, for example an empty order.
                ActionButton.SetStyle(orderTotalsInfo.AnyEcomItems || orderTotalsInfo.AnyMeds
                    ? SelrefenButtonStyle.Primary
                    : SelrefenButtonStyle.Secondary);
            }
            
            // The explanation rows have fixed heights, so hiding them is what collapses their
            // space.
            TbcExplanationLabel.IsVisible = orderTotalsInfo.ShowTBCExplanation;
            DeliveryHeadingLabel.IsVisible = orderTotalsInfo.ShowDeliveryFee;
            DeliveryPriceLabel.IsVisible = orderTotalsInfo.ShowDeliveryFee;
            DeliveryExplanationLabel.IsVisible = orderTotalsInfo.ShowDeliveryFeeExplanation;
            ClickAndCollectExplanationLabel.IsVisible = orderTotalsInfo.ShowClickAndCollectExplanation;
            
            // Rows were just shown or hidden, which changes the content height; this makes the
            // expander re-measure so the expanded panel matches the visible rows.
            Expander.ForceUpdateSize();
        }

        /// <summary>
        /// Two-column grid: headings fill the star column and prices sit right-aligned in the auto
        /// column. Items uses row 0 directly. Each later heading takes rower.Next() and its price
        /// rower.Curr(), pairing them by call order, so a new row needs a Next/Curr pair in the
        /// right place. The Total heading gets no field and always stays visible.
        /// </summary>
        private Grid GetContent()
        {
            var rower = new Rower();
            // Vertical gap under each row, applied as a bottom margin.
            var topMargin = 8;

            // The placeholder texts ("$0.00", "TBC", "$TBC") show until the first SetOrderTotals
            // replaces them. The three explanation labels span both columns via Column(0, 2).
            return new Grid
                {
                    Padding = new Thickness(20, 8, 20, 0),
                    RowSpacing = 0,
                    ColumnDefinitions = Columns.Define(Star, GridLength.Auto),
                    Children =
                    {
                        SubtotalHeading("Items (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(0)
                            .Assign(out ItemsPriceHeadingLabel),
                        PriceHeading("$0.00")
                            .Margins(bottom: topMargin)
                            .Row(0)
                            .Assign(out ItemsPriceLabel),
                        SubtotalHeading("Scripts (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(rower.Next())
                            .Assign(out ScriptsPriceHeadingLabel),
                        PriceHeading("TBC")
                            .Margins(bottom: topMargin)
                            .Row(rower.Curr())
                            .Assign(out ScriptsPriceLabel),
                        SubtotalHeading("NDSS (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(rower.Next())
                            .Assign(out NdssPriceHeadingLabel),
                        PriceHeading("TBC")
                            .Margins(bottom: topMargin)
                            .Row(rower.Curr())
                            .Assign(out NdssPriceLabel),
                        SubtotalHeading("NDSS & Scripts (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(rower.Next())
                            .Assign(out NdssAndScriptsHeadingLabel),
                        PriceHeading("TBC")
                            .Margins(bottom: topMargin)
                            .Row(rower.Curr())
                            .Assign(out NdssAndScriptsPriceLabel),
                        SubtotalHeading("Delivery* (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(rower.Next())
                            .Assign(out DeliveryHeadingLabel),
                        PriceHeading("$TBC")
                            .Margins(bottom: topMargin)
                            .Row(rower.Curr())
                            .Assign(out DeliveryPriceLabel),
                        SubtotalHeading("Total (inc. GST)")
                            .Margins(bottom: topMargin)
                            .Row(rower.Next()),
                        PriceHeading("$TBC")
                            .Margins(bottom: topMargin)
                            .Row(rower.Curr())
                            .Assign(out TotalPriceLabel),
                        new Label
                            {
                                CharacterSpacing = 0,
                                FontSize = 12,
                                TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue,
                            }
                            .Height(35)
                            .Margins(bottom: topMargin)
                            .Assign(out TbcExplanationLabel)
                            .Row(rower.Next()).Column(0, 2),
                        new Label
                            {
                                CharacterSpacing = 0,
                                FontSize = 12,
                                TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue,
                            }
                            .Height(50)
                            .Margins(bottom: 2)
                            .Assign(out DeliveryExplanationLabel)
                            .Row(rower.Next()).Column(0, 2),
                        new Label
                        {
                            CharacterSpacing = 0,
                            FontSize = 12,
                            TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue,
                        }
                        .Height(50)
                        .Margins(bottom: 2)
                        .Assign(out ClickAndCollectExplanationLabel)
                        .Row(rower.Next())
                        .Column(0, 2)
                    }
                }
                .AutoStackRows()
                .TapGesture(gr => 
                    gr.Tapped += (_, _) => Expander.IsExpanded = false);
        }

        /// <summary>
        /// Left-column heading; it sets no column, so it stays in column 0.
        /// </summary>
        private Label SubtotalHeading(string text) =>
            new Label
            {
                Text = text,
                FontSize = 14,
                FontFamily = "Semibold"
            };

        /// <summary>
        /// Same font as SubtotalHeading, but right-aligned and placed in column 1 so prices line up
        /// at the right edge.
        /// </summary>
        private Label PriceHeading(string text) =>
            new Label
                {
                    Text = text,
                    FontSize = 14,
                    FontFamily = "Semibold"
                }
                .Right()
                .Column(1);

        /// <summary>
        /// Two auto rows by three columns. Row 0 holds a full-width top divider and the chevron
        /// icon; row 1 holds the total text stack in column 1 and the action button filling the
        /// star column 2.
        /// </summary>
        private Grid GetHeader() =>
            new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Auto, Auto),
                ColumnDefinitions = Columns.Define(Auto, Auto, Star),
                Children =
                {
                    new BoxView
                        {
                            // A 1-unit line in the app background colour along the top edge
                            // separates the panel from the content above.
                            BackgroundColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.BackgroundColour
                        }
                        .Height(1)
                        .Top()
                        .Row(0)
                        .Column(0, 3),
                    new Label
                    {
                        Text = "\uF139",
                        FontFamily = "fa6-solid"
                    }
                    .Left()
                    .CenterVertical()
                    .TextCenterVertical()
                    .Margins(left: 20)
                    .Assign(out ExpandCollapseButton)
                    .Column(1)
                    .Row(0),
                    new StackLayout
                        {
                            Spacing = 0,
                            Children =
                            {
                                new Label
                                {
                                    // Fixed caption. The headline total and item count below it
                                    // start empty and are filled by SetOrderTotals.
                                    Text = "Total (Inc. GST)",
                                    FontSize = 12
                                },
                                new Label
                                    {
                                        Text = "",
                                        FontSize = 14,
                                        FontFamily = "Semibold"
                                    }
                                    .Assign(out HeadlineTotalLabel),
                                new Label
                                    {
                                        Text = "",
                                        FontSize = 10,
                                        TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue,
                                    }
                                    .Assign(out ItemCountLabel),
                            }
                        }
                        .Margins(8, 20, 8, 10)
                        .Column(1)
                        .Row(1),
                    new Button
                        {
                            Text = "Checkout",
                        }
                        .Margins(20, 20, 20, 8)
                        .BindCommand("ContinueCommand", parameterPath: null)
                        .Assign(out ActionButton)
                        .Column(2)
                        .Row(1)
                }
            }
            .TapGesture(gr => 
                gr.Tapped += (_, _) => Expander.IsExpanded = false);
    }
}
