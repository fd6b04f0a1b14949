/*
 * Draws a rating histogram, one row for each entry of the RatingDistribution dictionary, with rows
 * in the dictionary's enumeration order rather than sorted by key. Changing the bindable property
 * runs SetContent, which clears the stack and rebuilds every row through GetDistributionLineView.
 * Each row shows the key, a star, a proportional bar and the entry's count. The bar is two frames
 * sharing one grid cell: an outlined track that stretches across the cell, and a filled frame
 * whose width follows the track's rendered width scaled by the entry's share of all counts.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{
    public class ProductRatingDistributionView : StackLayout
    {
        private readonly int _starSize, _fontSize;
        private readonly IStyles _styles;

        /// <summary>
        /// The change callback rebuilds the rows whenever a new value is assigned, including null.
        /// </summary>
        public static BindableProperty RatingDistributionProperty = BindableProperty.Create(
            nameof(RatingDistribution), typeof(Dictionary<int, int>), typeof(Grid), null, BindingMode.OneWay, null,
            (bindable, oldvalue, newvalue) =>
            {
                (bindable as ProductRatingDistributionView)?.SetContent();
            });

        public Dictionary<int, int> RatingDistribution
        {
            get => (Dictionary<int, int>)GetValue(RatingDistributionProperty);
            set => SetValue(RatingDistributionProperty, value);
        }

        /// <summary>
        /// starSize also sets the bar height to 0.75 of it, with a corner radius of half that
        /// height for rounded ends; for example, 16 gives a bar 12 high with radius 6.
        /// </summary>
        public ProductRatingDistributionView(IStyles styles, int starSize = 16, int fontSize = 16)
        {
            _styles = styles;
            _starSize = starSize;
            _fontSize = fontSize;
            Spacing = 14;
        }

        private void SetContent()
        {
            // A null distribution leaves the view with no rows.
            if (RatingDistribution is null)
            {
                Children.Clear();
                return;
            }

            Children.Clear();
            Children.AddRange(RatingDistribution.Select(r => GetDistributionLineView(r.Key)));
        }

        private View GetDistributionLineView(int key)
        {
            // This is the row's share of the total count, summed again for each row; for example,
            // counts {5:6, 4:3, 3:1} give key 4 a fill of 3 / 10 = 0.3.
            var fillPercentage = RatingDistribution[key] / (double)RatingDistribution.Sum(r => r.Value);
            // The key and star columns size to their content, the bar takes the remaining width,
            // and the count sits in a fixed column 40 wide so the bars line up across rows.
            return new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Auto, GridLength.Star, 40),
                ColumnSpacing = 6,
                Children =
                {
                    new Label{FontSize = _fontSize, FontFamily = "Regular", TextColor = _styles.AppColours.Primary, Text = $"{key}"}.Center().TextCenterVertical().Column(0),
                    new CachedImage {Source = Images.RatingStarFilled}.Center().Size(_starSize).Column(1),
                    new Frame {BorderColor = _styles.AppColours.Accent, HasShadow = false, CornerRadius = (float)(_starSize * 0.75 / 2)}.Height(_starSize * 0.75).FillHorizontal().CenterVertical().Column(2).Assign(out var backingFrame),
                    new Frame {BorderColor = _styles.AppColours.Accent, BackgroundColor = _styles.AppColours.Accent, HasShadow = false, CornerRadius = (float)(_starSize * 0.75 / 2)}.Height(_starSize * 0.75).Start().CenterVertical().Bind(VisualElement.WidthRequestProperty, nameof(Frame.Width), BindingMode.OneWay, convert: (double w) => w * fillPercentage, source: backingFrame).Column(2),
                    new Label{FontSize = _fontSize, FontFamily = "Regular", TextColor = _styles.AppColours.Primary, Text = $"{RatingDistribution[key]}"}.Center().TextCenterVertical().Column(3)
                }
            };
        }
    }
}
