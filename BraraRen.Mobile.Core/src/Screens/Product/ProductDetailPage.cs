/*
 * Product detail screen that shows the view model's current product inside a scroll view, with a
 * bottom bar of order buttons. The constructor builds the static frame with Build, then listens to
 * ViewModel.Product and calls GetProductDetailContent each time a non-null product arrives,
 * replacing the whole scroll content. A second subscription keeps the add button's state in step
 * with the product's order state and availability. The ratings summary near the top and the
 * ratings section further down share the RatingsSection field, so tapping the summary can open or
 * scroll to that section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Product.Extensions;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Product
{
    /// <summary>
    /// Detail page with a compact header and no bottom padding from the base page; the bottom bar
    /// supplies its own spacing.
    /// </summary>
    public class ProductDetailPage : SelrefenDetailPage<ProductDetailViewModel>
    {
        /// <summary>
        /// Assigned in Build and updated by the order-state subscription in the constructor.
        /// </summary>
        ProductDetailPageAddButton BottomActionButton;
        /// <summary>
        /// Created once in Build; only its Content changes when a new product arrives.
        /// </summary>
        ScrollView MainScrollView;
        /// <summary>
        /// Set only when the current product has a rating; the tap handler on the top rating
        /// summary checks it for null.
        /// </summary>
        ProductDetailSectionView RatingsSection;

        protected override bool IncludeBottomPadding => false;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        /// <summary>
        /// Captured by Assign in Build; its visibility comes from the CanManageNdssItems binding.
        /// </summary>
        Button ManageNdssItemsButton;

        public ProductDetailPage(ProductDetailViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            this.SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Product Information");
            // Build must run before the subscriptions below, because they write to MainScrollView
            // and BottomActionButton, which Build assigns.
            Content = Build();

            // Observed on the synchronization context current at construction, so the rebuild
            // happens on that thread even if Product is set elsewhere.
            this.WhenAnyValue(x => x.ViewModel.Product).WhereNotNull().ObserveOn(SynchronizationContext.Current).Subscribe(p =>
            {
                try
                {
                  
                    MainScrollView.Content = GetProductDetailContent(p);

                }
                catch (Exception ex)
                {
                    // Any exception while building the content is shown as the exception text in a
                    // red label instead of the product.
                    MainScrollView.Content = new Label { FontSize = 12, TextColor = Color.Red, Text = ex.ToString() };
                }
               
            });

            this.WhenAnyValue(x => x.ViewModel.Product.OrderState, x => x.ViewModel.Product.Product).WhereNotNull().Subscribe(x =>
            {
                // The second argument is false if either Action or Availability equals
                // "unavailable", and true otherwise.
                BottomActionButton.SetState(x.Item1, x.Item2.Action != "unavailable" && x.Item2.Availability != "unavailable");
            });

            if (App.IsDevelopmentBuild)
            {
                // Development builds only: an indicator is attached to the top of the page
                // content.
                Content.AddShoppingForIndicator(x => x.Top());
            }
        }

        View Build()
        {
            // Row 0 stretches and holds the activity indicator and the scroll view in the same
            // cell, with the scroll view declared later so it sits above; row 1 sizes to the
            // bottom button bar.
            return new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(GridLength.Star, GridLength.Auto),
                Children =
                {
                    new ActivityIndicator { IsRunning = true },
                    new ScrollView { BackgroundColor = AppColors.BackgroundColour }.Assign(out MainScrollView),

                    new StackLayout
                    {
                        Background = Color.White,

                        Children =
                        {
                            new Button { Text = "Manage NDSS Items", Command = ViewModel.ManageNdssItemsCommand }
                            .Bottom()
                            .SetStyle(SelrefenButtonStyle.Secondary)
                            .Assign(out ManageNdssItemsButton)
                            .AsyncWrapped()
                            .Bind(IsVisibleProperty, nameof(ViewModel.CanManageNdssItems)),

                            new ProductDetailPageAddButton(ViewModel)
                            .Bottom()
                            .Bind(IsVisibleProperty, nameof(ViewModel.NdssItemOrderRestriction), convert: (NdssOrderRestriction x) => x != NdssOrderRestriction.Restricted)
                            .Assign(out BottomActionButton),

                            new Button { Text = "In cart", Command = ViewModel.AddButtonTappedCommand }
                            .Bottom()
                            .SetStyle(SelrefenButtonStyle.Secondary)
                            .Bind(IsVisibleProperty, nameof(ViewModel.NdssItemOrderRestriction), convert: (NdssOrderRestriction x) => x == NdssOrderRestriction.Restricted)

                        }
                    }
                    .Row(1)
                    .Paddings(20, 8, 20, this is ProductDetailPageOutsideOfTabbedPage ? 20 : 8)
                }
            };
        }

        /// <summary>
        /// Builds a vertical list of views in display order; null entries for optional parts are
        /// allowed and filtered out before returning.
        /// </summary>
        View GetProductDetailContent(StoreProductViewModel vm)
        {
            StoreProductDetailsDTO p = vm.Product;
            // Prefers the "f_2d" image key and falls back to "f_3d"; if neither exists the source
            // is null.
            var imageSrc = p.Images.GetValueOrDefault("f_2d") ?? p.Images.GetValueOrDefault("f_3d");
            // Item1 is the highlight text, Item2 its colour (primary colour if absent) and Item3
            // an optional note shown under it.
            var highlight = vm.InformationHighlight;
            var children = new List<View>()
            {

               new Grid
               {

                   // The sale badge sits in the same grid cell as the image, so it overlays the
                   // image's top-left corner; a P0 percent such as 0.25 renders as "Save 25%".
                   Children =
                   {
                      new CachedImage{Source=imageSrc}.Margin(20,20).Height(190),
                      p.IsOnSale ? new Frame{CornerRadius=8, BackgroundColor = AppColors.SELREFENRed, Content=new Label
                      {
                          TextColor = Color.White,
                          Text = $"Save {p.PriceOnSaleDiscountPercent:P0}"
                      }.CenterVertical().Font(style:"Semibold", size: 16)}.Start().Top().Margins(-8, 20, -0).Height(40).Paddings(24, 0, 16, 0) : new ContentView{}
                      
                      
                   }

               },
               
               
               new Label { Text = p.Name }.Font(style: "Semibold", size: 20).Margin( horizontal: 20),
               new HighlightView { IsVisible = highlight.HasValue, FontFamily = "Semibold", Text = highlight?.Item1 ?? "", CornerRadius = 15, Colour = highlight?.Item2 ?? Styles.AppColours.Primary, FontSize = 12, Padding = new Thickness(20, 5), Margin=new Thickness(20,10,20,0) }.Margin(20, 0),
               new Label { IsVisible = highlight?.Item3 != null, TextColor = highlight?.Item2 ?? Styles.AppColours.Primary, Text = highlight?.Item3 ?? "", FontSize = 12 }.Margin(20, 4),


                new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 1, Children = {

                    new Label { TextColor = Styles.AppColours.SELREFENRed, Text = !vm.IsNdss ? vm.PriceDisplay.ToDollarCurrencyString().Remove(vm.PriceDisplay.ToDollarCurrencyString().Length-3) : "$TBC"}.Font(style: "Semibold", size: 20),

                    new Label { IsVisible = !vm.IsNdss, TextColor = Styles.AppColours.SELREFENRed, Text = vm.PriceDisplay.ToDollarCurrencyString().Substring(vm.PriceDisplay.ToDollarCurrencyString().Length - 2, vm.PriceDisplay.ToDollarCurrencyString().Length - (vm.PriceDisplay.ToDollarCurrencyString().Length - 2)) }.Margins(0, 3, 0, 0).Top()
                    .Font(style: "Semibold", size: 12),
                   


                   new Label { IsVisible = vm.IsNdss && !string.IsNullOrWhiteSpace(vm.Product?.Extensions?.NdssProductCode), TextColor = Styles.AppColours.TextColour, Text = $"NDSS #{vm.Product.Extensions.NdssProductCode}", HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions=LayoutOptions.FillAndExpand }.Top().Font(style: "Semibold", size: 20)
                }}.Margin( horizontal: 20),



               p.IsOnSale ? new Label { TextColor = AppColors.Accent, Text = "SAVE " + p.PriceOnSaleDiscountAmount?.ToDollarCurrencyString() }.Font(style: "Semibold", size: 14).Margin( horizontal: 20) : null,
               p.Rating.HasValue ? new ProductRatingSummaryView(this.Styles, 20, 18, isRatingNumberVisible: true) { Rating = p.Rating.Value, TotalRatings = p.RatingDistribution?.Sum(r => r.Value) }.Margin(horizontal: 20).WithNativeTouchEffect(() =>
               {
                   // The lambda reads RatingsSection when tapped, not when built, so it sees the
                   // section assigned further down in this method.
                   if (RatingsSection == null)
                       return;
                   // An expanded section is scrolled to the centre of the view; a collapsed one is
                   // toggled instead.
                   if (RatingsSection.IsExpanded)
                       MainScrollView.ScrollToAsync(RatingsSection, ScrollToPosition.Center, true);
                   else
                       RatingsSection.ToggleVisibility();
               }) : null
            };

                // A null Disclaimers dictionary gives no disclaimer views.
                foreach (var disclaimer in p.Disclaimers ?? new Dictionary<string, string>())
                {
                    // Entries keyed "#" are skipped and never shown.
                    if (disclaimer.Key is "#")
                        continue;

                    // First and last are judged against all keys, including "#", so when "#" is
                    // first or last no shown disclaimer gets that extra 10 margin.
                    var isFirst = disclaimer.Key == p.Disclaimers.Keys.First();
                    var isLast = disclaimer.Key == p.Disclaimers.Keys.Last();

                    children.Add (new HighlightView {  BorderColor = AppColors.Primary, BackgroundColor = Color.White, Text = disclaimer.Value ?? "", FontSize = 12 }.Center().FillHorizontal().Margins(20, isFirst ? 10 : 0, 20, isLast ? 10 : 0));
                }


                // Each detail section gets the same prescription flag, true only when the TGA
                // schedule is exactly "R".
                foreach (var section in p.Details)
                {
                    // The price is split for display: "$12.99" becomes "$12" in the large label,
                    // minus the last three characters, and "99" in the small raised label, the
                    // last two; NDSS items show "$TBC" and hide the cents.
                    var isRX = p.Extensions.TgaSchedule == "R";
                    children.Add(new ProductDetailSectionView(section, isRX));
                }

                // Ratings and reviews

                if (p.Rating != null)
                {
                    // The divider's -15 bottom margin takes back half of the 30 spacing before the
                    // reviews list, whose binding context comes from ViewModel.ProductReviews.
                    children.Add(new ProductDetailSectionView("Ratings & Reviews", new StackLayout
                    {
                        Spacing = 30,
                        Children =
                            {
                                new ProductRatingSummaryView(this.Styles, 20, 18, isRatingNumberVisible: true) { Rating = p.Rating.Value, TotalRatings = p.RatingDistribution?.Sum(r => r.Value) },
                                new ProductRatingDistributionView(this.Styles, starSize: 16, fontSize: 16){RatingDistribution = p.RatingDistribution},
                                new CachedImage { Source = Images.RatingsTrustMark, HeightRequest=40, WidthRequest=106, Aspect = Aspect.AspectFit }.Start(),
                                new BoxView { BackgroundColor = Color.FromHex("D7DAD7") }.Height(1).FillHorizontal().Margins(0, 0, 0, -15),

                                new ProductReviewsContentView(this.Styles).Bind(BindingContextProperty, nameof(ViewModel.ProductReviews))

                            }
                    }, false, false).Assign(out RatingsSection));
                }

                // Fixed legal note about pricing and availability, always added last whatever the
                // product.
                children.Add(new Frame { BackgroundColor = AppColors.BackgroundColour, Content = new Label { TextColor = AppColors.GreyWeb, Text = "Not all products available online are available in store. Savings calculated based on recommended retail price (RRP) provided by the supplier which may not necessarily be the previous in store or online price. Percentage savings calculated to the nearest 5% of actual savings. Due to our competitive pricing policy we may not have sold at RRP. Your Preferred Pharmacy reserves the right to not supply contrary to their professional and ethical obligations. " }.FontSize(12) }.Padding(20, 10));
                // Adds the non-null views to a top-aligned stack in list order, so the optional
                // sale-savings label and rating summary are left out when not built.
                return new StackLayout { BackgroundColor = Color.White }.Top().Invoke(s => children.Where(x => x != null).ForEach(c => s.Children.Add(c)));
        }
    }
}
