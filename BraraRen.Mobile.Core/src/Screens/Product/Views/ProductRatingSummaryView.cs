/*
 * Shows a five-star rating with an optional numeric value, an optional glyph label and a review
 * count. SetContent replaces Content completely when Rating, TotalRatings or the binding context
 * changes. The constructor builds nothing, so content first appears on one of those changes, and a
 * null Rating leaves the view empty. Each star comes from GetStarView, which lays a clipped filled
 * star over an empty one so that fractional ratings show partly filled stars.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{
	public class ProductRatingSummaryView : ContentView
	{
		private readonly int _starSize;
		private readonly int _fontSize;
		private readonly IStyles _styles;
		private readonly bool _isRatingNumberVisible;
		private readonly bool _isTrustMarkVisible;

		public static BindableProperty RatingProperty = BindableProperty.Create(
			nameof(Rating), typeof(decimal?), typeof(ProductRatingSummaryView), null, BindingMode.OneWay, null,
			(bindable, oldValue, newValue) =>
			{
				(bindable as ProductRatingSummaryView)?.SetContent();
			});

		public decimal? Rating
		{
			get => (decimal?)GetValue(RatingProperty);
			set => SetValue(RatingProperty, value);
		}

		/// <summary>
		/// Rebuilding here as well covers bindings that resolve when the context is set, not only
		/// later property changes.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			SetContent();
		}

		public static BindableProperty TotalRatingsProperty = BindableProperty.Create(
			nameof(TotalRatings), typeof(int?), typeof(ProductRatingSummaryView), null, BindingMode.OneWay, null,
			(bindable, value, newValue) =>
			{
				(bindable as ProductRatingSummaryView)?.SetContent();
			});

		public int? TotalRatings
		{
			get => (int?)GetValue(TotalRatingsProperty);
			set => SetValue(TotalRatingsProperty, value);
		}

		public ProductRatingSummaryView(IStyles styles, int starSize = 20, int fontSize = 18, bool isRatingNumberVisible = true, bool isTrustMarkVisible = false)
		{
			_styles = styles;
			_starSize = starSize;
			_fontSize = fontSize;
			_isRatingNumberVisible = isRatingNumberVisible;
			_isTrustMarkVisible = isTrustMarkVisible;
		}

		private void SetContent()
		{
			// When TotalRatings has no value, the second column is given zero width, so the stars
			// take the whole row.
			Content = Rating is null ? null : new Grid
			{
				ColumnDefinitions = Columns.Define(GridLength.Auto, TotalRatings.HasValue ? GridLength.Star : 0),
				ColumnSpacing = 0,
				Children =
				{
					new StackLayout
					{
						// Each star gets Rating minus its index. Rating 3.4 gives 3.4, 2.4, 1.4,
						// 0.4 and -0.6, so the first three stars are full and the fourth is 40%
						// filled. The number label formats with one decimal, so 4 shows as "4.0".
						Orientation = StackOrientation.Horizontal,
						Children =
						{
							GetStarView(Rating.Value, _starSize),
							GetStarView(Rating.Value - 1, _starSize),
							GetStarView(Rating.Value - 2, _starSize),
							GetStarView(Rating.Value - 3, _starSize),
							GetStarView(Rating.Value - 4, _starSize),
							new Label{IsVisible = _isRatingNumberVisible, FontSize = _fontSize, FontFamily = "Regular", TextColor = _styles.AppColours.Primary, Text = $"{Rating:F1}", TranslationY=2}.Bottom().TextBottom().Paddings(2, 0, 0, 0),
							new Label{IsVisible = _isTrustMarkVisible, FontSize = _fontSize + 2, FontFamily = "fa6-solid", TextColor = _styles.AppColours.Primary, Text = "\uF058", TranslationY=2}.Center().TextCenter().Paddings(2, 0, 0, 0)
						}
					},
					new Label{FontSize = _fontSize, FontFamily = "Regular", TextColor = _styles.AppColours.Primary, Text = $"{TotalRatings} Reviews", TranslationY=2}.FillExpandHorizontal().TextEnd().Column(1)
				}
			}.FillHorizontal().Top();
		}

		private View GetStarView(decimal fill, int starSize)
		{
			// A fill of 1 or more uses the full width; otherwise the width is scaled, so starSize
			// 20 with fill 0.4 gives 8. The filled image keeps its full size, and its negative
			// right margin of -(20 - 8) = -12 lets it overhang the clipped container, which shows
			// only its left 8 units.
			var imageContainerWidth = Convert.ToDouble(fill >= 1 ? starSize : starSize * fill);
			return new Grid
			{
				Children =
				{
					new CachedImage {Source = Images.RatingStarEmpty}.Size(starSize),
					new ContentView()
					{
						IsClippedToBounds = true,
						HorizontalOptions = LayoutOptions.Start,
						WidthRequest = imageContainerWidth,
						Content = new CachedImage { Source = Images.RatingStarFilled }.Margins(0, 0, -(starSize - imageContainerWidth), 0).Size(starSize)
					}
				}
			}.Center();
		}
	}
}
