/*
 * Renders one product as a search-result card: an on-sale badge, an image, the name, a price split
 * into dollars and cents, the saving, a rating, and an order button. The constructor builds the
 * layout first and then subscribes to the view model. Changes to the order state, product and
 * in-store-only flag flow into EcomProductCellAddButton.SetState, which rebuilds the button's
 * contents. The IsNdss binding swaps the price for a "$TBC" label and swaps the order button for a
 * "View" button. The fluent With methods return the same view, so callers can chain configuration
 * after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using DynamicData;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Style;
using OneOf;
using Prism.Ioc;
using ReactiveUI.XamForms;
using Sentry;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Container;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Services.Order;
using ReactiveUI;
using ReactiveUI.Events.XamForms.Extensions;
using Sharpnado.MaterialFrame;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using FontAttributes = Xamarin.Forms.FontAttributes;
using LineBreakMode = Xamarin.Forms.LineBreakMode;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{
    public class ProductSearchResultView : ReactiveContentView<StoreProductSummaryViewModel>, IRegisterAsSelf
    {
        protected IStyles Styles { get; set; }
        /// <summary>
        /// Assigned while SetContent builds the grid. OnBindingContextChanged rebinds it, so
        /// SetContent must run before any binding context is set.
        /// </summary>
        private CachedImage ProductImageView;

        protected Grid MainGrid;

        private static InvertedBoolConverter _invertedBoolConverter = new InvertedBoolConverter();
        /// <summary>
        /// Set through Assign during SetContent. The subscription in SetBindings calls SetState on
        /// it, which is why the constructor runs SetContent before SetBindings.
        /// </summary>
        public EcomProductCellAddButton AddToOrderButton;
        /// <summary>
        /// This flag is read inside the Product.Name converter when that binding updates. Changing
        /// it after a binding context is set has no effect until Product.Name changes again.
        /// </summary>
        private bool _displayWarningsIndicatorOnProductName;


        protected IAppColourSet AppColors => Styles.AppColours;

        /// <summary>
        /// Passes the card's own order button to the caller's action so it can be configured, such
        /// as wiring taps, and returns this for chaining.
        /// </summary>
        public ProductSearchResultView WithButton(
            Action<EcomProductCellAddButton> buttonAction)
        {
            buttonAction(AddToOrderButton);

            return this;
        }

        /// <summary>
        /// Displays the warnings indicator on the Product name. Indicating there is Warnings to display on the Product page.
        /// </summary>
        public ProductSearchResultView WithDisplayWarningsIndicatorOnProductName(bool display = true)
        {
            // Call this before the binding context is assigned, so the name converter sees the new
            // value on its first run.
            _displayWarningsIndicatorOnProductName = display;
            return this;
        }

        /// <summary>
        /// Clears the old image binding and source before the base class applies the new context.
        /// Otherwise a reused card could keep showing the previous product's image until the new
        /// source loads.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            ProductImageView.RemoveBinding(CachedImage.SourceProperty);
            ProductImageView.Source = null;
            
            base.OnBindingContextChanged();
            
            // Picks the "f_2d" image URL from the product's image dictionary and falls back to
            // "f_3d" when that key is absent. If neither key exists, the source is null and no
            // image shows.
            ProductImageView.Bind(CachedImage.SourceProperty, "Product.Images",
                convert: (Dictionary<string, string> images) => images.GetValueOrDefault("f_2d") ?? images.GetValueOrDefault("f_3d"));
        }
        
        public ProductSearchResultView(IStyles styles)
        {
            // The warnings indicator is on by default.
            // WithDisplayWarningsIndicatorOnProductName(false) turns it off.
            _displayWarningsIndicatorOnProductName = true;
            Styles = styles;
            Padding = 8;
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // Rebuilds the add button whenever the order state, the product or the in-store-only
            // flag changes, once the order state has arrived. The values arrive as Item1, Item2 and
            // Item3 in that order.
            this.WhenAnyValue(x => x.ViewModel!.OrderState,
                x => x.ViewModel!.Product,
                x => x.ViewModel!.InStoreOnly).Where(x => x.Item1 != null)
                .Subscribe((x) =>
                {
                    // A product counts as available unless either its Action or its Availability
                    // equals "unavailable". For example, Availability "limited" with any other
                    // Action still counts as available.
                    var isAvailable = x.Item2.Action != "unavailable" && x.Item2.Availability != "unavailable";
                    var isLimited = x.Item2.Availability == "limited";
                    var isInStoreOnly = x.Item3;
                    // This runs once for every change of any of the three values after the order
                    // state is non-null. Each call may rebuild the button's content.
                    AddToOrderButton.SetState(x.Item1, isAvailable, isLimited,isInStoreOnly);
                });

        }


        private void SetContent()
        {
            // The card is a material frame fixed at 310 high. Rows have fixed or auto heights so
            // cards in a result list line up.
            Content = new MaterialFrame
            {
                Padding = 10,
                Content = new Grid()
                {
                    RowDefinitions = Rows.Define(
                        (ProductSearchResultGridRow.SavePercent, Auto),
                        (ProductSearchResultGridRow.ProductImage, 80),
                        (ProductSearchResultGridRow.Name, 60),
                        (ProductSearchResultGridRow.RatingSpace, 16),
                        (ProductSearchResultGridRow.Price, Auto),
                        (ProductSearchResultGridRow.SaveAmount, Auto),
                        (ProductSearchResultGridRow.ActionArea, 40)
                    ),

                    Children =
                    {
                        new Frame
                        {
                            // This is the sale badge. Its label formats the discount with P0, so
                            // 0.25 shows as "Save" followed by 25 percent with no decimals. It is
                            // hidden with opacity 0 rather than IsVisible, so it still takes its
                            // row space when the product is not on sale.
                            CornerRadius = 4,
                            BackgroundColor = AppColors.SELREFENRed,
                            Content = new Label
                            {
                                TextColor = Color.White,
                            }
                        
                                .Bind(
                                    "Product.PriceOnSaleDiscountPercent",
                                    convert: (decimal? amount) =>  $@"Save {amount:P0}")
                                .Center()
                                .TextCenter()
                                .Font("Semibold", size: 12)
                        }
                            .Center()
                            .Padding(8,4)
                            .Margin(0,4)
                        .Row(ProductSearchResultGridRow.SavePercent)
                            .Bind(VisualElement.OpacityProperty, "Product.IsOnSale",
                                convert: (bool @is) => @is ? 1 : 0),

                        new CachedImage()
                            .FillVertical()
                            .Row(ProductSearchResultGridRow.ProductImage).Assign(out ProductImageView),

                        new Label
                            {
                                MaxLines = 3,
                                LineBreakMode = Device.RuntimePlatform == Device.Android ? LineBreakMode.NoWrap : LineBreakMode.MiddleTruncation
                            }
                            .Center()
                            .TextCenter().Top()
                            .Font("Semibold", 14)
                            .Margins(0, 0)
                            .Bind(Label.FormattedTextProperty, "Product.Name",
                                convert: (string x) =>
                                {
                                    // When the flag is set, the name gets a second, smaller "^"
                                    // span as the warnings indicator. Otherwise the name is a
                                    // single span.
                                    if (_displayWarningsIndicatorOnProductName)
                                    {
                                        return new FormattedString
                                        {
                                            Spans =
                                            {
                                                new Span {Text = x},
                                                new Span {Text = "^", FontSize = 10}
                                            }
                                        };
                                    }
                                    
                                    return new FormattedString
                                    {
                                        Spans =
                                        {
                                            new Span {Text = x}
                                        }
                                    };
                                })
                            .Row(ProductSearchResultGridRow.Name),

                        new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 1,
                                Children =
                                {
                                    new Label
                                        {
                                            // This is the dollars part of the price. It is bound
                                            // to PriceDisplay on the view model itself, not on
                                            // Product.
                                            TextColor = Styles.AppColours.SELREFENRed
                                        }
                                        .Bind(nameof(StoreProductSummaryViewModel.PriceDisplay),
                                            convert: (decimal? x) =>
                                            {
                                                // A null price yields null text, so the label shows
                                                // nothing.
                                                if (x == null)
                                                    return null;

                                                // Drops the last three characters of the formatted
                                                // price. For "$12.99" (length 6), Substring(0, 3)
                                                // gives "$12".
                                                var price = x.Value.ToDollarCurrencyString();
                                                return price.Substring(0, price.Length - 3 - 0);
                                            })
                                        .Font("Semibold", 20),

                                    new Label
                                        {
                                            TextColor = Styles.AppColours.SELREFENRed
                                        }
                                        .Bind(nameof(StoreProductSummaryViewModel.PriceDisplay),
                                            convert: (decimal? x) =>
                                            {
                                                // A null price gives no cents text, matching the
                                                // dollars label.
                                                if (x == null)
                                                    return null;
                                                
                                                // Keeps only the last two characters, the cents. For
                                                // "$12.99", Substring(4, 6 - 4) gives "99", which is
                                                // drawn smaller and raised by the top margin.
                                                var price = x.Value.ToDollarCurrencyString();
                                                return price.Substring(price.Length - 2, price.Length - (price.Length -2));
                                            })
                                        .Font("Semibold", 12)
                                    .Top().Margins(0,3,0,0),
                                }

                            }
                            .Center()
                            .Bind(VisualElement.IsVisibleProperty, "IsNdss",
                            converter: _invertedBoolConverter)
                            .Row(ProductSearchResultGridRow.Price),

                        new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 1,
                                Children =
                                {
                                    new Label
                                        {
                                            // For IsNdss products, a fixed "$TBC" replaces the
                                            // dollars-and-cents price.
                                            Text = "$TBC",
                                            TextColor = Styles.AppColours.SELREFENRed
                                        }
                                }

                            }
                            .Center()
                            .Bind(VisualElement.IsVisibleProperty, "IsNdss")
                            .Row(ProductSearchResultGridRow.Price),


                        new Label {TextColor = AppColors.Accent}
                            .Center()
                            .TextCenter()
                            .Font("Semibold", 14)
                            .Margins(0, -3, 0, 0)
                            .Bind(Label.TextProperty, "Product.PriceOnSaleDiscountAmount"
                            ,
                                convert: (decimal? amount) => $@"SAVE {amount?.ToDollarCurrencyString()}"
                            )
                            .Bind(VisualElement.
                                OpacityProperty, "Product.IsOnSale", convert: (bool @is) => @is ? 1 : 0)
                            .Row(ProductSearchResultGridRow.SaveAmount),

                        new ProductRatingSummaryView(Styles, starSize: 12, fontSize: 14)
                            .CenterHorizontal()
                            .Bottom()
                            .Height(16)
                            .Bind(ProductRatingSummaryView.RatingProperty, "Product.Rating")
                            .Bind(VisualElement.IsVisibleProperty, "Product.Rating",
                                convert: (decimal? r) => r.HasValue)
                            .Row(ProductSearchResultGridRow.RatingSpace),



                        new EcomProductCellAddButton()
                        {
                            IsVisible = false
                        }
                            .Padding(8)
                            .Row(ProductSearchResultGridRow.ActionArea)
                            .Assign(out AddToOrderButton)
                            .Bind(VisualElement.IsVisibleProperty, "IsNdss", converter: _invertedBoolConverter),

                        new NdssProductCellAddButton()
                            .Padding(8)
                            .Row(ProductSearchResultGridRow.ActionArea)
                            .Bind(VisualElement.IsVisibleProperty, "IsNdss"),

                    }
                }
                    .Assign(out MainGrid)
            }
            .Height(310);
        }




        /// <summary>
        /// This is the action-row button for IsNdss products. It has a static "View" label and no
        /// state handling.
        /// </summary>
        public class NdssProductCellAddButton : Frame
        {
            /// <summary>
            /// The colour comes from the static Styles.Instance, not from the IStyles passed to the
            /// outer view.
            /// </summary>
            protected System.Drawing.Color Accent => BraraRen.Mobile.Core.Style
                .Styles.Instance.AppColours.Accent;

            public NdssProductCellAddButton()
            {
                HasShadow = false;
                CornerRadius = 12;
                BorderColor = Accent;
                Padding = 8;
                
                Content = new Label {Text = "View", TextColor = Accent, FontSize = 16}
                    .Center();
            }
        }
        
        public class EcomProductCellAddButton : Frame
        {
            /// <summary>
            /// Points to the indicator created by the latest GetNotInCartViews or GetInCartView
            /// call. It is reassigned each time those views are rebuilt.
            /// </summary>
            private ActivityIndicator ActivityIndicator;


            protected System.Drawing.Color Accent => BraraRen.Mobile.Core.Style
                .Styles.Instance.AppColours.Accent;

            private Grid MainGrid;

            public EcomProductCellAddButton()
            {
                HasShadow = false;
                CornerRadius = 12;
                BorderColor = Accent;
                Padding = 8;
                Content = new Grid()
                    .Assign(out MainGrid);
                
                // The starting content is the "Add to order" face, which also creates the first
                // ActivityIndicator, so SetState has one to fade.
                MainGrid.Children.AddRange(GetNotInCartViews());
            }

            /// <summary>
            /// This method is async void, so callers cannot await it, and overlapping calls can
            /// interleave across the awaits. While an item is Processing, the current content is
            /// faded out behind the indicator and left in place. Any other status clears the grid
            /// and rebuilds it.
            /// </summary>
            public async void SetState(OrderItemState state, bool available = true, bool limited = false, bool inStoreOnly = false)
            {
                if (state.Status == ItemInOrderStatus.Processing)
                {
                    ActivityIndicator?.FadeTo(1, 250);
                    // Fades every child except the indicator to 0 over 50 ms, leaving only the
                    // spinner visible.
                    await Task.WhenAll(MainGrid.Children
                        .Where(x => x != ActivityIndicator)
                        .Select(y => y.FadeTo(0, 50)));
                    return;
                }
                else
                {
                    // Hides the spinner before the grid is cleared. If no indicator exists yet, it
                    // awaits a completed task instead.
                    await (ActivityIndicator?.FadeTo(0, 50) ?? Task.CompletedTask);
                }
                
                // Content is replaced rather than updated, so each state builds fresh views.
                MainGrid.Children.Clear();
                var qty = state.Quantity;
                

                // Branch order sets precedence: unavailable wins over in-store-only, which wins
                // over not-in-order. For example, an in-store-only product that is also
                // unavailable shows "Unavailable".
                if (!available)
                {
                    MainGrid.Children.AddRange(GetUnavailableViews());
                    BorderColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb;
                    // Grey border plus InputTransparent makes taps pass through, so the button
                    // cannot be used to order.
                    InputTransparent = true;
                }
                else if (inStoreOnly)
                {
                    MainGrid.Children.AddRange(GetInStoreOnlyView());
                    BorderColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb;
                    InputTransparent = true;
                }
                else if (state.Status == ItemInOrderStatus.NotInOrder || qty == 0)
                {
                    MainGrid.Children.AddRange(GetNotInCartViews());
                    BorderColor = Accent;
                    InputTransparent = false;
                }
                else
                {
                    // The remaining case is an in-order item with a non-zero quantity. For
                    // example, a quantity of 3 shows "Added" next to a filled badge reading 3.
                    MainGrid.Children.AddRange(GetInCartView(qty));
                    BorderColor = Accent;
                    InputTransparent = false;
                }
            }

            private IEnumerable<View> GetNotInCartViews()
            {
                // The indicator starts at opacity 0 and already running, so SetState only has to
                // fade it in.
                return new View[]
                {
                    new ActivityIndicator {IsRunning = true, Color = Accent, Opacity = 0}
                        .Center()
                        .Assign(out ActivityIndicator),

                    new Label {Text = $"Add to order", TextColor = Accent, FontSize = 16}
                        .Center(),
                };
            }
            
            /// <summary>
            /// This builds a "Limited" face in the sun colour, with its own hidden indicator.
            /// </summary>
            private IEnumerable<View> GetLimitedViews()
            {
                return new View[]
                {
                    new ActivityIndicator {IsRunning = true, Color = Accent, Opacity = 0}
                        .Center()
                        .Assign(out ActivityIndicator),

                    new Label {Text = $"Limited", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENSun, FontSize = 16}
                        .Center(),
                };
            }

            /// <summary>
            /// Unlike the orderable faces, this one has no activity indicator.
            /// </summary>
            private IEnumerable<View> GetUnavailableViews()
            {
                return new View[]
                {
                    new Label {Text = $"Unavailable", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb, FontSize = 16}
                        .Center(),
                };
            }

            /// <summary>
            /// This holds a single grey label and, like the unavailable face, no indicator.
            /// </summary>
            private IEnumerable<View> GetInStoreOnlyView()
            {
                return new View[]
                {
                    new Label {Text = $"In-store only", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb, FontSize = 16}
                        .Center(),
                };
            }


            /// <summary>
            /// Builds the in-order face: a fresh hidden indicator plus a horizontal row with
            /// "Added" and the quantity in an accent-filled frame.
            /// </summary>
            private IEnumerable<View> GetInCartView(int qty)
            {
                return new View[]
                {
                    new ActivityIndicator {IsRunning = true, Color = Accent, Opacity = 0}
                        .Center()
                        .Assign(out ActivityIndicator),

                    new StackLayout
                        {
                            Spacing = 8,
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new Label {Text = $"Added", TextColor = Accent, FontSize = 16, FontFamily = "Semibold"},
                                new Frame
                                    {
                                        Padding = 0,
                                        BackgroundColor = Accent,
                                        Content = new Label
                                            {
                                                Padding = new Thickness(2,0), Margin = new Thickness(0),
                                                FontSize = 16,
                                                Text = $"{qty}",
                                                TextColor = Color.White,
                                            }
                                            .CenterVertical()
                                    }
                                    .CenterVertical()
                            }
                        }
                        .Center(),

                };
            }
        }
    }
}
