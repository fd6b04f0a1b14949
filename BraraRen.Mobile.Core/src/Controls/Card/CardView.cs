/*
 * Wraps content in a gray drop shadow around a rounded, zero-padding Frame. The two card types put
 * a padded, card-coloured ContentView or Grid inside that frame and redirect Content to it, so
 * callers work with the innermost view rather than the frame. ShadowView's Content setter also
 * copies the inner view's layout options onto the shadow container. InShadow wraps any view and
 * hands the view back through an out parameter.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Style;
using Sharpnado.Shades;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.Card
{
	public class CardView : ShadowView<ContentView>
	{
		private readonly ContentView _innerContentView;
		public CardView(int padding = 20)
			: base(6)
		{
			_innerContentView = new ContentView
			{
				Padding = padding,
				BackgroundColor = Styles.Instance.AppColours.CardColour
			};

			base.Content = _innerContentView;
		}

		/// <summary>
		/// Hiding the base Content makes assignments go inside the padded inner view instead of
		/// replacing it.
		/// </summary>
		public new View Content
		{
			get => _innerContentView.Content;
			set => _innerContentView.Content = value;
		}
	}

	/// <summary>
	/// Use this view if your content will require views to access its Children collection.
	/// </summary>
	public class GridCardView : ShadowView<Grid>
	{
		private readonly Grid _innerContentView;
		/// <summary>
		/// Unlike CardView, the padding is scaled by Styles.FontSizeMultiplier; for example, 20
		/// with a multiplier of 1.5 gives 30.
		/// </summary>
		public GridCardView(int padding = 20)
			: base(6)
		{
			_innerContentView = new Grid
			{
				Padding = padding * Styles.FontSizeMultiplier,
				IsClippedToBounds = false,
				BackgroundColor = Styles.Instance.AppColours.CardColour
			};

			base.Content = _innerContentView;
		}

		public new Grid Content => _innerContentView;
	}

	public class ShadowView<TInnerView> : Shadows where TInnerView : View
	{
		public ShadowView(int cornerRadius = 6)
		{
			this.CornerRadius = cornerRadius;
			this.Shades = new List<Shade>
			{
				new Shade
				{
					Color = Xamarin.Forms.Color.Gray,
					Opacity =0.4,
					BlurRadius = 4,
					Offset = new Point(1, 2)
				}
			}.AsReadOnly();

			base.Content = new Frame
			{
				CornerRadius = cornerRadius,
				Padding = 0,
				HasShadow = false
			};
		}

		public new TInnerView Content
		{
			// Both casts rely on base.Content still being the Frame set in the constructor, or
			// they throw InvalidCastException.
			get => (TInnerView)((Frame)base.Content).Content;
			set
			{
				((Frame)base.Content).Content = (View)value;
				// The wrapper takes the inner view's alignment, so it is laid out the way the
				// inner view asked to be.
				HorizontalOptions = value.HorizontalOptions;
				VerticalOptions = value.VerticalOptions;
			}
		}
	}

	public static class ShadowExtensions
	{
		public static ShadowView<TInnerView> InShadow<TInnerView>(this TInnerView innerView, out TInnerView assign)
			where TInnerView : View
		{
			var shadow = new ShadowView<TInnerView>() { Content = innerView };
			shadow.IsClippedToBounds = false;
			assign = innerView;
			return shadow;
		}
	}
}
