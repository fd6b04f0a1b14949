/*
 * Shows one order's details: a grouped list of its items, the collection and address sections
 * above it, a price breakdown below it, and a Done button pinned to the bottom. The constructor
 * builds the whole view tree first and stores the labels that change in fields. Only then does it
 * subscribe to the view model's Order. Each non-null Order rewrites label texts through an
 * animated transition, chooses which price rows and notices are visible, and refreshes the header
 * title and status badge. The item list is fed separately, by binding ItemsSource to
 * GroupedOrderItems.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using BraraRen.Mobile.Core.Screens.PhotoScript.Views;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using ShoppingApi.Shared.Enum;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.LeftToRight.LabelExtensions;
using static Xamarin.CommunityToolkit.Markup.LeftToRight.ViewExtensions;

namespace BraraRen.Mobile.Core.Screens.Order.Details
{
    [ReloadParameter("OrderId", "ZQcAUz9ZUwc")]
    [ReloadParameter("StoreId", "CgeAlkt2ygE")]
    public class OrderDetailsPage : SelrefenDetailPage<OrderDetailsViewModel>
    {
        /// <summary>
        /// SetContent fills these labels through Assign(out ...), and the Order subscription writes
        /// to them, so they stay null until SetContent has run.
        /// </summary>
        public Label ScriptsPriceHeadingLabel;
        public Label ScriptsPriceValueLabel;
        public Label NdssPriceHeadingLabel;
        public Label NdssPriceValueLabel;
        public Label NdssAndScriptsHeadingLabel;
        public Label NdssAndScriptsPriceValueLabel;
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
        /// <summary>
        /// The field holds the ShadowView wrapper returned by InShadow, not the inner reminder
        /// view, so toggling its visibility also hides or shows the shadow.
        /// </summary>
        private ShadowView<BringPhysicalScriptReminderView> BringPhysicalScriptReminderView;
        
        public override Color InnerBackgroundColour => Color.White;
        protected override bool ExpectedPresentationIsTabbedHint => false;

        /// <summary>
        /// SetContent must run before SetBindings because the subscription dereferences the label
        /// fields, which only SetContent assigns.
        /// </summary>
        public OrderDetailsPage(OrderDetailsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The back button is hidden, so the page is left through the Done button bound to the
            // view model's DismissCommand.
            TopHeaderBackButtonView.IsVisible = false;
            SetContent();
            SetBindings();
        }
        
        private void SetBindings()
        {
            // WhereNotNull skips a null Order, leaving the constructor's placeholder texts such as
            // "$TBC" in place. SynchronizationContext.Current is read once, when SetBindings runs
            // during construction, so every update is posted back to the context that built the
            // page.
            ViewModel.WhenAnyValue(x => x.Order)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async x =>
                {
                    // Every price text and visibility flag below comes from this one totals
                    // object, so the rows and their values stay consistent within a single update.
                    var totalsInfo = x.GetOrderTotalsInfo();
                    // Only HomeDelivery counts as delivery; every other collection method is
                    // treated as click and collect.
                    var isDelivery = x.CollectionMethod == OrderConsignmentKind.HomeDelivery;

                    // Each tuple pairs a label with its new text. The transition is awaited, so
                    // the visibility, header and badge changes below happen only after it
                    // completes. Labels not listed here, such as ItemsPriceHeadingLabel, keep
                    // their constructor text.
                    await Extensions.LabelExtensions.TransitionChangedLabels(
                        (this.CollectionMethodSectionHeadingLabel, isDelivery ? "Delivery from" : "Click & Collect at"),
                        (this.ScriptsPriceHeadingLabel, totalsInfo.ScriptsLabelDisplay),
                        (this.ScriptsPriceValueLabel, totalsInfo.ScriptsPriceDisplay),
                        (this.NdssPriceHeadingLabel, totalsInfo.NdssLabelDisplay),
                        (this.NdssPriceValueLabel, totalsInfo.NdssPriceDisplay),
                        (this.NdssAndScriptsHeadingLabel, totalsInfo.NdssAndScriptLabelDisplay),
                        (this.NdssAndScriptsPriceValueLabel, totalsInfo.NdssAndScriptPriceDisplay),
                        (this.ItemsPriceValueLabel, totalsInfo.ItemsPriceDisplay),
                        (this.DeliveryPriceValueLabel, totalsInfo.DeliveryPriceDisplay),
                        (this.TotalPriceValueLabel, totalsInfo.TotalPriceDisplay),
                        (this.DeliveryToAddressLabel, isDelivery ? x.ShipTo.ToAddressString(14).Trim() : x.BillTo.ToAddressString(14).Trim()),
                        (this.DeliveryToSectionHeadingLabel, isDelivery ? "Delivery to" : "Billing Details")
                    );

                    this.ItemsPriceHeadingLabel.IsVisible = totalsInfo.AnyEcomItemsThatArentNdss;
                    this.ItemsPriceValueLabel.IsVisible = totalsInfo.AnyEcomItemsThatArentNdss;
                    // The combined row takes priority. For example, with ShowScripts, ShowNdss and
                    // ShowNdssAndScripts all true, only the NDSS & Scripts row shows; with
                    // ShowNdssAndScripts false, the scripts and NDSS rows follow their own flags.
                    this.ScriptsPriceHeadingLabel.IsVisible = totalsInfo.ShowScripts && !totalsInfo.ShowNdssAndScripts;
                    this.ScriptsPriceValueLabel.IsVisible = totalsInfo.ShowScripts && !totalsInfo.ShowNdssAndScripts;
                    this.NdssPriceHeadingLabel.IsVisible = totalsInfo.ShowNdss && !totalsInfo.ShowNdssAndScripts;
                    this.NdssPriceValueLabel.IsVisible = totalsInfo.ShowNdss && !totalsInfo.ShowNdssAndScripts;
                    this.NdssAndScriptsHeadingLabel.IsVisible = totalsInfo.ShowNdssAndScripts;
                    this.NdssAndScriptsPriceValueLabel.IsVisible = totalsInfo.ShowNdssAndScripts;
                    // The store address is set as formatted text directly, so unlike the labels
                    // above it changes without a transition.
                    this.StoreAddressLabel.FormattedText = x.Store.ToFormattedAddressString(14);

                    // The delivery price row appears only for home delivery orders.
                    this.DeliveryPriceHeadingLabel.IsVisible = isDelivery;
                    this.DeliveryPriceValueLabel.IsVisible = isDelivery;

                    // The TBC price note and the physical script reminder can show only for a new
                    // order; for any other order both are always hidden.
                    if (x.IsNewOrder)
                    {
                        TBCExplanationHeadingLabel.IsVisible = totalsInfo.ShowTBCExplanation;
                        // The reminder appears when at least one item resolves to the PhotoScript
                        // kind.
                        BringPhysicalScriptReminderView.IsVisible = x.OrderItems.Any(i => i.GetOrderItemKind() == OrderItemKind.PhotoScript);
                    }
                    else
                    {
                        TBCExplanationHeadingLabel.IsVisible = false;
                        BringPhysicalScriptReminderView.IsVisible = false;
                    }
                    
                    // The compact header title carries the order number, e.g. order number 1042
                    // gives "Order Details #1042".
                    SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, $"Order Details #{x.OrderNumber}");

                    // A new HighlightView is created for each emitted Order, replacing the
                    // previous status badge.
                    RightContentView = new HighlightView() { Colour = Color.White, Text = x.Status };
                })
                .DisposeWith(ViewModel.Disposables);
        }
        
        /// <summary>
        /// Builds the entire tree at once, and stores each label that later changes through
        /// Assign(out ...). In the list's group header template, the Key binding expects a
        /// ValueTuple&lt;CanonicalOrderItemKind, string&gt; and displays only its string part. The
        /// footer divider's margin of (-20, -10) cancels the footer's (20, 10) padding, so the line
        /// spans the full width at the top edge.
        /// </summary>
        void SetContent()
        {
            // One rower is shared by the header and footer children. In the footer, each heading
            // label takes Next() and the value label beside it takes Curr(), so each price value
            // sits on the same row as its heading.
            var rower = new Rower();
            // The two rows are Star then Auto: the scrolling list takes whatever height the Done
            // button in row 1 leaves free, so the button stays visible below the list.
            Content = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    new CollectionView
                    {
                        // Inside this StackLayout the Row() values have no layout effect, because
                        // only a Grid reads the row attached property. The children simply stack
                        // in declaration order.
                        Header = new StackLayout
                        {
                            BackgroundColor = Color.White,
                            Padding = new Thickness(20, 10),
                            Children =
                            {
                                new CheckoutSectionHeading("Click & Collect at").Row(rower.Curr()).Assign(out CollectionMethodSectionHeadingLabel),
                                new CheckoutTextLabel().Margins(bottom: 20).Row(rower.Next()).Assign(out StoreAddressLabel),
                                new CheckoutSectionHeading("Delivery to").Margins(bottom: 4).Row(rower.Next()).Assign(out DeliveryToSectionHeadingLabel),
                                new CheckoutTextLabel().Margins(bottom: 20).Row(rower.Next()).Assign(out DeliveryToAddressLabel),
                                new BringPhysicalScriptReminderView(false)
                                    .InShadow(out var v)
                                    .Row(rower.Next())
                                    .Margins(bottom: 4)
                                    .Assign(out BringPhysicalScriptReminderView)
                            }
                        },
                        IsGrouped = true,
                        ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 },
                        GroupHeaderTemplate = new DataTemplate(() => new Label
                            {
                                TextColor = Styles.AppColours.GreyBlue, 
                                FontFamily = "Semibold"
                            }
                            .FontSize(16)
                            .Paddings(left: 20, top: 10, right: 20)
                            .Margins(top: 8)
                            .Bind(path: "Key",
                                convert: (ValueTuple<CanonicalOrderItemKind, string> x) => x.Item2)),
                        ItemTemplate = new CartOrderItemDataTemplateSelector(true, false),
                        Footer = new Grid
                        {
                            Padding = new Thickness(20, 10),
                            RowSpacing = 0,
                            BackgroundColor = Color.White,
                            Children =
                            {
                                new BoxView { BackgroundColor = Styles.AppColours.BackgroundColour }
                                    .Height(1)
                                    .Margin(-20, -10)
                                    .FillExpand()
                                    .Top(),
                                new CheckoutSectionHeading("Order Details").Row(rower.Curr()),
                                new CheckoutTextLabel("Scripts (inc. GST)").Row(rower.Next()).Assign(out ScriptsPriceHeadingLabel),
                                new CheckoutTextLabel("$TBC").Right().TextRight().Row(rower.Curr()).Assign(out ScriptsPriceValueLabel),
                                new CheckoutTextLabel("NDSS (inc. GST)").Row(rower.Next()).Assign(out NdssPriceHeadingLabel),
                                new CheckoutTextLabel("$TBC").Right().TextRight().Row(rower.Curr()).Assign(out NdssPriceValueLabel),
                                new CheckoutTextLabel("NDSS & Scripts (inc. GST)").Row(rower.Next()).Assign(out NdssAndScriptsHeadingLabel),
                                new CheckoutTextLabel("$TBC").Right().TextRight().Row(rower.Curr()).Assign(out NdssAndScriptsPriceValueLabel),
                                new CheckoutTextLabel("Items (inc. GST)").Row(rower.Next()).Assign(out ItemsPriceHeadingLabel),
                                new CheckoutTextLabel("$TBC").Right().TextRight().Row(rower.Curr()).Assign(out ItemsPriceValueLabel),
                                new CheckoutTextLabel("Delivery (inc. GST)").Row(rower.Next()).Assign(out DeliveryPriceHeadingLabel),
                                new CheckoutTextLabel("$TBC").Right().TextRight().Row(rower.Curr()).Assign(out DeliveryPriceValueLabel),
                                new CheckoutTextLabel("Total (inc. GST)") { FontFamily = "Semibold", FontSize = 16 }.Row(rower.Next()).Assign(out TotalPriceHeadingLabel),
                                new CheckoutTextLabel("$TBC") { FontFamily = "Semibold", FontSize = 16 }.Right().TextRight().Row(rower.Curr()).Assign(out TotalPriceValueLabel),
                                new CheckoutTextLabel("$TBC – The price will be confirmed once dispensed/fulfilled to ensure you get the full range of savings you are entitled to.")
                                    .Margins(top: 10)
                                    .Row(rower.Next())
                                    .Assign(out TBCExplanationHeadingLabel)
                            }
                        }.AutoStackRows(),
                    }
                        .Bind(ItemsView.ItemsSourceProperty, path: "GroupedOrderItems"),
                    new ContentView
                    {
                        Padding = 0,
                        BackgroundColor = Color.White,
                        Content = new Button { Text = "Done", Command = ViewModel.DismissCommand }.Margins(20, 10, 20, -10)
                    }
                    .Row(1)
                }
            };
        }
    }
}
