/*
 * Builds the checkout payment step in code and keeps it in step with the view model. The page has
 * a scrolling area with the payment choice (a saved-card list with an add-card form, or paying in
 * store), the rewards number option, points redemption, addresses, a price breakdown and the terms
 * text, plus a fixed "Place Order" button wired to ViewModel.ContinueCommand. The constructor
 * first builds the layout with GetContent, which fills the label and view fields through
 * Assign(out ...). It then calls SetBindings, whose subscriptions write to those fields. Each new
 * Order value rewrites address and price text and row visibility, and CanContinue switches the
 * button style.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using ReactiveUI;
using ReactiveUI.XamForms;
using BraraRen.DTO.Payment;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.More.Payment;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    /// <summary>
    /// Checkout page for the payment stage; the order, rewards and payment state it shows all come
    /// from CheckoutPaymentViewModel.
    /// </summary>
    public class CheckoutPaymentPage : CheckoutSequencePage<CheckoutPaymentViewModel>
    {
        /// <summary>
        /// The label fields below stay null until GetContent assigns them. After that, the Order
        /// subscription in SetBindings rewrites their text or visibility on every Order change.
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
        public Label TBCExplanationLabel;
        public Label DeliveryPriceExplanationLabel;
        public Label CollectionMethodSectionHeadingLabel;
        public Label StoreAddressLabel;
        public Label DeliveryToSectionHeadingLabel;
        public Label DeliveryToAddressLabel;
        public Label BillToSectionHeadingLabel;
        public Label BillToAddressLabel;
        public Label EditRewardsNumberLabel;
        public CheckoutConfirmationOptionFrameView RewardsCheckoutConfirmationOptionFrameView;
        public ContentView PaymentChoicesView;
        /// <summary>
        /// Only its style changes with CanContinue; its command is always
        /// ViewModel.ContinueCommand, so disabling here is visual.
        /// </summary>
        private Button ContinueButton;
        /// <summary>
        /// Target of ScrollToAsync when a card entry gains focus.
        /// </summary>
        private ScrollView MainScrollView;
        /// <summary>
        /// Assigned inside the "Pay Online" content factory, so it is null until that factory has
        /// run; the Order subscription checks for null before using it.
        /// </summary>
        private View CreditCardsView;
        /// <summary>
        /// Assigned in the same factory as CreditCardsView and used as the scroll destination in
        /// OnCreditCardEntryFocused.
        /// </summary>
        private EditCreditCardView EditCreditCardView;

        /// <summary>
        /// Fixed to Payment for this page, whatever the order holds.
        /// </summary>
        public override CheckoutStage Stage
        {
            get { return CheckoutStage.Payment; }
        }

        /// <summary>
        /// Building the content must come before SetBindings, because the subscriptions set up
        /// there read the fields that GetContent fills.
        /// </summary>
        public CheckoutPaymentPage(CheckoutPaymentViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // One Rower is shared across the whole scroll grid, so every r.Next()/r.Curr() call in
            // GetContent draws from the same row sequence.
            var r = new Rower();

            // Assigns the eagerly built fields (labels, the rewards option, MainScrollView,
            // ContinueButton). Only the card views wait for their choice's factory.
            Content = GetContent(r);

            // Must run after Content is set; otherwise the first Order emission would write to
            // null label fields.
            SetBindings();
        }

        /// <summary>
        /// Sets up two subscriptions, one for Order and one for CanContinue. Both are tied to
        /// ViewModel.Disposables and both hop to the constructor's synchronization context before
        /// touching views.
        /// </summary>
        private void SetBindings()
        {
            // Re-runs the whole refresh every time Order (or its payment method) changes to a
            // non-null value. ObserveOn uses the context captured in the constructor, so the label
            // and visibility writes below run on that context. The null-forgiving operator assumes the page is built
            // where a SynchronizationContext exists. The subscription ends when
            // ViewModel.Disposables is disposed, not when the page goes away.
            ViewModel
                .WhenAnyValue(x => x.Order, x => x.Order.PaymentMethod, (order, _) => order)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(async x =>
                {
                    // Every price string and show/hide flag used below comes from this one call. A
                    // refresh therefore always uses a consistent set of totals for the same order
                    // snapshot.
                    OrderTotalsInfo totalsInfo = x.GetOrderTotalsInfo();

                    // Each pair gives a label and its new text. The subscriber is an async lambda,
                    // which Rx does not await, so a newer Order can start another run while this
                    // one waits. The visibility writes below only happen after this call
                    // completes. The heading reads "Delivery from" only for Delivery orders, and
                    // "Click & Collect at" otherwise. The bill-to line uses ShipTo only when the
                    // order is Delivery and MyDeliveryAddressIsAlsoMyBillingAddress is true; a
                    // Collect order always shows BillTo.
                    await BraraRen.Mobile.Core.Extensions.LabelExtensions.TransitionChangedLabels(
                        (CollectionMethodSectionHeadingLabel, x.CollectionMethod == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery ? "Delivery from" : "Click & Collect at"),
                        
                        (ScriptsPriceHeadingLabel, totalsInfo.ScriptsLabelDisplay),
                        (ScriptsPriceValueLabel, totalsInfo.ScriptsPriceDisplay),
                        (NdssPriceHeadingLabel, totalsInfo.NdssLabelDisplay),
                        (NdssPriceValueLabel, totalsInfo.NdssPriceDisplay),
                        (NdssAndScriptsHeadingLabel, totalsInfo.NdssAndScriptLabelDisplay),
                        (NdssAndScriptsPriceValueLabel, totalsInfo.NdssAndScriptPriceDisplay),
                        (ItemsPriceValueLabel, totalsInfo.ItemsPriceDisplay),
                        (DeliveryPriceValueLabel, totalsInfo.DeliveryPriceDisplay),
                        (TotalPriceValueLabel, totalsInfo.TotalPriceDisplay),

                        (DeliveryToAddressLabel, x.ShipTo.ToAddressString()),

                        (BillToAddressLabel, (x.CollectionMethod == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery && x.MyDeliveryAddressIsAlsoMyBillingAddress ? x.ShipTo : x.BillTo).ToAddressString())
                    );

                    // The items rows appear only when the order has e-commerce items outside NDSS,
                    // whatever the scripts/NDSS flags say.
                    ItemsPriceHeadingLabel.IsVisible = totalsInfo.AnyEcomItemsThatArentNdss;
                    ItemsPriceValueLabel.IsVisible = totalsInfo.AnyEcomItemsThatArentNdss;
                    // The separate scripts and NDSS rows give way to the combined row. With
                    // ShowScripts = true, ShowNdss = true and ShowNdssAndScripts = false, both
                    // separate rows show. Set ShowNdssAndScripts = true and only the combined row
                    // shows.
                    ScriptsPriceHeadingLabel.IsVisible = totalsInfo.ShowScripts && !totalsInfo.ShowNdssAndScripts;
                    ScriptsPriceValueLabel.IsVisible = totalsInfo.ShowScripts && !totalsInfo.ShowNdssAndScripts;
                    NdssPriceHeadingLabel.IsVisible = totalsInfo.ShowNdss && !totalsInfo.ShowNdssAndScripts;
                    NdssPriceValueLabel.IsVisible = totalsInfo.ShowNdss && !totalsInfo.ShowNdssAndScripts;
                    // The combined row depends only on its own flag, so it can show even when
                    // ShowScripts or ShowNdss is false.
                    NdssAndScriptsHeadingLabel.IsVisible = totalsInfo.ShowNdssAndScripts;
                    NdssAndScriptsPriceValueLabel.IsVisible = totalsInfo.ShowNdssAndScripts;

                    // Set directly as FormattedText rather than through the transition call above,
                    // so the store address changes without that label transition.
                    StoreAddressLabel.FormattedText = x.Store.ToFormattedAddressString();

                    // True only for the Delivery consignment kind; every other kind is treated as
                    // collection for the rows below.
                    bool collectionCollectDelivery = x.CollectionMethod == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery;

                    // The delivery-to address, its heading and the delivery price row all hide
                    // together for non-Delivery orders. Their text was still updated above.
                    DeliveryToAddressLabel.IsVisible = collectionCollectDelivery;
                    DeliveryToSectionHeadingLabel.IsVisible = collectionCollectDelivery;
                    DeliveryPriceHeadingLabel.IsVisible = collectionCollectDelivery;
                    DeliveryPriceValueLabel.IsVisible = collectionCollectDelivery;
                    
                    // Shown purely from the totals flag; the explanation text itself is fixed in
                    // GetContent.
                    TBCExplanationLabel.IsVisible = totalsInfo.ShowTBCExplanation;

                    // The text is replaced on every refresh even when the flag on the next line
                    // hides it.
                    DeliveryPriceExplanationLabel.Text = totalsInfo.DeliveryFeeExplanation;
                    DeliveryPriceExplanationLabel.IsVisible = totalsInfo.ShowDeliveryFeeExplanation;

                    // Orders that cannot be paid offline get the card view forced in, once the
                    // "Pay Online" choice has built it (the payment method update re-runs this).
                    // Nothing here switches back, so a later compatible order keeps whatever
                    // content is showing.
                    if (!CheckoutPaymentViewModel.OrderIsCompatibleWithOfflinePayment(x) && CreditCardsView != null)
                    {
                        PaymentChoicesView.Content = CreditCardsView;
                    }

                    // Read once per Order emission, not observed, so a change to IsVerifiedMember
                    // alone does not refresh the rewards row. A verified member gets the Edit link
                    // hidden and the rewards option disabled, so taps cannot change the number.
                    bool isVerifiedMember = ViewModel.IsVerifiedMember;

                    EditRewardsNumberLabel.IsVisible = !isVerifiedMember;
                    RewardsCheckoutConfirmationOptionFrameView.IsEnabled = !isVerifiedMember;
                })
                .DisposeWith(ViewModel.Disposables);

            // WhenAnyValue emits the current value on subscription, so the button gets its correct
            // style as soon as bindings are set, before any change.
            ViewModel
                .WhenAnyValue(x => x.CanContinue)
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(x =>
                {
                    // True gives the primary style and false the disabled one. For example,
                    // CanContinue going false after a payment method is cleared greys the button
                    // out at once.
                    ContinueButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled);
                })
                .DisposeWith(ViewModel.Disposables);
        }

        /// <summary>
        /// Attached only on non-Android platforms, to each of the four card entry fields. It brings
        /// the add-card form to the top of the visible scroll area.
        /// </summary>
        private void OnCreditCardEntryFocused(object sender, FocusEventArgs e)
        {
            // The returned task is not awaited, so the focus event completes before the scroll
            // animation ends.
            MainScrollView.ScrollToAsync(EditCreditCardView, ScrollToPosition.Start, true);
        }

        /// <summary>
        /// Returns a two-row grid: the scrolling content fills the star row and the "Place Order"
        /// button sits in the auto-height summary row. Inside the scroll grid, the rewards option
        /// shows "No Rewards Number" when RewardsNumber is null or whitespace. The redemption block
        /// shows only while CanBurnLoyaltyPoints is true, and its estimate span is empty when
        /// EstimatedRedemptionDollarAmount is null. Each price heading takes r.Next() and its
        /// right-aligned value takes r.Curr(), which pairs them on the row the Rower reports.
        /// </summary>
        private Grid GetContent(Rower r)
        {
            // Both rows use the CheckoutUpsellGridRow indices for placement, so children refer to
            // rows by those names rather than by number.
            var grid = new Grid
            {
                RowSpacing = 0,

                RowDefinitions = Rows.Define(
                    (CheckoutUpsellGridRow.Content, GridLength.Star),
                    (CheckoutUpsellGridRow.Summary, GridLength.Auto)
                ),

                BackgroundColor = Styles.AppColours.BackgroundColour,

                Children =
                {
                    new ScrollView
                    {
                        // White scroll area over the grid's background colour. Its inner grid gets
                        // 20 padding on each side and 100 at the bottom only on non-Android while
                        // a card is being added. This gives the scroll view room to lift the card
                        // form. Picking a payment choice calls TrySetPaymentMethod with the choice
                        // key cast to string. The "Pay in store" choice receives an observable
                        // that is true only when CollectionMethod is Collect.
                        BackgroundColor = Color.White,

                        Content = new Grid
                        {
                            RowSpacing = 0,

                            Children =
                            {
                                new Grid
                                {
                                    // The -20 margins on left, top and right cancel the inner
                                    // grid's 20 padding, so the "Payment Method" band and its
                                    // divider reach the edges.
                                    Margin = new Thickness(-20.0, -20.0, -20.0, 0.0),
                                    BackgroundColor = Styles.AppColours.BackgroundColour,

                                    Children =
                                    {
                                        new SectionDivider().Margins(0.0).Top(),
                                        new Label
                                        {
                                            Padding = new Thickness(20.0, 20.0, 20.0, 6.0),
                                            Text = "Payment Method",
                                            TextColor = Styles.AppColours.GreyBlue,
                                            FontAttributes = FontAttributes.Bold,
                                            FontSize = 16,
                                            VerticalOptions = LayoutOptions.End
                                        }
                                    }
                                }.Row(r.Curr()),

                                new ChoicesWithContentView(
                                    ViewModel.Disposables,
                                    ViewModel.WhenAnyValue(x => x.Order.PaymentMethod),
                                    x => ViewModel.TrySetPaymentMethod((string)x),
                                    new ChoiceWithContent("Pay Online", "credit_card", () => new Grid
                                    {
                                        RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),

                                        Children =
                                        {
                                            new BindableStackLayout
                                            {
                                                // Built once per entry of the bound PaymentMethods
                                                // list; each converter treats its binding context as
                                                // a Selectable of CustomerPaymentMethodDTO. The
                                                // placeholder texts are replaced by the OneWay
                                                // converters once the item context applies. The
                                                // brand glyph becomes "cc-" plus the lower-cased
                                                // issuer in the fa6-brands font, and is null when no
                                                // issuer is found. "PRIMARY" shows only when the
                                                // item's Primary is true.
                                                ItemsTemplate = new DataTemplate(() => new Grid
                                                {
                                                    Padding = new Thickness(0, 8),

                                                    RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),
                                                    ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Star),

                                                    ColumnSpacing = 15,
                                                    RowSpacing = 6,

                                                    Children =
                                                    {
                                                        new Frame
                                                        {
                                                            // A 22 by 22 frame with corner radius 11 draws a
                                                            // circle. Its background is Accent when Selected is
                                                            // true and TextOnPrimaryColour otherwise. The check
                                                            // glyph uses TextOnPrimaryColour, so it blends into
                                                            // the unselected background and is visible only when
                                                            // selected.
                                                            HeightRequest = 22,
                                                            WidthRequest = 22,

                                                            CornerRadius = 11,
                                                            BorderColor = Styles.AppColours.Accent,

                                                            Content = new Label
                                                            {
                                                                Text = "check",
                                                                TextColor = Styles.AppColours.TextOnPrimaryColour,
                                                                FontFamily = "fa6-regular",
                                                                FontSize = 14,
                                                                VerticalOptions = LayoutOptions.Center,
                                                                HorizontalOptions = LayoutOptions.Center
                                                            }
                                                        }.Bind
                                                        (
                                                            VisualElement.BackgroundColorProperty,
                                                            convert: (bool selected) => selected ? Styles.AppColours.Accent : Styles.AppColours.TextOnPrimaryColour,
                                                            path: "Selected"
                                                        ),

                                                        new Label
                                                        {
                                                            Text = "cc-visa",
                                                            FontFamily = "fa6-brands",
                                                            TextColor = Styles.AppColours.Primary,
                                                            FontSize = 24,
                                                            TranslationY = 2
                                                        }
                                                            .Bind(
                                                                Label.TextProperty,
                                                                convert: (Selectable<CustomerPaymentMethodDTO> pm) => pm?.Item?.Data?.CardNumber.CardIssuer()?.ToLower() is var issuer && issuer == null ? null : $"cc-{issuer}",
                                                                path: ".",
                                                                mode: BindingMode.OneWay
                                                            )
                                                            .Height(20)
                                                            .Width(30)
                                                            .Top()
                                                            .Right()
                                                            .Row(0).Column(1),

                                                        new Label()
                                                        {
                                                            Text = "Visa 1234",
                                                            FontSize = 16
                                                        }
                                                        .Bind(
                                                            Label.TextProperty,
                                                            convert: (Selectable<CustomerPaymentMethodDTO> pm) => pm?.Item?.CardNumberDisplay(),
                                                            path: ".",
                                                            mode: BindingMode.OneWay
                                                        )
                                                        .Bottom()
                                                        .Left()
                                                        .Top()
                                                        .Row(0).Column(1),

                                                        new Label()
                                                        {
                                                            Text = ""
                                                        }
                                                        .Bind(
                                                            Label.TextProperty,
                                                            convert: (Selectable<CustomerPaymentMethodDTO> pm) => pm?.Item?.Data?.CardHolder,
                                                            path: ".",
                                                            mode: BindingMode.OneWay
                                                        )
                                                        .FontSize(16)
                                                        .CenterVertical()
                                                        .Left()
                                                        .Row(1).Column(1),

                                                        new Label()
                                                        {
                                                            Text = "1/24"
                                                        }
                                                        .Bind(
                                                            Label.TextProperty,
                                                            convert: (Selectable<CustomerPaymentMethodDTO> pm) => pm?.Item?.ExpiryDisplay(),
                                                            path: ".",
                                                            mode: BindingMode.OneWay
                                                        )
                                                        .FontSize(16)
                                                        .CenterVertical()
                                                        .Left()
                                                        .Row(2).Column(1),

                                                        new Label
                                                        {
                                                            Text = "PRIMARY",
                                                            TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent,
                                                            FontSize = 14,
                                                            FontFamily = "Semibold"
                                                        }
                                                        .Bind(
                                                            Label.IsVisibleProperty,
                                                            convert: (Selectable<CustomerPaymentMethodDTO> pm) => pm?.Item?.Primary ?? false,
                                                            path: ".",
                                                            mode: BindingMode.OneWay
                                                        )
                                                        .Bottom()
                                                        .Right()
                                                        .Row(2).Column(1),

                                                        new SectionDivider()
                                                            .Row(2)
                                                            .ColumnSpan(2)
                                                            .Bottom()
                                                            .Margins(-20.0, 0, -20.0, -8.0)
                                                    }
                                                }.BindTapGesture("SetCreditCardCommand", BindingContext, "Item"))
                                            }.Bind(BindableLayout.ItemsSourceProperty, "PaymentMethods"),

                                            new EditCreditCardView(ViewModel.EditCreditCardViewModel, Styles)
                                                .Row(1)
                                                .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.IsAddingNewCreditCard), source: ViewModel)
                                                .Invoke(x =>
                                                {
                                                    // Focus-scrolling is wired only off Android. This
                                                    // matches the extra 100 bottom padding, which the
                                                    // inner grid also applies only off Android.
                                                    if (!IsAndroid)
                                                    {
                                                        // Each of the four entries uses the same handler, so
                                                        // focusing any card field scrolls the whole
                                                        // EditCreditCardView to the top.
                                                        x.CardExpiryEntry.Entry.Focused += OnCreditCardEntryFocused;
                                                        x.CvvEntry.Entry.Focused += OnCreditCardEntryFocused;
                                                        x.CardNumberEntry.Entry.Focused += OnCreditCardEntryFocused;
                                                        x.NameOnCardEntry.Entry.Focused += OnCreditCardEntryFocused;
                                                    }
                                                })
                                                .Assign(out EditCreditCardView),
                                                
                                            new Label
                                            {
                                                Text = "Add credit card",
                                                TextColor = Styles.AppColours.Accent,
                                                TextDecorations = TextDecorations.Underline,
                                                FontSize = 14
                                            }
                                            .Row(1)
                                            .Bind(Label.IsVisibleProperty, nameof(ViewModel.IsAddingNewCreditCard), converter: new InvertedBoolConverter())
                                            .WithNativeTouchEffect(ViewModel.ToggleAddNewCreditCardCommand)
                                        }
                                    }.Assign(out CreditCardsView), false, null),
                                    new ChoiceWithContent("Pay in store", "offline", () => new ContentView(), false, this.WhenAnyValue(x => x.ViewModel.Order.CollectionMethod, x => x == ShoppingApi.Shared.Enum.OrderConsignmentKind.Collect)))
                                    .Row(r.Next()).Margin(0, 20).Assign(out PaymentChoicesView),

                                new SectionDivider().Row(r.Next()),

                                new CheckoutConfirmationOptionFrameView
                                {
                                    Margin = IsAndroid ? -5 : 0.0,
                                    Padding = IsAndroid ? 0 : -5,
                                    TitleLabel =
                                    {
                                        Text = "Rewards Plus"
                                    },
                                    RightContentView =
                                    {
                                        Content = new Label
                                        {
                                            Text = "Edit",
                                            TextColor = Styles.AppColours.Accent,
                                            FontSize = 14,
                                            TextDecorations = TextDecorations.Underline
                                        }.Assign(out EditRewardsNumberLabel)
                                    }
                                }.Bind(
                                    CheckoutConfirmationOptionFrameView.SubtitleLabelTextProperty,
                                    convert: (string x) => !string.IsNullOrWhiteSpace(x) ? x : "No Rewards Number",
                                    path: nameof(ViewModel.RewardsNumber)
                                ).BindTapGesture(nameof(ViewModel.SetRewardsNumberCommand)).Row(r.Next()).Assign(out RewardsCheckoutConfirmationOptionFrameView),

                                new StackLayout
                                {
                                    Spacing = 0,
                                    Children =
                                    {
                                        new CheckoutTextLabel("Congratulations, you have earned enough Rewards Plus points that can now be redeemed!").Font("Semibold"),
                                        new StackLayout
                                        {
                                            Orientation = StackOrientation.Horizontal,
                                            Children =
                                            {
                                                new CheckBox { Color = Styles.AppColours.Accent }.CenterVertical().Bind(CheckBox.IsCheckedProperty, nameof(ViewModel.BurnLoyaltyPoints)).Margins(-8.0, 0, IsAndroid ? -9.0 : -18.0, 0),
                                                new CheckoutTextLabel().Paddings(top: 4).Bind(Label.FormattedTextProperty, nameof(ViewModel.EstimatedRedemptionDollarAmount), convert: (decimal? x) => new FormattedString()
                                                {
                                                    Spans =
                                                    {
                                                        new Span { Text = "Would you like to reduce your shop by ", FontFamily = "Regular", FontSize = 14 },
                                                        new Span { Text = x == null ? "" : $"{x.Value.ToDollarCurrencyString()} (estimate)?", FontFamily = "Semibold", FontSize = 14 }
                                                    }
                                                }).CenterVertical()
                                            }
                                        },
                                        new CheckoutTextLabel("* Points are redeemed at time of payment and may differ from above estimate").Margins(20.0, 0, 0, 0).FontSize(12),
                                        new CheckoutTextLabel("* Points cannot be used to cover delivery charges or scripts").Margins(20.0, 4, 0, 0).FontSize(12)
                                    }
                                }.Paddings(0, 20, 0, 0).Bind(IsVisibleProperty, nameof(ViewModel.CanBurnLoyaltyPoints)).Row(r.Next()),
                                
                                new SectionDivider().Row(r.Next()),

                                new CheckoutSectionHeading("Click & Collect at").Assign(out CollectionMethodSectionHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel().Assign(out StoreAddressLabel).Row(r.Next()).Margins(bottom: 20.0),

                                new CheckoutSectionHeading("Delivery to").Assign(out DeliveryToSectionHeadingLabel).Row(r.Next()).Margins(bottom: 4.0),
                                new CheckoutTextLabel().Assign(out DeliveryToAddressLabel).Row(r.Next()).Margins(bottom: 20.0),

                                new CheckoutSectionHeading("Billing Details").Assign(out BillToSectionHeadingLabel).Row(r.Next()).Margins(bottom: 4.0),
                                new CheckoutTextLabel().Assign(out BillToAddressLabel).Row(r.Next()).Margins(bottom: 20.0),

                                new CheckoutSectionHeading("Order Details").Row(r.Next()),
                                
                                new CheckoutTextLabel("Scripts (inc. GST)").Assign(out ScriptsPriceHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC").TextRight().Right().Assign(out ScriptsPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("NDSS (inc. GST)").Assign(out NdssPriceHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC").TextRight().Right().Assign(out NdssPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("NDSS & Scripts (inc. GST)").Assign(out NdssAndScriptsHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC").TextRight().Right().Assign(out NdssAndScriptsPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("Items (inc. GST)").Assign(out ItemsPriceHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC").TextRight().Right().Assign(out ItemsPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("Delivery (inc. GST)").Assign(out DeliveryPriceHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC").TextRight().Right().Assign(out DeliveryPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("Total (inc. GST)") { FontFamily = "Semibold", FontSize = 16 }.Assign(out TotalPriceHeadingLabel).Row(r.Next()),
                                new CheckoutTextLabel("$TBC") { FontFamily = "Semibold", FontSize = 16 }.TextRight().Right().Assign(out TotalPriceValueLabel).Row(r.Curr()),

                                new CheckoutTextLabel("$TBC – The price will be confirmed once dispensed/fulfilled to ensure you get the full range of savings you are entitled to.").Assign(out TBCExplanationLabel).Row(r.Next()).Margins(0, 10, 0, 0),

                                new CheckoutTextLabel().Assign(out DeliveryPriceExplanationLabel).Row(r.Next()).Margins(0, 10, 0, 0),

                                new Label
                                {
                                    TextColor = Styles.AppColours.TextColour,
                                    MaxLines = 3,
                                    FormattedText = new FormattedString
                                    {
                                        Spans =
                                        {
                                            new Span { TextColor = Styles.AppColours.TextColour, FontSize = 14, Text = "By placing this order I agree with the ", FontFamily = "Regular" },
                                            new Span { FontSize = 14, Text = "Terms of Use, ", FontFamily = "Semibold", TextColor = Styles.AppColours.Accent, TextDecorations = TextDecorations.Underline }.BindTapGesture(nameof(ViewModel.ViewTermsOfUseCommand)),
                                            new Span { FontSize = 14, Text = "Privacy Policy ", FontFamily = "Semibold", TextColor = Styles.AppColours.Accent, TextDecorations = TextDecorations.Underline }.BindTapGesture(nameof(ViewModel.ViewPrivacyPolicyCommand)),
                                            new Span { FontSize = 14, Text = "and ", FontFamily = "Regular", TextColor = Styles.AppColours.TextColour },
                                            new Span { FontSize = 14, Text = "Collection Statement", FontFamily = "Semibold", TextColor = Styles.AppColours.Accent, TextDecorations = TextDecorations.Underline }.BindTapGesture(nameof(ViewModel.ViewCollectionStatementCommand)),
                                            new Span { FontSize = 14, Text = "." , FontFamily = "Regular", TextColor = Styles.AppColours.TextColour }
                                        }
                                    }
                                }.Row(r.Next()).Height(IsAndroid ? 38 : 42).Margins(0, 0, 0, 20)
                            }
                        }.AutoStackRows().Bind(Grid.PaddingProperty, nameof(ViewModel.IsAddingNewCreditCard), convert: (bool editingCreditCard) => new Thickness(20, 20, 20, !IsAndroid & editingCreditCard ? 100 : 20), source: ViewModel)
                    }.Top().Row(CheckoutUpsellGridRow.Content).Assign(out MainScrollView),

                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button
                        {
                            Text = "Place Order",

                            Command = ViewModel.ContinueCommand
                        }.Assign(out ContinueButton).AsyncWrapped().Margins(20.0, 20.0, 20.0, 0.0)
                    }.Row(CheckoutUpsellGridRow.Summary)
                }
            };

            // The grid is not attached here; the constructor sets it as Content before SetBindings
            // reads the fields assigned above.
            return grid;
        }
    }
}
