/*
 * Builds a dashboard section that shows product suggestions as a horizontal carousel. When section
 * data arrives, OnSectionData reads the "suggestions" JSON entry into a ProductSuggestionsDTO and
 * wraps each product in a view model through the lazily resolved factory. It then rebuilds the
 * Content stack from scratch: a header, a horizontally scrolling row of result cells, and two
 * disclaimer blocks. Each cell takes its product view model as binding context, while its tap
 * commands bind against the handler's own BindingContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Essential.Interfaces.UtilityServices;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Screens.Product.SearchCarousel.Suggestions;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Style;
using MvvmHelpers;
using Sharpnado.Shadows;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard;

public class ProductSuggestionContentHandler : DashboardSectionHandler<StackLayout>, IRegisterAsSelf
{
    /// <summary>
    /// Wrapped in Lazy so the factory is only resolved when the first section's products are
    /// converted.
    /// </summary>
    private readonly Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> _storeProductViewModelFactory;
    private Func<ProductSearchResultViewWithSponsoredRow> _resultViewFactory;
    public StackLayout SuggestionsLayout => Content;
    public Func<StoreProductSummaryDTO, StoreProductSummaryViewModel> StoreProductViewModelFactory => _storeProductViewModelFactory.Value;
    /// <summary>
    /// Null until OnSectionData runs, then replaced with the newly built scroll view on every call.
    /// </summary>
    public ScrollView ScrollView;

    public ProductSuggestionContentHandler(
        DashboardStackContext context,
        Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> storeProductViewModelFactory,
        Func<ProductSearchResultViewWithSponsoredRow> resultViewFactory)
        : base(context)
    {
        Context = context;
        _storeProductViewModelFactory = storeProductViewModelFactory;
        _resultViewFactory = resultViewFactory;
        Content = new StackLayout().FillExpand();
    }

    public override async Task OnSectionData(CustomerApi.Shared.Dashboard.DashboardSection section)
    {
        await base.OnSectionData(section);
        // The section data must hold a "suggestions" entry boxed as a JsonElement, or this cast
        // throws before anything is rendered.
        var suggestions = JsonSerializer.Deserialize<ProductSuggestionsDTO>((JsonElement)section.SectionData.GetValueOrDefault("suggestions"));

        var group = new ProductSuggestionGroupViewModel
        {
            SuggestionName = suggestions.SuggestionName,
            SuggestionKind = suggestions.SuggestionKind,
            PreferredProductStyle = suggestions.PreferredProductStyle,
            PreferredResultsStyle = suggestions.PreferredResultsStyle,
            Products = suggestions.Products.Select(y => StoreProductViewModelFactory(y)).ToList()
        };

        // Clearing first means a repeated call replaces the section instead of appending a second
        // copy.
        SuggestionsLayout.Children.Clear();

        // Example: a context width of 400 gives 160-wide cells, so about two and a half cells fit
        // across the visible width.
        var cellWidth = Context.Width / 2.5;
        
        SuggestionsLayout.Children.Add(FormHelpers.DashboardSectionHeader(group.SuggestionName).Row(0)
            .Margins(left:20, top: 10, right: 20, bottom: -5));

        // Assign captures the inner horizontal stack as frame, which receives the cells below, and
        // stores the scroll view in the public field.
        SuggestionsLayout.Children.Add(new ScrollView 
        {
            Padding = new Thickness(15, 0),
            Orientation = ScrollOrientation.Horizontal,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            Content =  new StackLayout { Orientation = StackOrientation.Horizontal }.Assign(out var frame)
        }.Assign(out ScrollView));
        
        foreach (var p in group.Products)
        {
            // The factory returns a new view per product. Both tap gestures target commands on
            // this handler's BindingContext rather than on the product.
            var cell = _resultViewFactory().Width(cellWidth)
                .WithDisplayWarningsIndicatorOnProductName()
                .WithButton(b => 
                        b.BindTapGesture( "SuggestionTappedCommand", BindingContext, "."))
                    .BindTapGesture("ShowProductDetailCommand", BindingContext, ".");
            
            // Set after the bindings are configured, so the cell's data bindings resolve against
            // this product view model.
            cell.BindingContext = p;
            frame.Children.Add(cell);
        }
        
        // Added after the carousel, so the label advisory and the pricing text below sit
        // underneath the product row.
        SuggestionsLayout.Children.Add(new HighlightView
        {
            BorderColor = Styles.Instance.AppColours.Primary,
            BackgroundColor = Color.White,
            Text = "^Always read the label and follow the directions for use.",
            FontSize = 12
        }.Center().FillHorizontal().Margins(left: 20, top: 20, right: 20, bottom: 0));        
        
        SuggestionsLayout.Children.Add(new Frame
        {
            BackgroundColor = Styles.Instance.AppColours.BackgroundColour,
            Content = new Label
            {
                TextColor = Styles.Instance.AppColours.GreyWeb,
                Text = "Not all products available online are available in store. Savings calculated based on recommended retail price (RRP) provided by the supplier which may not necessarily be the previous in store or online price. Percentage savings calculated to the nearest 5% of actual savings. Due to our competitive pricing policy we may not have sold at RRP. Your Preferred Pharmacy reserves the right to not supply contrary to their professional and ethical obligations. "
            }.FontSize(12)
        }.Padding(20, 0));
    }
}
