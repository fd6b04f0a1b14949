/*
 * A bordered button for a product detail screen that shows either an "Add to order" label, an
 * "In-Store only" or "Unavailable" label, or a minus/quantity/plus row, depending on the order
 * state passed to SetState. The view builders reassign the shared ActivityIndicator field, and the
 * in-cart builder also reassigns the increment and decrement fields, so SetState always fades the
 * indicator of the layout currently shown. A Processing state shows the spinner and fades the
 * other children without rebuilding. Any other state clears the grid and rebuilds it, and
 * _previousQty carries the last quantity across calls to decide whether the +/- buttons spring
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using BraraRen.Mobile.Core.Extensions;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;

namespace BraraRen.Mobile.Core.Screens.Product
{
    public class ProductDetailPageAddButton : Frame 
    {
        /// <summary>
        /// Points at the indicator of whichever layout was built last, because each builder that
        /// creates one reassigns it.
        /// </summary>
        private ActivityIndicator ActivityIndicator;
        private Grid MainGrid;

        private View IncrementButton;
        private View DecrementButton;

        /// <summary>
        /// Quantity from the last non-Processing SetState call, or null before the first one.
        /// </summary>
        private int? _previousQty;

        protected Color Accent => Styles.Instance.AppColours.Accent;
        
        protected bool IsAndroid;

        private ProductDetailViewModel ViewModel { get; }

        public ProductDetailPageAddButton(ProductDetailViewModel viewModel) : base()
        {
            // Drives the Android-specific font sizes, spinner scale and label offset used in the
            // builders.
            IsAndroid = Device.RuntimePlatform == "Android";

            ViewModel = viewModel;
            HasShadow = false;
            CornerRadius = 6;
            
            BorderColor = Accent;
            Padding = 0;
            HeightRequest = 52;
            IsClippedToBounds = true;

            Content = new Grid()
                .Assign(out MainGrid);

            // Builds the not-in-cart layout up front so ActivityIndicator is assigned before the
            // first SetState call.
            MainGrid.Children.AddRange(GetNotInCartViews());
        }

        public async void SetState(OrderItemState state, bool available = true)
        {
            // The early return keeps the current children in place and leaves _previousQty
            // unchanged, so the next settled state compares against the quantity from before
            // processing.
            if (state.Status == ItemInOrderStatus.Processing)
            {
                ActivityIndicator?.FadeTo(1, 250);

                // This is not awaited, and the +/- buttons are excluded so they stay visible while
                // the spinner appears in the middle column; in the not-in-cart layout only the
                // label fades.
                _ = Task.WhenAll(MainGrid.Children
                    .Where(x => x != ActivityIndicator &&
                               x != IncrementButton &&
                               x != DecrementButton)
                    .Select(y => y.FadeTo(0, 50)));

                return;
            }

            // Waits for the spinner to fade before the grid is cleared and rebuilt.
            await ActivityIndicator?.FadeTo(0, 50);

            MainGrid.Children.Clear();

            var qty = state.Quantity;

            // Unavailability is checked first, so it overrides any quantity already in the order.
            if (!available)
            {
                MainGrid.Children.AddRange(GetUnavailableViews());

                BorderColor = Styles.Instance.AppColours.GreyWeb;
                BackgroundColor = Styles.Instance.AppColours.GreyWeb;
            }
            else if (state.Status == ItemInOrderStatus.NotInOrder || qty == 0)
            {
                // A zero quantity is treated the same as not being in the order.
                if (ViewModel.Product.InStoreOnly)
                {
                    MainGrid.Children.AddRange(GetInStoreOnlyViews());

                    BorderColor = Styles.Instance.AppColours.GreyWeb;
                    BackgroundColor = Styles.Instance.AppColours.GreyWeb;
                }
                else
                {
                    MainGrid.Children.AddRange(GetNotInCartViews());

                    BorderColor = Accent;
                    BackgroundColor = Accent;
                }
            }
            else
            {
                // Passes the old quantity before it is overwritten below, so the builder can tell
                // whether the buttons should animate.
                MainGrid.Children.AddRange(GetInCartView(qty, _previousQty));
                BorderColor = Accent;
                BackgroundColor = Color.White;
            }

            _previousQty = qty;

        }


        private IEnumerable<View> GetNotInCartViews()
        {
            return new View[]
            {
               new ActivityIndicator
               {
                   IsRunning = true,
                   Color = Color.White,
                   Opacity = 0,
                   Scale = IsAndroid ? .5 : 1
               }
                   .Center()
                   .Assign(out ActivityIndicator),
               new Label
               {
                   FontFamily = "Semibold",
                   Text = "Add to order",
                   TextColor = Color.White,
                   FontSize = 16
               }
               .FillExpand()
               .TextCenter()
               .WithNativeTouchEffect(ViewModel.AddButtonTappedCommand)
            };
        }

        private IEnumerable<View> GetInStoreOnlyViews()
        {
            return new View[]
            {
                new Label { Text = "In-Store only", TextColor = Color.White , FontFamily="Semibold", FontSize = 16}
                    .Center()
            };
        }

        private IEnumerable<View> GetUnavailableViews()
        {
            return new View[]
            {
                new Label { Text = "Unavailable", TextColor = Color.White , FontFamily="Semibold", FontSize = 16}.Center()
            };
        }


        /// <summary>
        /// The buttons start collapsed (ScaleX 0) only when previousQty is at most 1 and qty is 1.
        /// For example, previousQty 0 and qty 1 animates them open, and previousQty 2 and qty 1
        /// does not. A null previousQty makes the lifted comparison false, so the buttons appear at
        /// full width.
        /// </summary>
        private IEnumerable<View> GetInCartView(int qty, int? previousQty)
        {
            return new View[]
            {
                // Decrement
                new Label { FontSize = IsAndroid 
                    ? 28 
                    : 40, Text = "–", BackgroundColor = Styles.Instance.AppColours.Accent, TextColor = Color.White, FontFamily="Regular", TranslationY = IsAndroid ? 0 : -1,
                    ScaleX = previousQty <= 1 && qty == 1 ? 0 : 1,
                    AnchorX = 0 }
                    .Size(52,52)
                    .Start()
                    .CenterVertical()
                    .TextCenter()
                    .WithNativeTouchEffect(ViewModel.DecrementCommand)
                    .Invoke(OnButtonAppearing)
                    .Assign(out DecrementButton),
                // Qty
                new Label { FontFamily="Semibold" , FontSize = 16, Text = $"{qty}", TextColor = Styles.Instance.AppColours.Accent}
                    .Center()
                    .Column(1),
                // Activity Indicator
                new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Accent,
                    Opacity = 0,
                    Scale = IsAndroid ? .5 : 1
                }
                    .Column(1)
                    .Center()
                    .Assign(out ActivityIndicator), 
                // Increment
                new Label { FontSize = IsAndroid 
                    ? 28
                    : 40, Text = "+", BackgroundColor = Styles.Instance.AppColours.Accent, TextColor = Color.White, FontFamily="Regular",
                    ScaleX = previousQty <= 1 && qty == 1 ? 0 : 1,
                    AnchorX = 1 }
                    .End()
                    .Size(52,52)
                    .CenterVertical()
                    .TextCenter()
                    .WithNativeTouchEffect(ViewModel.IncrementCommand)
                    .Bind(BackgroundColorProperty, "CanIncrement", convert: (bool can) => can ? Styles.Instance.AppColours.Accent : Styles.Instance.AppColours.GreyWeb, source: ViewModel.Product)
                    .Column(2)
                    .Invoke(OnButtonAppearing)
                    .Assign(out IncrementButton)
            };
        }

        /// <summary>
        /// Only buttons built collapsed are animated. Their AnchorX of 0 or 1 makes each one grow
        /// outward from its own edge after a short delay.
        /// </summary>
        private async void OnButtonAppearing(View button)
        {
            if (button.ScaleX != 0) return;

            await Task.Delay(20);
            await button.ScaleXTo(1, 250, Easing.SpringIn);
        }
    }
}
