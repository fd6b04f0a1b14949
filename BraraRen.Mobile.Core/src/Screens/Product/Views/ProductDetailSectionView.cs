/*
 * Shows a collapsible section made of a divider, a title, a chevron and a detail area, which a tap
 * on the section shows or hides. Both public constructors go through the private one for layout,
 * then set the detail content and its starting visibility. ToggleVisibility flips the detail,
 * updates the chevron glyph, measures again and scrolls the enclosing scroll views to the detail.
 */
using System;
using System.Threading.Tasks;
using DynamicData;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{
    public class ProductDetailSectionView : Grid
    {
        ContentView DetailView;
        Label DetailIndicatorLabel;

        public bool IsExpanded => DetailView?.IsVisible ?? false;

        private ProductDetailSectionView(string title, bool startExpanded = false, bool toggleVisibilityOnDetailTap = true)
        {
            RowSpacing = 0;
            ColumnDefinitions = Columns.Define(Star, 60);
            RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto);
            Children.AddRange(new View[]
            {
                new BoxView { BackgroundColor = Color.FromHex("D7DAD7"), TranslationY = -1 }.Top().Height(1).Row(0).Column(0, 2),
                new Label { Text = title, Padding = new Thickness(20, 10), TranslationY = 2 }.CenterVertical().TextCenterVertical().Font("Semibold", 16).Row(0).Column(0),
                new Label { Text = startExpanded ? "chevron-up" : "chevron-down", Padding = new Thickness(20, 10) }
                .Font("fa6-solid").FontSize(12).Center().Row(0).Column(1).Assign(out DetailIndicatorLabel),
                new ContentView().Row(1).ColumnSpan(2).Assign(out DetailView).Margin(20, 4),
            });

            this.TapGesture(gr =>
            {
                gr.Tapped += (a, b) => ToggleVisibility();
            });

            // When detail taps should not toggle, the detail area gets its own tap recognizer with
            // no handler, separate from the section-wide one.
            if (!toggleVisibilityOnDetailTap)
            {
                DetailView.TapGesture(gr => { });
            }

        }

        public ProductDetailSectionView(string title, View detailView, bool startExpanded = false, bool toggleVisibilityOnDetailTap = true) : this(title, startExpanded, toggleVisibilityOnDetailTap)
        {
            DetailView.Content = detailView;
            DetailView.IsVisible = startExpanded;
        }

        /// <summary>
        /// The DTO's content label becomes the title, and the detail is a 14-point label of the
        /// trimmed content. A null Content gives a label with no text.
        /// </summary>
        public ProductDetailSectionView(ProductDetailsContentDTO content, bool startExpanded = false) : this(content.ContentLabel, new Label { Text = content.Content?.Trim(), CharacterSpacing = .2 }.Font("Regular", 14), startExpanded)
        {

        }

        public async void ToggleVisibility()
        {
            DetailView.IsVisible = !DetailView.IsVisible;
            DetailIndicatorLabel.Text = DetailView.IsVisible ? "chevron-up" : "chevron-down";

            // Measure is invalidated now and again after 100 ms, so the grid is sized again once
            // the changed visibility has been laid out.
            this.InvalidateMeasure();
            await Task.Delay(TimeSpan.FromSeconds(.1));
            this.InvalidateMeasure();

            // Walks every ancestor, not just the nearest, and asks each ScrollView it finds to
            // scroll the detail to its centre with animation; the scroll task is not awaited.
            for (Element p = Parent; p != null; p = p.Parent)
            {
                if (p is ScrollView scrollView)
                {
                    scrollView.ScrollToAsync(DetailView, Xamarin.Forms.ScrollToPosition.Center, true);
                }
            }
        }

    }
}
