/*
 * Shows one store's profile inside a scroll view and hands the layout to StoreProfileView with the
 * same view model. The header title follows the view model's Store name and is set only once a
 * non-null store arrives.
 */
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.StoreLookup
{
	[ReloadParameter("StoreId", "DQQApHBa2wA")]
	public class StoreProfilePage : SelrefenDetailPage<StoreProfileViewModel>
	{
		ContentView TradingHoursGridContainer;
		Xamarin.Forms.Maps.Map Map;
		GridCardView MapCard;

		public StoreProfilePage(StoreProfileViewModel viewModel, IStyles styles) : base(viewModel, styles)
		{
			SetContent();
			SetBindings();
		}

		private void SetBindings()
		{
			this.WhenAnyValue(x => x.ViewModel.Store)
				.WhereNotNull()
				.Subscribe(x =>
				{
					SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, x.StoreName);
				});
		}

		void SetContent()
		{
			// Main content
			this.Content = new ScrollView
			{
				Content = new Grid
				{
					Children =
					{
						new StoreProfileView(ViewModel, Styles)
					}
				}
			};
		}
	}
}
