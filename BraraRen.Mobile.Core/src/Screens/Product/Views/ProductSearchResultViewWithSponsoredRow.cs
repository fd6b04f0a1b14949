/*
 * Adds a top grid row holding a label that is visible only when the bound item reports
 * IsSponsored, and shifts the existing children down one row.
 */
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{
	public class ProductSearchResultViewWithSponsoredRow : ProductSearchResultView
	{
		public ProductSearchResultViewWithSponsoredRow (Style.IStyles styles) : base (styles)
		{
			// Shift before adding the label so the label itself stays in row 0.
			foreach (var v in MainGrid.Children) {
				Grid.SetRow (v, Grid.GetRow (v) + 1);
			}

			MainGrid.RowDefinitions.Insert (0, new RowDefinition { Height = GridLength.Auto });

			MainGrid.Children.Insert (0, new Label { TextColor = AppColors.GreyWeb, Text = "Sponsored" }
									.Start ()
									.TextLeft ()
									.Font ("Regular", 9)
									.Margins (0,-3,0,0)
									.Bind (
										VisualElement.OpacityProperty,
										nameof (IHaveSponsoredFlag.IsSponsored),
										convert: (bool @is) => @is ? 1 : 0
									)
									.Row(0));

			// Grow the requested height to fit the extra row.
			Content.HeightRequest += 14;

		}
	}
}
