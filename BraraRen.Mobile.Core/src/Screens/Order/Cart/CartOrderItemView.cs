/*
 * Builds one cart line as a Grid: image, name, price, a remove icon, a quantity stepper and, for
 * NDSS items, a row of notes beneath. The constructor sets the read-only flag, then adds the
 * children. GetChildren reads that flag and fills the public Image, NameLabel, PriceLabel and
 * QuantityLabel fields through Assign. OnBindingContextChanged later uses those fields to attach
 * detail-opening taps that depend on the concrete view-model type. Most other behaviour comes from
 * bindings to the item view model. Some visibility converters bind to the context itself and
 * choose on its runtime type together with the read-only flag.
 */
using System;
using DynamicData;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Cart
{
    public class CartOrderItemView : Grid
    {
        /// <summary>
        /// Shared by the minus and plus labels so that both stepper glyphs render at the same size.
        /// </summary>
        private const int StepperFontSize = 22;
        /// <summary>
        /// Captured by the visibility converters in GetChildren, so it must be assigned before that
        /// method runs in the constructor.
        /// </summary>
        private readonly bool _readOnly;
        public Label QuantityLabel;
        public Label NameLabel;
        public Label PriceLabel;
        public FFImageLoading.Forms.CachedImage Image;

        public enum CardOrderItemViewRow { Top, Bottom, Ndss }
        public enum CardOrderItemViewColumn { Left, Main, Right }

        /// <summary>
        /// A direct cast, so a binding context that is not an OrderItemViewModel throws here. A
        /// null context yields null.
        /// </summary>
        public OrderItemViewModel ViewModel => (OrderItemViewModel)BindingContext;

        public CartOrderItemView(bool readOnly)
        {
            _readOnly = readOnly;
            // In read-only mode the whole row ignores touches, so taps never reach the remove icon
            // or the stepper.
            InputTransparent = _readOnly;
            BackgroundColor = Color.White;

            // The Top and Bottom rows hold the item itself. The third row carries only the NDSS
            // notes and is auto-sized, so it collapses when those notes are hidden.
            RowDefinitions = Rows.Define((CardOrderItemViewRow.Top, Auto), (CardOrderItemViewRow.Bottom, Auto),
                (CardOrderItemViewRow.Ndss, Auto));

            ColumnDefinitions = Columns.Define((CardOrderItemViewColumn.Left, Auto), (CardOrderItemViewColumn.Main, Star),
                (CardOrderItemViewColumn.Right, Auto));

            RowSpacing = 2;

            // This runs after _readOnly is set and fills the Image, NameLabel, PriceLabel and
            // QuantityLabel fields. OnBindingContextChanged depends on those fields being
            // non-null.
            Children.AddRange(GetChildren());

            // Sets 20 units of horizontal padding and 10 units of vertical padding around the
            // grid.
            this.Padding(20, 10);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!_readOnly)
            {
                // Each case wires the same detail command to the image, name and price, so a tap
                // on any of them opens one detail view. Contexts that match no case get no detail
                // taps.
                switch (ViewModel)
                {
                    case EcommerceOrderItemViewModel vm:
                        {
                            // ReactiveCommand.Execute returns a cold observable. The command runs
                            // only because of the Subscribe call.
                            Image.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            NameLabel.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            PriceLabel.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            break;
                        }
                    case PrescriptionOrderItemViewModel vm:
                        {
                            Image.WithNativeTouchEffect(() => vm.ShowScriptGroupDetailCommand.Execute().Subscribe());
                            NameLabel.WithNativeTouchEffect(() => vm.ShowScriptGroupDetailCommand.Execute().Subscribe());
                            PriceLabel.WithNativeTouchEffect(() => vm.ShowScriptGroupDetailCommand.Execute().Subscribe());
                            break;
                        }
                    case PhotoScriptOrderItemViewModel vm:
                        {
                            Image.WithNativeTouchEffect(() => vm.ShowPhotoDetailCommand.Execute().Subscribe());
                            NameLabel.WithNativeTouchEffect(() => vm.ShowPhotoDetailCommand.Execute().Subscribe());
                            PriceLabel.WithNativeTouchEffect(() => vm.ShowPhotoDetailCommand.Execute().Subscribe());
                            break;
                        }
                    case NdssOrderItemViewModel vm:
                        {
                            Image.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            NameLabel.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            PriceLabel.WithNativeTouchEffect(() => vm.ShowProductDetailCommand.Execute().Subscribe());
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each view places itself through Row and Column. Several views share cells and are told
        /// apart by mutually exclusive visibility bindings.
        /// </summary>
        private System.Collections.Generic.IEnumerable<View> GetChildren() => new View[]
        {
            new FFImageLoading.Forms.CachedImage()
                .Height(40).Width(40)
                .Top()
                .Margins(0, 0, 8, 0)
                .Bind(IsVisibleProperty, nameof(OrderItemViewModel.IsNewOrder))
                .Bind(FFImageLoading.Forms.CachedImage.SourceProperty, nameof(OrderItemViewModel.Image))
                .Row(0, 2).Column(0)
                .Assign(out Image)
            ,
            new Label()
            {
                FontSize = 15,
                TextColor = Styles.Instance.AppColours.TextColour,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.MiddleTruncation,
            }.Margins(0,0,0,4)
                .Bind(Label.TextProperty, nameof(OrderItemViewModel.Name))
                .Assign(out NameLabel)
                .Row(0).Column(1)
            ,
            new Label
            {
                IsVisible = !_readOnly, TranslationY = -2, TranslationX = 15,
                Padding = new Thickness(10, 6),
                Text = "\uF057",
                FontFamily = "fa6-solid",
                FontSize = 14,
                TextColor = Styles.Instance.AppColours.GreyWeb.MultiplyAlpha(0.5)
            }
                .Right()
                .TextRight()
                .Row(0).Column(2)
                .BindTapGesture(nameof(ViewModel.RemoveItemCommand))
            ,
            new Label { FontSize = 16, Text = "$TBC", FontFamily = "Semibold" }
                .Bind(Label.TextProperty, nameof(OrderItemViewModel.PriceDisplay))
                .Right()
                .Assign(out PriceLabel)
                .Row(1).Column(2)
            ,
            new Frame
            {
                BorderColor = Styles.Instance.AppColours.Accent,
                Content = new Grid
                {
                    ColumnDefinitions = Columns.Define(50, 20, 50),
                    Children =
                    {
                        new Label{Padding = new Thickness(10,0), FontSize = StepperFontSize, Text = "-", TextColor = Styles.Instance.AppColours.Accent, FontFamily = "Semibold"}
                            .FillHorizontal().TextCenter()
                            .Bind(OpacityProperty, nameof(ViewModel.IsQuantityChanging), convert: (bool busy)=> busy? 0.5:1.0)
                            .WithNativeTouchEffect(()=>ViewModel.DecrementCommand.Execute().Subscribe())
                            .Column(0)
                        ,
                        new Label{FontSize = 18, TextColor = Styles.Instance.AppColours.Accent}
                            .Center().TextCenter().Margin(0)
                            .Bind(IsVisibleProperty, nameof(ViewModel.IsQuantityChanging), convert: (bool busy)=> !busy)
                            .Bind(Label.TextProperty, "Item.Quantity")
                            .Assign(out QuantityLabel)
                            .Column(1)
                        ,
                        new ActivityIndicator{IsRunning = true, Scale = 0.5, IsVisible = false, BackgroundColor = Color.White}
                            .Center()
                            .Column(1)
                            .Bind(IsVisibleProperty, nameof(ViewModel.IsQuantityChanging))
                        ,
                        new Label{Padding = new Thickness(10,0), FontSize = StepperFontSize, Text = "+", TextColor = Styles.Instance.AppColours.Accent, FontFamily = "Semibold" }
                            .FillHorizontal().TextCenter()
                            .Bind(OpacityProperty, nameof(ViewModel.IsQuantityChanging), convert: (bool busy)=> busy? 0.5:1.0)
                            .Bind(Label.TextColorProperty, nameof(ViewModel.CanIncrement), convert:(bool can)=> can? Styles.Instance.AppColours.Accent : Styles.Instance.AppColours.GreyWeb)
                            .WithNativeTouchEffect(()=>ViewModel.IncrementCommand.Execute().Subscribe())
                            .Column(2)
                        ,
                    }
                }
            }.Left().Column(1).Row(1)
                .Margins(0,0,0,4)
            .Bind(IsVisibleProperty, ".", convert: (object x)=> (x is EcommerceOrderItemViewModel || x is NdssOrderItemViewModel) && !_readOnly)
            ,
            new Label{FontSize = 14, TextColor = Styles.Instance.AppColours.TextColour}
                .Left()
                .Bind(Label.TextProperty, "Item.Quantity", stringFormat: "Qty x {0}")
                .Margins(0,0,0,10)
                .Row(1).Column(1)
                .Bind(IsVisibleProperty, ".", convert: (object x)=> (x is EcommerceOrderItemViewModel || x is NdssOrderItemViewModel || x is PrescriptionOrderItemViewModel) && _readOnly)
            ,
            new ContentView
            {
                Content = new ActivityIndicator{IsRunning = true, IsVisible = true, Color = Styles.Instance.AppColours.Accent}
                    .Center(), IsVisible = false
                , BackgroundColor = Color.White.MultiplyAlpha(0.5),
            }.Fill().RowSpan(2).ColumnSpan(3)
                .Bind(IsVisibleProperty, nameof(ViewModel.IsBusy))
            ,
            new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new Label {Text = "Available within 48 hrs", FontSize = 12, TextColor = Styles.Instance.AppColours.SELREFENSun}
                        .Margins(0, 4, 0, 0)
                        .Bind(IsVisibleProperty, ".", convert: (object x) => x is NdssOrderItemViewModel {IsPreorder: true}),
                    new Label{FontSize = 12, TextColor = Styles.Instance.AppColours.GreyWeb}
                        .Margins(0, 4, 0, 0)
                        .Bind(IsVisibleProperty, ".", convert:(object x) => x is IHaveOrderItemCustomerDetails {CustomerDetails: { }})
                        .Bind(nameof(IHaveOrderItemCustomerDetails.CustomerDetails))
                }
            }.Row(CardOrderItemViewRow.Ndss).Column(CardOrderItemViewColumn.Main)
                .Bind(IsVisibleProperty, ".", convert: (object x)=> x is NdssOrderItemViewModel)
        };
    }
}
