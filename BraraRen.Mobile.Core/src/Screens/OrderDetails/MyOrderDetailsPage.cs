/*
 * Displays one placed order. The constructor builds a single-cell grid holding an error label, a
 * spinner and a grouped item list, then wires two subscriptions. When the view model's Order
 * becomes non-null, its totals and addresses are written into labels created by SetContent, and
 * the list footer fades in. Separately, each change of the view model's State is passed to
 * OnState, which fades the spinner, error label and list in or out. SetContent must run before
 * SetBindings because the subscriptions use fields that only SetContent assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Reload;
using ReactiveUI;
using ShoppingApi.Shared.Enum;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static BraraRen.Mobile.Core.Extensions.Controls.Grid.GridRowExtensions;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Label = Xamarin.Forms.Label;
using Rower = BraraRen.Mobile.Core.Extensions.Controls.Grid.Rower;

namespace BraraRen.Mobile.Core.Screens.OrderDetails
{
    using BraraRen.Mobile.Core.Extensions;

    [ReloadParameter(nameof(MyOrderDetailsViewModel.StoreId), "")]
    [ReloadParameter(nameof(MyOrderDetailsViewModel.OrderId), "")]
    public class MyOrderDetailsPage : SelrefenDetailPage<MyOrderDetailsViewModel>
    {
        /// <summary>
        /// These view fields are filled by Assign(out ...) inside SetContent and stay null until it
        /// has run, so nothing may touch them earlier in the constructor.
        /// </summary>
        public ActivityIndicator ActivityIndicator;
        public Label ErrorLabel;
        public Label ScriptsPriceHeadingLabel;
        public Label ScriptsPriceValueLabel;
        public Label ItemsPriceHeadingLabel;
        public Label ItemsPriceValueLabel;
        public Label DeliveryPriceHeadingLabel;
        public Label DeliveryPriceValueLabel;
        public Label TotalPriceHeadingLabel;
        public Label TotalPriceValueLabel;
        public Label TBCExplanationHeadingLabel;
        public Label CollectionMethodSectionHeadingLabel;
        public Label StoreAddressLabel;
        public Label DeliveryToSectionHeadingLabel;
        public Label DeliveryToAddressLabel;
        private Label TopHeaderLabel;
        private CollectionView OrderCollectionView;
        private View OrderFooterView;
        /// <summary>
        /// Overrides the base page's inner background with white, while the outer grid built in
        /// SetContent uses the app background colour.
        /// </summary>
        public override Color InnerBackgroundColour => Color.White;

        public MyOrderDetailsPage(MyOrderDetailsViewModel viewModel, Style.IStyles styles) : base(viewModel, styles)
        {
            // The back button in the top header is hidden on this page.
            TopHeaderBackButtonView.IsVisible = false;
            // Holds the header label in a field so the Order subscription can later replace the
            // fixed title with one that carries the order number.
            TopHeaderContent = new Label() {Text = "Order Details", FontFamily = "Semibold", TextColor = Color.White}.TextCenter().Assign(out TopHeaderLabel);

            // Builds the layout first, because SetBindings subscribes to WhenAnyValue, which can
            // emit at once and would then write into labels that SetContent has not yet assigned.
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // WhereNotNull drops null orders, so a null Order leaves the labels showing the last
            // order rather than blanking them. ObserveOn uses the context captured here in the
            // constructor, so label writes run on the context the page was built on.
            ViewModel.WhenAnyValue(x => x.Order)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async x =>
                {
                    // All price strings, the scripts heading text and the TBC flag come from this
                    // one totals object, so the footer rows stay consistent with each other.
                    OrderTotalsInfo totalsInfo = x.GetOrderTotalsInfo();

                    // This flag chooses between the delivery and click-and-collect wording, picks
                    // ShipTo or BillTo as the second address, and decides whether the delivery
                    // price row is shown.
                    bool isDelivery = x.CollectionMethod == OrderConsignmentKind.Delivery;

                    // Each label is paired with its new text and passed as one batch to
                    // TransitionChangedLabels. The steps below run only after that awaited call
                    // has completed. For example, a collect order sets the headings "Click &
                    // Collect at" and "Billing Details" and shows the BillTo address.
                    await new(Label Label, string Value)[]
                    {
                        (CollectionMethodSectionHeadingLabel, isDelivery ? "Delivery from" : "Click & Collect at"),
                        (ScriptsPriceHeadingLabel, totalsInfo.ScriptsLabelDisplay),
                        (ScriptsPriceValueLabel, totalsInfo.ScriptsPriceDisplay),
                        (ItemsPriceValueLabel, totalsInfo.ItemsPriceDisplay),
                        (DeliveryPriceValueLabel, totalsInfo.DeliveryPriceDisplay),
                        (TotalPriceValueLabel, totalsInfo.TotalPriceDisplay),
                        (DeliveryToAddressLabel, isDelivery
                            ? x.ShipTo.ToAddressString(14).Trim()
                            : x.BillTo.ToAddressString(14).Trim()),
                        (DeliveryToSectionHeadingLabel, isDelivery ? "Delivery to" : "Billing Details"),
                        (TopHeaderLabel, $"Order Details #{x.OrderNumber}")
                    }.TransitionChangedLabels();

                    // The store address goes into FormattedText instead of Text, so it is set
                    // directly here and not through the label batch above.
                    StoreAddressLabel.FormattedText = x.Store.ToFormattedAddressString(14);

                    // Delivery heading and value are hidden together for non-delivery orders, so
                    // the total row follows the items row with no gap.
                    DeliveryPriceHeadingLabel.IsVisible = isDelivery;
                    DeliveryPriceValueLabel.IsVisible = isDelivery;
                    TBCExplanationHeadingLabel.IsVisible = totalsInfo.ShowTBCExplanation;
                    // The footer is created with Opacity 0, so totals stay hidden until the first
                    // non-null order has filled them, and then fade in over 250 ms.
                    OrderFooterView.FadeTo(1, 250);
                }).DisposeWith(ViewModel.Disposables);
            
            // Concat starts each state's fades only after the previous state's fades have finished.
            this.WhenAnyValue(x => x.ViewModel.State)
                .SelectInTurn(OnState, SynchronizationContext.Current)
                .Subscribe()
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Works out which views should be visible for a state, fades the others out, then fades
        /// the chosen ones in. It returns Task&lt;Unit&gt; so each state change can be awaited as
        /// one step of the sequence.
        /// </summary>
        public async Task<Unit> OnState(ScreenState state)
        {
            // Hash sets keep each view at most once, so no view gets two concurrent FadeTo calls.
            HashSet<View> fadeOuts = new HashSet<View>();
            HashSet<View> fadeIns = new HashSet<View>();

            // New is handled like Fetching, so the spinner shows before the first load has
            // started.
            if (state == ScreenState.Fetching || state == ScreenState.New)
            {
                fadeIns.Add(ActivityIndicator);
            }

            if (state == ScreenState.Error)
            {
                fadeIns.Add(ErrorLabel);
            }

            if (state == ScreenState.Success)
            {
                // OrderCollectionView is the only view that fades in here without appearing in the
                // fade-out list below.
                fadeIns.Add(OrderCollectionView);
            }

            // Only the spinner and error label are candidates for fading out; the collection view
            // is not in this list, so this method never fades it out once it is visible.
            View[] outs = new View[]
            {
                ActivityIndicator,
                ErrorLabel,
            };

            // A candidate is faded out only if the current state does not want it. For example, on
            // Error the fade-in set is {ErrorLabel}, so only ActivityIndicator is faded out. A
            // state matching none of the branches above fades both candidates out.
            foreach (View back in outs)
            {
                if (!fadeIns.Contains(back))
                    fadeOuts.Add(back);
            }


            // Fade-outs are awaited before fade-ins start, so the overlapping views in the single
            // grid cell are never half-visible together. A full change takes about 500 ms.
            await Task.WhenAll(fadeOuts.Select(x => x.FadeTo(0, 250)));
            await Task.WhenAll(fadeIns.Select(x => x.FadeTo(1, 250)));

            // The spinner is stopped only after the fades have finished, so it keeps spinning
            // while it fades out, and it restarts whenever a loading state fades it in.
            ActivityIndicator.IsRunning = fadeIns.Contains(ActivityIndicator);
            return Unit.Default;
        }

        /// <summary>
        /// Builds the whole view tree. The outer grid has one star row, so the error label, spinner
        /// and list overlap in the same cell, and OnState's opacity changes decide which one shows.
        /// </summary>
        private void SetContent()
        {
            // One Rower is used for both the list header and the footer. In the footer, each price
            // value takes rower.Curr() right after its heading took rower.Next(), which puts the
            // pair on one row with the value aligned right.
            var rower = new Rower();

            Content = new Grid()
            {
                RowSpacing = 0,
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowDefinitions = Rows.Define(Star),
                Children =
                {
                    new Label
                        {
                            // The error label starts transparent and appears only when OnState
                            // fades it in for the Error state.
                            Opacity = 0,
                            Text = "🥲\r\n\r\n Unable to load purchase history.\r\nPlease try again later.",
                            TextColor = Styles.AppColours.SELREFENRed,
                            FontSize = 14,
                        }.Center()
                        .Margin(20)
                        .TextCenter()
                        .Assign(out ErrorLabel),
                    new ActivityIndicator
                        {
                            IsRunning = true
                        }.Center()
                        .Assign(out ActivityIndicator),
                    new CollectionView()
                        {
                            Header = new StackLayout()
                            {
                                BackgroundColor = Color.White,
                                Padding = new Thickness(20, 10),
                                Children =
                                {
                                    new CheckoutSectionHeading()
                                        .Row(rower.Curr())
                                        .Assign(out CollectionMethodSectionHeadingLabel),
                                    new CheckoutTextLabel()
                                        .Row(rower.Next())
                                        .Margins(bottom: 20)
                                        .Assign(out StoreAddressLabel),
                                    new CheckoutSectionHeading()
                                        .Row(rower.Next())
                                        .Margins(bottom: 4)
                                        .Assign(out DeliveryToSectionHeadingLabel),
                                    new CheckoutTextLabel()
                                        .Row(rower.Next())
                                        .Margins(bottom: 20)
                                        .Assign(out DeliveryToAddressLabel),
                                }
                            },
                            IsGrouped = true,
                            ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                ItemSpacing = 1
                            },
                            GroupHeaderTemplate = new DataTemplate(() => new Label()
                            {
                                TextColor = Styles.AppColours.GreyBlue,
                                FontFamily = "Semibold"
                            }.FontSize(16).Paddings(20, 10, 20, 0).Margins(top: 8).Bind("Key", convert: (ValueTuple<CanonicalOrderItemKind, string> x) => x.Item2)),
                            ItemTemplate = new CartOrderItemDataTemplateSelector(readOnly: true),
                            Footer = new Grid()
                                {
                                    Opacity = 0,
                                    Padding = new Thickness(20, 10),
                                    RowSpacing = 0,
                                    BackgroundColor = Color.White,
                                    Children =
                                    {
                                        new BoxView()
                                        {
                                            // The negative margin cancels the footer's (20, 10)
                                            // padding, so this one-pixel-high divider spans the
                                            // full footer width along its top edge.
                                            BackgroundColor = Styles.AppColours.BackgroundColour
                                        }.Height(1).Margin(-20, -10).FillExpand().Top(),
                                        new CheckoutSectionHeading("Order Details")
                                            .Row(rower.Curr()),
                                        new CheckoutTextLabel("Scripts (inc. GST)")
                                            .Row(rower.Next())
                                            .Assign(out ScriptsPriceHeadingLabel),
                                        new CheckoutTextLabel("$TBC")
                                            .Right()
                                            .TextRight()
                                            .Row(rower.Curr())
                                            .Assign(out ScriptsPriceValueLabel),
                                        new CheckoutTextLabel("Items (inc. GST)")
                                            .Row(rower.Next())
                                            .Assign(out ItemsPriceHeadingLabel),
                                        new CheckoutTextLabel("$TBC")
                                            .Right()
                                            .TextRight()
                                            .Row(rower.Curr())
                                            .Assign(out ItemsPriceValueLabel),
                                        new CheckoutTextLabel("Delivery (inc. GST)")
                                            .Row(rower.Next())
                                            .Assign(out DeliveryPriceHeadingLabel),
                                        new CheckoutTextLabel("$TBC")
                                            .Right()
                                            .TextRight()
                                            .Row(rower.Curr())
                                            .Assign(out DeliveryPriceValueLabel),
                                        new CheckoutTextLabel("Total (inc. GST)")
                                            {
                                                FontFamily = "Semibold",
                                                FontSize = 16
                                            }
                                            .Row(rower.Next())
                                            .Assign(out TotalPriceHeadingLabel),
                                        new CheckoutTextLabel("$TBC")
                                            {
                                                FontFamily = "Semibold",
                                                FontSize = 16
                                            }
                                            .Right()
                                            .TextRight()
                                            .Row(rower.Curr())
                                            .Assign(out TotalPriceValueLabel),
                                        new CheckoutTextLabel("$TBC – The price will be confirmed once dispensed/fulfilled to ensure you get the full range of savings you are entitled to.").Margins(top: 10).Row(rower.Next()).Assign(out TBCExplanationHeadingLabel)
                                    }
                                }
                                .AutoStackRows()
                                .Assign(out OrderFooterView)
                        }
                        .Bind(ItemsView.ItemsSourceProperty, nameof(MyOrderDetailsViewModel.GroupedOrderItems))
                        .Assign(out OrderCollectionView),
                }
            };
        }
    }
}
