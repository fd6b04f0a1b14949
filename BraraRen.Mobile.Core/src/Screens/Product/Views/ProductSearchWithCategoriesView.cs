/*
 * Builds a product search screen: a category header bar, a two-column results list, a "no results"
 * message and a category list. The results list, message and category list all sit in the same
 * grid row. View-model bindings choose which of them shows, mostly from CurrentResultCount: -1
 * shows categories, 0 shows the message. Reactive subscriptions set in the constructor dim and
 * fade the results while a search runs, show the disclaimer footer once results exist, and reset
 * the category list's scroll when the category changes. Scroll events from both lists are merged
 * into one public stream.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Product.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Sharpnado.MaterialFrame;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Product.Views;

/// <summary>
/// Screen view bound to a ProductSearchViewModel; all layout and subscriptions are created once, in
/// the constructor.
/// </summary>
public class ProductSearchWithCategoriesView : BaseContentView<ProductSearchViewModel>
{
    /// <summary>
    /// Falls back to a fresh, empty container when no view model is set, so DisposeWith calls below
    /// never receive null.
    /// </summary>
    public CompositeDisposable Disposables => ViewModel?.Disposables ?? new();
    
    /// <summary>
    /// These view fields are filled by the Assign(out ...) calls while Content is built, so they
    /// are only usable after that assignment in the constructor.
    /// </summary>
    private CollectionView ResultsCollectionView;
    private CollectionView CategoriesCollectionView;
    private View NoResultsMessageView;
    private View DisclaimerView;
    public Label SelectedCategoryHeaderLabel;

    /// <summary>
    /// Emits scroll events from either the results list or the category list; it is assigned at the
    /// end of the constructor.
    /// </summary>
    public IObservable<ItemsViewScrolledEventArgs> Scrolled;

    /// <summary>
    /// resultViewFactory is called once per realised result item by the item template;
    /// showSeparator only toggles the 1-unit BoxView under the header.
    /// </summary>
    public ProductSearchWithCategoriesView(ProductSearchViewModel viewModel, IStyles styles, Func<ProductSearchResultViewWithSponsoredRow> resultViewFactory, bool showSeparator = false) : base(viewModel, styles)
    {
        // Row 0 (Auto) holds the header bar and separator; row 1 (Star) stacks the results list,
        // empty message and category list, with later children drawn above earlier ones.
        Content = new Grid
        {
            BackgroundColor = styles.AppColours.BackgroundColour,
            RowDefinitions = Rows.Define(Auto, Star),
            RowSpacing = 0,

            Children =
            {
                new Grid
                {
                    // Tapping anywhere on this bar runs SelectPreviousProductCategoryCommand, not
                    // just the chevron; the bar itself is hidden while SelectedProductCategory is
                    // null.
                    BackgroundColor = Styles.AppColours.Accent,
                    Padding = new Thickness(16, 12),

                    Children =
                    {
                        new Label
                        {
                            // The text is drawn with the "fa6-solid" font family, so this string
                            // yields an icon glyph rather than readable text.
                            Text = "chevron-left", 
                            TextColor = Styles.AppColours.TextOnPrimaryColour,
                            FontFamily = "fa6-solid",
                            FontSize = 16
                        }
                        .Left()
                        .TextLeft()
                        .CenterVertical()
                        .TextCenterVertical()
                        .Bind(IsVisibleProperty, nameof(ViewModel.ShouldDisplayBackButton)),
                        
                        new Label
                        {
                            FontSize = 20,
                            TextColor = Styles.AppColours.TextOnPrimaryColour,
                            FontFamily = "Semibold"
                        }
                        .CenterHorizontal()
                        .CenterVertical()
                        .TextCenterVertical()
                        .Bind(Label.TextProperty, nameof(ViewModel.SelectedProductCategory), convert: (ProductCategoryDTO c) => c?.CategoryName)
                        .Assign(out SelectedCategoryHeaderLabel)
                    }
                }
                .Bind(IsVisibleProperty, nameof(ViewModel.SelectedProductCategory), convert: (object c) => c != null)
                .WithNativeTouchEffect(ViewModel.SelectPreviousProductCategoryCommand),
                
                new BoxView
                {
                    IsVisible = showSeparator,
                    HeightRequest = 1,
                    BackgroundColor = Styles.AppColours.BackgroundColour
                }.Top(),
                
                new CollectionView
                {
                    Opacity = 0.5,
                    ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                    {
                        VerticalItemSpacing = 2
                    },

                    ItemTemplate = new DataTemplate(() =>
                    {
                        // Each call makes a new result view; a tap on it targets
                        // ShowProductDetailCommand on the view model, with "." as the parameter
                        // path, so the tapped item's own binding context is the argument.
                        return resultViewFactory()
                            .BindTapGesture(nameof(ViewModel.ShowProductDetailCommand), ViewModel, ".")
                            .WithButton(b =>
                            {
                                // The add button's tap is wired to AddButtonTappedCommand with
                                // BindingContext as the source, as read when the template builds
                                // the item.
                                b.BindTapGesture(nameof(ViewModel.AddButtonTappedCommand), BindingContext, ".");
                            });
                    }),
                    
                    Header = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label().Font("Regular", 16)
                                .FillExpandHorizontal()
                                .Margin(10)
                                .CenterVertical()
                                .Bind(Label.TextProperty, nameof(ViewModel.CurrentResultCount), convert: (int count) => count == -1
                                    ? $"..."
                                    : $"({count:N0} items)"
                                ),
                            
                            new MaterialFrame
                            {
                                Padding = 0,
                                
                                Content = new Button
                                {
                                    Text = "Sort",
                                    Command = ViewModel.ChangeSortCommand,
                                }
                                .Height(32)
                                .Padding(28, 0)
                                .SetStyle(SelrefenButtonStyle.Secondary)
                                .Font("Regular", size: 14)
                            }
                            .Right()
                            .CenterVertical()
                            .Margin(10)
                        }
                    }.Bind(OpacityProperty, nameof(ViewModel.ExecutingSearchText), convert: (string q) => string.IsNullOrWhiteSpace(q) ? 0 : 1),

                    Footer = new StackLayout
                    {
                        IsVisible = false,
                        
                        Children =
                        {
                            new HighlightView()
                            {
                                // The whole footer starts hidden; the Results subscription below
                                // shows it only when the results collection has at least one item.
                                BorderColor = Styles.AppColours.Primary,
                                BackgroundColor = Color.White,
                                
                                Text = "^Always read the label and follow the directions for use.",
                                FontSize = 12
                            }
                            .Center()
                            .FillHorizontal()
                            .Margin(20, 0),
                            
                            new Frame
                            {
                                BackgroundColor = Styles.AppColours.BackgroundColour,
                                Content = new Label
                                {
                                    TextColor = Styles.AppColours.GreyWeb,
                                    
                                    Text = "Not all products available online are available in store. Savings calculated based on recommended retail price (RRP) provided by the supplier which may not necessarily be the previous in store or online price. Percentage savings calculated to the nearest 5% of actual savings. Due to our competitive pricing policy we may not have sold at RRP. Your Preferred Pharmacy reserves the right to not supply contrary to their professional and ethical obligations. "
                                }.FontSize(12)
                            }.Margins(20, 0, 20, 20),
                            
                            // Extra Padding
                            new ContentView
                            {
                                HeightRequest = 200
                            }
                        }
                    }.Assign(out DisclaimerView)
                    
                }
                .FillExpand()
                .Row(1)
                .Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.Results))
                .Assign(out ResultsCollectionView),

                new StackLayout
                {
                    IsVisible = false,
                    
                    Children =
                    {
                        new Label { Text = "No results found" }.Font("Semibold", 16).TextCenterHorizontal(),
                        new Label().Font("Regular", 16).TextCenterHorizontal().Bind(Label.TextProperty, nameof(ViewModel.NoResultsFoundMessage))
                    },
                    
                    Spacing = 24
                }.Row(1)
                .Padding(30, 60)
                .Bind(IsVisibleProperty, nameof(ViewModel.CurrentResultCount), convert: (int count) => count == 0)
                .Assign(out NoResultsMessageView),
        
                new CollectionView
                {
                    BackgroundColor = Color.White,
                    ItemTemplate = new DataTemplate(() => new Grid
                    {
                        Padding = new Thickness(16, 12),
                        
                        ColumnDefinitions = Columns.Define(Auto, Star, Auto),
                        ColumnSpacing = 0,
                        Children =
                        {
                            new CachedImage
                            {
                                // The icon hides when CategoryIcon is null or whitespace; Source
                                // binds OneTime, so later changes to an item's CategoryIcon are
                                // not picked up.
                                HeightRequest = 32,
                                WidthRequest = 32,
                                Aspect = Aspect.AspectFill,
                                Margin = new Thickness(0, 0, 12, 0),
                            }.CenterVertical().Bind(IsVisibleProperty, "CategoryIcon", convert: (string q) => !string.IsNullOrWhiteSpace(q))
                            .Bind(CachedImage.SourceProperty, "CategoryIcon", BindingMode.OneTime),
                                
                            new Label
                            {
                                HeightRequest = 32,
                                FontSize = 16,
                                TextColor = Styles.AppColours.TextColour,
                                FontFamily = "Semibold"
                            }.Bind(Label.TextProperty, "CategoryName", BindingMode.OneTime).CenterVertical().TextCenterVertical().Column(1),
                                
                            new Label
                            {
                                Text = "chevron-right", 
                                FontFamily = "fa6-solid", 
                                FontSize = 16,
                                
                            }.Right().TextRight().Column(2).CenterVertical().TextCenterVertical(),

                            new BoxView
                            {
                                HeightRequest = 1,
                                BackgroundColor = Color.FromHex("#D7DAD7")
                            }.ColumnSpan(3).Margins(-16, 0, -16, -12).Bottom()
                        }
                    }.WithNativeTouchEffect(ViewModel.SelectProductCategoryCommand)),
                    
                    SelectionMode = SelectionMode.None,
                    Footer = new ContentView { HeightRequest = 350 }
                }
                .Bind(IsVisibleProperty, nameof(ViewModel.CurrentResultCount), convert: (int count) => count == -1)
                .FillExpand()
                .Row(1)
                .Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.SelectedProductCategories))
                .Assign(out CategoriesCollectionView),
            }
        };
        
        // While a search runs the results are dimmed to 0.5 at once; when IsExecuting turns false
        // they fade back to full opacity, which also lifts the initial 0.5 set above.
        this.WhenAnyObservable(x => x.ViewModel.SearchProductsCommand.IsExecuting).Subscribe(x =>
        {
            // Returning here skips the fade, so a new search starting mid-fade snaps straight to
            // the dimmed state.
            if (x)
            {
                ResultsCollectionView.Opacity = 0.5;
                return;
            }
            
            ResultsCollectionView.FadeTo(1);
            
        });

        // The delay is picked per value: true (search started) passes with zero delay, hiding the
        // message at once, while false waits 0.25 s before showing it again.
        this.WhenAnyObservable(x => x.ViewModel.SearchProductsCommand.IsExecuting)
            .ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.FromSeconds(0.25))
            .Subscribe(x => NoResultsMessageView.Opacity = x ? 0 : 1);
        
        // Null Results are skipped, so the disclaimer keeps its last visibility until a non-null
        // collection arrives; an empty collection hides it.
        this.WhenAnyValue(x => x.ViewModel.Results)
            .WhereNotNull()
            .Select(x => x.Any())
            .Subscribe(x => DisclaimerView.IsVisible = x)
            .DisposeWith(Disposables);
        
        // WhenAnyValue also emits the current value on subscribe, so this scroll runs once at
        // start-up and again on every category change.
        this.WhenAnyValue(x => x.ViewModel.SelectedProductCategory).Subscribe(x =>
        {
            // Moves the category list back to its first item so a newly selected category's
            // children are shown from the top.
            CategoriesCollectionView.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
        });
        
        // Subscribers cannot tell which list scrolled; the hidden list is normally not scrolled,
        // so events come from whichever one is visible.
        Scrolled = Observable.Merge(ResultsCollectionView.Events().Scrolled, CategoriesCollectionView.Events().Scrolled);
        
        // Added only in development builds and applied to the finished Content grid.
        if (App.IsDevelopmentBuild) Content.AddShoppingForIndicator();
    }
}
