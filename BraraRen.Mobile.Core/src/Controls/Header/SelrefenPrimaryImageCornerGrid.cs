/*
 * Builds a header grid with 25 units of right padding. Its first row is exactly as tall as the
 * last known top safe-area inset and holds a half-transparent white strip across the full width.
 * The second, auto-height row shows a cached corner image 60 units tall, pinned to the top right.
 */
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Resources;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static BraraRen.Mobile.Core.Screens.Abstractions.Page.BasePage;
using Image = BraraRen.Mobile.Core.Resources.Images.Images;

namespace BraraRen.Mobile.Core.Controls.Header
{
	public class SelrefenPrimaryImageCornerGrid : Grid
	{
		public SelrefenPrimaryImageCornerGrid(ImageSource? image = null)
		{
			Padding = new Thickness(0, 0, 25, 0);
			RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition
					{
						// The inset is read once here, so later changes to
						// LastKnownSafeAreaTopInset do not resize this row.
						Height = LastKnownSafeAreaTopInset
					},
					new RowDefinition
					{
						Height = GridLength.Auto
					}
				};
			Children.Add(
				 new CachedImage
				 {
					 Aspect = Aspect.AspectFill,
					 Source = Image.CornerTopRightSmall,
				 }
				.Top()
				.Right()
				.Height(60)
				.Row(1)
			);
			Children.Add(
				new BoxView
				{ BackgroundColor = Color.White.MultiplyAlpha(0.5) }
				.Row(0)
				.FillExpandHorizontal()
			);
		}
	}
}
