/*
 * Lays out one suggestion group as a grid of two auto-sized rows: the group's name as a title,
 * then a horizontally scrolling list of product result views built from the group's products. Each
 * item view comes from the supplied factory and is sized to the target width. Its tap and its
 * button tap are bound to commands looked up on the grid's binding context.
 */
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using BraraRen.Mobile.Core.Screens.Product.Views;
using System;
using System.Collections.Generic;
using DynamicData;

namespace BraraRen.Mobile.Core.Screens.Product.SearchCarousel.Suggestions
{
    public class ProductSuggestionGroupView : Grid
    {
        private readonly Func<ProductSearchResultView> _resultViewFactory;

        public ProductSuggestionGroupView(ProductSuggestionGroupViewModel viewModel, double targetElementWidth,
            Func<ProductSearchResultView> resultViewFactory)
        {
            // These fields must be set before line-up of the children, because the GetChildren
            // iterator reads them while AddRange walks it.
            _resultViewFactory = resultViewFactory;
            // The fractional part of the width is dropped, so 180.7 becomes 180.
            _targetElementWidth = (int)targetElementWidth;
            _viewModel = viewModel;

            RowDefinitions = Rows.Define(
                Auto,
                Auto);

            // Main content
            Children.AddRange(GetChildren());

            this.Top();
        }

        private IEnumerable<View> GetChildren()
        {
            yield return new Label()
            {
                Text = _viewModel.SuggestionName,
                FontFamily = "Semibold",
                FontSize = 16
            }
                .Margin(20, 0).Row(0);


            // The header and footer boxes add 10 and 50 units of space before the first item and
            // after the last one.
            yield return new CollectionView
            {
                Header = new BoxView
                {
                    WidthRequest = 10
                },
                Footer = new BoxView
                {
                    WidthRequest = 50
                },
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 8
                },
                ItemTemplate = new DataTemplate(() =>
                {
                    // BindingContext is read when each item view is built, not when the grid is
                    // constructed. The "." parameter path passes the item's own binding context to
                    // the command.
                    var productList = _resultViewFactory().Width(_targetElementWidth)
                        .BindTapGesture("ShowProductDetailCommand",
                            BindingContext, ".")
                        .WithDisplayWarningsIndicatorOnProductName(true).WithButton(b =>
                        {
                            b.BindTapGesture("SuggestionTappedCommand",
                                BindingContext, ".");
                        });

                    return productList;
                }),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsSource = _viewModel.Products
            }.Height(345).Top().Row(1);
        }

        private readonly double _targetElementWidth;
        private readonly ProductSuggestionGroupViewModel _viewModel;
    }
}
