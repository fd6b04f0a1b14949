/*
 * Builds a product search screen: its header holds a text entry bound to the view model's search
 * text and placeholder, and its body is a ProductSearchWithCategoriesView that shares the same
 * view model and result-view factory. All setup runs in the constructor, after the base page has
 * set ViewModel and Styles.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Style;
using System;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product
{
    public class ProductSearchPage : SelrefenDetailPage<ProductSearchViewModel>
    {
        /// <summary>
        /// Holds the header entry, which the constructor captures through Assign.
        /// </summary>
        private Entry SearchEntry;
        private ImageButton SearchButton;
        protected override bool IncludeBottomPadding => false;

        public ProductSearchPage(ProductSearchViewModel viewModel, IStyles styles, Func<ProductSearchResultViewWithSponsoredRow> resultViewFactory) 
            : base(viewModel, styles)
        {
            ViewModel.IsInsideTabbedPage = false;
            ShouldRemoveBottomPadding = true;
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContent, "");
            // The header's back control shows a close glyph and pops the page through the view
            // model's command.
            TopHeaderBackButtonView.SetGlyph("close");
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;

            // Set up tab page icon
            Title = "My Shopping";
            // Special exception for the Search tab - we want a magnifying glass.
            IconImageSource = TabIcon.Create("search");

            var searchEntry = new StandardEntry()
            {
                TranslationY = IsAndroid ? -4 : 0,
                BackgroundColor = Styles.AppColours.BackgroundColour,
                FontSize = 16,
                TextColor = Styles.AppColours.Primary,
                Margin = new Xamarin.Forms.Thickness(0, 0),
                ReturnType = ReturnType.Done
            }.Top()
            .Bind(Entry.PlaceholderProperty, nameof(ProductSearchViewModel.SearchPlaceholderText), Xamarin.Forms.BindingMode.TwoWay)
            .Bind(Entry.TextProperty, nameof(ProductSearchViewModel.SearchText));

            // Assign stores the entry in SearchEntry and returns it, so one expression sets both
            // the field and the header content.
            TopHeaderContent = searchEntry.Assign(out SearchEntry);

            Content = new ProductSearchWithCategoriesView(ViewModel, Styles, resultViewFactory, true);
        }
    }
}
