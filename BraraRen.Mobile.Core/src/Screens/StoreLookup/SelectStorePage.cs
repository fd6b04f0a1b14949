/*
 * Builds the store picker screen: a two-row grid with the store search content filling the top and
 * an expandable action panel pinned below it. The panel opens whenever the view model has a
 * selected store and closes when it is cleared. Its two buttons run the view model's store details
 * and shop commands. The view model's context decides the main button's caption, whether the
 * details button shows, and whether the header button closes or goes back.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Onboarding;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.StoreLookup.Views;
using BraraRen.Mobile.Core.Services.TokenLookup;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.StoreLookup
{
	public class SelectStorePage : SelrefenDetailPage<SelectStoreViewModel>
	{
		protected override bool IncludeBottomPadding => false;

		Expander OptionsPanel;
		Button ShopAtStoreButton;
		Button ViewStoreDetailsButton;

		public SelectStorePage(SelectStoreViewModel viewModel, IStyles styles) : base(viewModel, styles)
		{
			SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Select store");

			TopHeaderBackButtonView.SetGlyph("close");
			// These header settings are replaced by the Context subscription in SetBindings,
			// because WhenAnyValue emits the current value as soon as it subscribes.
			TopHeaderBackButtonView.Command = ViewModel.PopCommand;
			SetContent();
			// SetContent must run first, because the subscriptions touch OptionsPanel and both
			// buttons, which are only assigned while the content is built.
			SetBindings();
		}

		void SetBindings()
		{
			this.WhenAnyValue(x => x.ViewModel.SelectedStore)
				.Subscribe(x =>
				{
					OptionsPanel.IsExpanded = x != null;
					// This only restyles the button; the shop command stays bound, and ShopAtStore
					// itself turns away stores without online shopping.
					ShopAtStoreButton.SetStyle(x?.OnlineShoppingAvailable == true ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled);
				});

			this.WhenAnyValue(x => x.ViewModel.Context)
				.Subscribe(x =>
				{
					ShopAtStoreButton.Text = x == SelectStoreContext.CartStoreSelector ? "Shop at store" : "Select Store";
					ViewStoreDetailsButton.IsVisible = x == SelectStoreContext.OrderStore;
					TopHeaderBackButtonView.SetGlyph(x == SelectStoreContext.CartStoreSelector ? "close" : "chevron-left");
					TopHeaderBackButtonView.Command = x == SelectStoreContext.CartStoreSelector ? ViewModel.PopCommand : ViewModel.GoBackCommand;
				});
		}

		void SetContent()
		{
			Grid grid = new Grid { RowSpacing = 0 };
			grid.RowDefinitions = Rows.Define(GridLength.Star, GridLength.Auto);

			grid.Children.Add(new SelectStoreContentView(ViewModel.ContentViewModel, Styles, () => new StoreLookupForOrderStoreOptionView())
				.Row(0));

			grid.Children.Add(
				new Expander { AnimationEasing = Easing.CubicOut }
				.Row(1)
				.Assign(out OptionsPanel)
				.Apply(x =>
				{
					// The inset is read once while the panel is built, so the padding keeps the
					// bottom safe area known at that moment.
					double bottomPadding = LastKnownSafeAreaInsets.Bottom;

					x.Content = new StackLayout
					{
						Padding = new Thickness(20, 20, 20, bottomPadding),
						BackgroundColor = Color.White,
						Children =
						{
							new Button { Text = "View store details" }
							.SetStyle(SelrefenButtonStyle.Secondary)
							.BindCommand(nameof(ViewModel.ViewStoreDetailsCommand), source: ViewModel)
							.Assign(out ViewStoreDetailsButton),

							new Button { Text = "Shop at store" }
							.SetStyle(SelrefenButtonStyle.Primary)
							.BindCommand(nameof(ViewModel.ShopAtStoreCommand), source: ViewModel)
							.Assign(out ShopAtStoreButton),
						}
					};
				}));

			Content = grid;
		}
	}
}
