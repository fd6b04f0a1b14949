/*
 * Builds a shopping tab page that stacks a store header, a search entry and a product-and-category
 * view in a three-row grid. As the content scrolls, it collapses or restores the top headers.
 * Scroll deltas, a cleared category and an emptied search text all feed OnContentScrolled on the
 * captured UI context. The last two pass -50, which can only restore. _isHeaderCollapsed and
 * _lastHandledScrollEvent are shared by every call and decide which animation runs and how often.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Entry = Xamarin.Forms.Entry;

namespace BraraRen.Mobile.Core.Screens.Product
{
   
    public class TopLevelProductSearchPage : SelrefenPrimaryPage<ProductSearchViewModel>
    {
        private Entry SearchEntry;
        private ImageButton SearchButton;
        private Grid ContentGrid;
        private ProductSearchWithCategoriesView ProductAndCategoriesView;
        private OrderStoreHeaderView StoreHeader;

        /// <summary>
        /// Set when a collapse starts and cleared when a restore starts. OnContentScrolled reads it
        /// to pick a direction, so a collapse never repeats while the headers are already
        /// collapsed.
        /// </summary>
        private bool _isHeaderCollapsed;
        /// <summary>
        /// Time of the last collapse or restore. Because it is set at construction, no header
        /// change is handled during the first second of the page's life.
        /// </summary>
        private DateTimeOffset _lastHandledScrollEvent;
        protected override bool ExpectedPresentationIsTabbedHint => true;

       protected override bool PreventStatusBarColourOnFirstOnAppearing => true;
        public TopLevelProductSearchPage(ProductSearchViewModel viewModel, IStyles styles, Func<ProductSearchResultViewWithSponsoredRow> resultViewFactory) : base(viewModel, styles)
        {
            _lastHandledScrollEvent = DateTimeOffset.Now;
            ShouldRemoveBottomPadding = true;
            Title = "Shopping";
            IconImageSource = TabIcon.Create("search");
            PageNameLabel.Text = "Shopping";
            Content = new Grid
            {
                BackgroundColor = Color.White,
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Star),
                RowSpacing = 0,
                Children =
                {
                    new OrderStoreHeaderView() { ChangeButton = { Command = ViewModel.ChangeStoreCommand } }.Height(65).Assign(out StoreHeader),
                    new Frame()
                    {
                        Padding = new Thickness(10, 4),
                        CornerRadius = 6,
                        BackgroundColor = Color.White,
                        Content = new Grid()
                        {
                            ColumnSpacing = 20,
                            Children =
                            {
                               new StandardEntry()
                               {
                                    BackgroundColor = Styles.AppColours.BackgroundColour,
                                    FontSize = 16,
                                    TextColor = Styles.AppColours.Primary,
                                    Margin = new Thickness(10, 0,10,10),
                                    ClearButtonVisibility = ClearButtonVisibility.WhileEditing, 
                                    ReturnType = ReturnType.Done
                               }.Bind(Entry.PlaceholderProperty, nameof(ViewModel.SearchPlaceholderText), BindingMode.TwoWay)
                                .Bind(Entry.TextProperty, nameof(ViewModel.SearchText))
                                .Height(50)
                                .Assign(out SearchEntry),
                              
                            } 
                        }
                    }.Row(1),
                    new ProductSearchWithCategoriesView(ViewModel, this.Styles, resultViewFactory)
                        .Row(2)
                        .Assign(out ProductAndCategoriesView)
                }
            }.Assign(out ContentGrid);
            // ObserveOn uses the synchronization context that is current when the constructor
            // runs, so the handler's view changes run on that thread. Each subscription goes into
            // Disposables so it ends with the page.
            ProductAndCategoriesView.Scrolled.Select(x => x.VerticalDelta).ObserveOn(SynchronizationContext.Current).Subscribe(x => OnContentScrolled(x)).DisposeWith(Disposables);
            this.WhenAnyValue(x => x.ViewModel.SelectedProductCategory).Where(x => x == null).ObserveOn(SynchronizationContext.Current).Subscribe(x => OnContentScrolled(-50)).DisposeWith(Disposables); 
            this.WhenAnyValue(x => x.ViewModel.SearchText).Where(string.IsNullOrEmpty).ObserveOn(SynchronizationContext.Current).Subscribe(x => OnContentScrolled()).DisposeWith(Disposables);
        }

        /// <summary>
        /// Collapse needs a delta above 15 while expanded, and restore needs a negative delta
        /// beyond 10 while collapsed. For example, 20 collapses, -12 restores, and -8 does nothing,
        /// as does any call within one second of the last handled change.
        /// </summary>
        private async Task OnContentScrolled(double verticalDelta = -50)
        {
            try
            {
                if (DateTimeOffset.Now - _lastHandledScrollEvent < TimeSpan.FromSeconds(1)) return;

                // The top safe-area inset is subtracted from the slide distance and later added
                // back as padding, so collapsed content stays below the safe area.
                var safeTopInset = On<iOS>().SafeAreaInsets().Top;

                // Distance the content must move up to cover both headers: a header of 100, a
                // store header of 65 and an inset of 44 give 121.
                var height = HeaderContainerGrid.Height + StoreHeader.Height - safeTopInset;
                if (verticalDelta > 15 && !_isHeaderCollapsed)
                {
                    _lastHandledScrollEvent = DateTimeOffset.Now;
                    _isHeaderCollapsed = true;

                    // A negative bottom margin of the same amount lets the grid extend downward
                    // while it slides up, so no gap opens at the bottom during the animation.
                    ContentGrid.Margin = new Thickness(0, 0, 0, -height);

                    ProductAndCategoriesView.SelectedCategoryHeaderLabel.FontSize = 16;

                    await Task.WhenAll(
                        HeaderContainerGrid.TranslateTo(0, -HeaderContainerGrid.Height, 200),
                        HeaderContainerGrid.FadeTo(0, 200),
                        StoreHeader.FadeTo(0, 200),
                        ContentGrid.TranslateTo(0, -height, 200));

                    // After fading, the headers are hidden and their opacity is reset to 1, so the
                    // restore path only has to make them visible again.
                    HeaderContainerGrid.IsVisible = false;
                    HeaderContainerGrid.Opacity = 1;

                    StoreHeader.IsVisible = false;
                    StoreHeader.Opacity = 1;

                    // With the headers hidden, the grid already sits at the top, so the
                    // translation and margin are dropped and only the inset padding remains.
                    ContentGrid.TranslationY = 0;
                    ContentGrid.Margin = 0;
                    ContentGrid.Padding = new Thickness(0, safeTopInset, 0, 0);
                }
                else if (verticalDelta < 0 && Math.Abs(verticalDelta) > 10 && _isHeaderCollapsed)
                {
                    _lastHandledScrollEvent = DateTimeOffset.Now;
                    _isHeaderCollapsed = false;

                    // The grid is first placed at the collapsed offset with its padding removed,
                    // so showing the headers does not make it jump before it slides back to 0.
                    ContentGrid.TranslationY = -height;
                    ContentGrid.Padding = 0;

                    HeaderContainerGrid.IsVisible = true;
                    StoreHeader.IsVisible = true;

                    // The store header starts from wherever the header container grid currently
                    // sits, so both slide down together.
                    StoreHeader.TranslationY = HeaderContainerGrid.TranslationY;

                    ProductAndCategoriesView.SelectedCategoryHeaderLabel.FontSize = 20;

                    await Task.WhenAll(
                        HeaderContainerGrid.TranslateTo(0, 0, 200),
                        StoreHeader.TranslateTo(0, 0, 200),
                        ContentGrid.TranslateTo(0, 0, 200));
                }

            }
            catch (Exception)
            {
                // A failure in either animation puts every view back in the expanded layout and
                // clears the flag, so the next scroll starts from a known state.
                _isHeaderCollapsed = false;
                ContentGrid.TranslationY = 0;
                ContentGrid.Margin = 0;
                ContentGrid.Padding = 0;
                HeaderContainerGrid.IsVisible = true;
                StoreHeader.IsVisible = true;
                StoreHeader.TranslationY = 0;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // EnsureStoreSet runs on each appearance, but not on Android.
            if (!IsAndroid)
            {
                ViewModel?.EnsureStoreSet();
            }
        }
    }
}
