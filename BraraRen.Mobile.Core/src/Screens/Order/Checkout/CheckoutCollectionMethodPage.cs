/*
 * Builds the checkout step where the shopper chooses Click & Collect or Delivery, and wires it to
 * the view model. The page shows the store address or the delivery and billing addresses, lists
 * delivery options and warnings, and styles the Continue button. The constructor runs SetContent
 * first, which fills every view field through Assign(out ...), then SetBindings, whose
 * subscriptions dereference those fields. Picking a choice writes the collection method through
 * OrderService.UpdateOrder, and the new value comes back through WhenAnyValue to switch which
 * sections are visible.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Screens.Order.Views;
using ReactiveUI;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutCollectionMethodPage : CheckoutSequencePage<CheckoutCollectionMethodViewModel>
    {
		public Label CollectionMethodSourceAddressSectionLabel;
		public Label CollectionMethodSourceAddressValueLabel;
		private OrderTotalsView SummaryView;
		/// <summary>
		/// Created before the totals view and passed into it; it spans both rows of the outer grid.
		/// </summary>
		private View SummaryViewExpandedBackground;

		private AddressDetailsView BillingDetailsView;
		private AddressDetailsView DeliveryDetailsView;

		private BindableStackLayout CheckoutWarningsView;
		private BindableStackLayout DeliveryOptionsListView;

		private ActivityIndicator DeliveryOptionsLoadingIndicator;

		private ScrollView MainScrollView;

		/// <summary>
		/// Holds the delivery options heading, spinner and list; it is also the scroll target after
		/// an option is tapped.
		/// </summary>
		private View DeliveryOptionsView;

		private ChoicesWithContentView CollectionMethodSelectionView;

		/// <summary>
		/// Last row of the scroll content, used as the scroll target once a delivery-support check
		/// starts or ends.
		/// </summary>
		private View BottomSpacerView;

		public override CheckoutStage Stage => CheckoutStage.CollectionMethod;

		public CheckoutCollectionMethodPage (CheckoutCollectionMethodViewModel viewModel, BraraRen.Mobile.Core.Style.IStyles styles) : base (viewModel, styles) {
			SetContent ();
			SetBindings ();
		}

		private void SetBindings () {
			// Pickup
			ViewModel
			.WhenAnyValue (x => x.Order.CollectionMethod)
			.Subscribe (x => {
				// Any method other than Delivery counts as pickup here, so only the store address
				// block shows. With Delivery, only the delivery details view shows.
				var deliveryIsSelected = x == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery;
				CollectionMethodSourceAddressSectionLabel.Text = deliveryIsSelected ? "Delivery from" : "Click & Collect at";
				CollectionMethodSourceAddressSectionLabel.IsVisible = !deliveryIsSelected;
				CollectionMethodSourceAddressValueLabel.IsVisible = !deliveryIsSelected;
				DeliveryDetailsView.IsVisible = deliveryIsSelected;
			})
			.DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.Order.Store)
			.Subscribe (x => {
				// WhenAnyValue emits the current Store as soon as it is subscribed, so the label
				// is filled on first load as well as on later changes.
				CollectionMethodSourceAddressValueLabel.FormattedText = x.ToFormattedAddressString (14);
			})
			.DisposeWith (Disposables);

			// Item1 is the collection method, Item2 is BillTo, Item3 is the shared-address flag
			// and Item4 is the in-progress delivery consignment.
			ViewModel
			.WhenAnyValue (x => x.Order.CollectionMethod, x => x.Order.BillTo, x => x.Order.MyDeliveryAddressIsAlsoMyBillingAddress, x => x.InProgressDeliveryConsignment)
			.Subscribe (x => {
				// Billing
				BillingDetailsView.SetData (x.Item1, x.Item2, x.Item3);

				// Pickup always shows billing. Delivery shows billing only when the delivery
				// address is not also the billing address; for example, Delivery with the flag
				// true hides it.
				BillingDetailsView.IsVisible = x.Item1 == ShoppingApi.Shared.Enum.OrderConsignmentKind.Pickup || !x.Item3;
				// Warnings only apply to delivery orders.
				CheckoutWarningsView.IsVisible = x.Item1 == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery;

				// Options need an address to price against: either an in-progress consignment or a
				// saved ShipTo. ShipTo is read when this handler runs and is not one of the
				// observed values.
				DeliveryOptionsView.IsVisible = x.Item1 == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery && (x.Item4 != null || ViewModel.Order.ShipTo != null);
			})
			.DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.Order.CollectionMethod, x => x.Order.ShipTo, x => x.Order.MyDeliveryAddressIsAlsoMyBillingAddress, x => x.InProgressDeliveryConsignment)
			.Subscribe (x => {
				// Shipping
				DeliveryDetailsView.SetData (x.Item1, x.Item4 ?? x.Item2, x.Item3);
            })
            .DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.CanContinue)
			.ObserveOn (System.Threading.SynchronizationContext.Current)
			.Subscribe (x => {
				// Only the button's look changes here; ContinueCommand is assigned separately in
				// SetContent.
				SummaryView.ActionButton.SetStyle (x ? Screens.Scene.Models.SelrefenButtonStyle.Primary : Screens.Scene.Models.SelrefenButtonStyle.Disabled);
			})
			.DisposeWith (Disposables);

            ViewModel
			.WhenAnyValue (x => x.BillingIsInvalid)
			.Subscribe (x => {
				// Red marks an invalid billing address; otherwise the normal primary colour is
				// restored.
				BillingDetailsView.AddressLabel.TextColor = x ? Styles.AppColours.SELREFENRed : Styles.AppColours.Primary;
			})
			.DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.ShippingIsInvalid)
			.Subscribe (x => {
				DeliveryDetailsView.AddressLabel.TextColor = x ? Styles.AppColours.SELREFENRed : Styles.AppColours.Primary;
			})
			.DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.Warnings)
			.ObserveOn (System.Threading.SynchronizationContext.Current)
			.Subscribe (x => {
				// Assigning a new collection rebuilds the rows from the warnings template.
				CheckoutWarningsView.ItemsSource = x;
			})
			.DisposeWith (Disposables);

			ViewModel
			.WhenAnyValue (x => x.DeliveryOptions)
            .ObserveOn (System.Threading.SynchronizationContext.Current)
            .Subscribe (x => {
				// Each item must be a Selectable<DeliveryOption>, because the tap handler casts
				// its BindingContext to that type.
				DeliveryOptionsListView.ItemsSource = x;
            })
            .DisposeWith (Disposables);

			// Fires when the delivery-support check starts (true) and ends (false). The UI is
			// locked during the check and unlocked afterwards.
			this
			.WhenAnyObservable (x => x.ViewModel.CheckForDeliverySupportCommand.IsExecuting)
			.ObserveOn (System.Threading.SynchronizationContext.Current)
			.Subscribe (async x => {
				// Casting to View gives the array a common element type for the Continue button
				// and the selector grid.
				foreach (var view in new [] { SummaryView.ActionButton as View, CollectionMethodSelectionView.MainGrid } ) {
					view.FadeTo (x ? 0.5d : 1d);
					// Input is blocked while the check runs, so the shopper cannot continue or
					// switch method mid-check.
					view.InputTransparent = x;
				}

				DeliveryOptionsLoadingIndicator.IsRunning = x;
				DeliveryOptionsListView.FadeTo (x ? 0 : 1);

				// Waits briefly so the fades and layout changes have started before scrolling.
				await Task.Delay (250);

				// Brings the bottom of the content into view so the options or the spinner are
				// visible.
				MainScrollView.ScrollToAsync (BottomSpacerView, ScrollToPosition.MakeVisible, true);
			})
			.DisposeWith (Disposables);
		}

        private void SetContent () {
			var rower = new Rower ();

			Content = new Grid {
				RowSpacing = 0,
				RowDefinitions = Rows.Define<CheckoutUpsellGridRow> (
					(CheckoutUpsellGridRow.Content, GridLength.Star),
					(CheckoutUpsellGridRow.Summary, GridLength.Auto)
				),
				Children = {
					new ScrollView {
						// The nine Auto rows match the nine children placed with rower, in the
						// order they are declared.
						Content = new Grid {
							Padding = 20,
							RowSpacing = 4,
							ColumnDefinitions = Columns.Define (GridLength.Star, GridLength.Auto),
                            RowDefinitions = Rows.Define (
                                GridLength.Auto, // Collection method menu
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto,
								GridLength.Auto
							),
							BackgroundColor = Styles.AppColours.BackgroundColour,
							Children = {
								new ChoicesWithContentView (
									ViewModel.Disposables,
									ViewModel.WhenAnyValue (x => x.Order.CollectionMethod).Select(x => x as object), 
									x => ViewModel.OrderService.UpdateOrder (o => o.CollectionMethod = (ShoppingApi.Shared.Enum.OrderConsignmentKind)x, true),
									new ChoiceWithContent ("Click & Collect", ShoppingApi.Shared.Enum.OrderConsignmentKind.Pickup,
										() => CollectionMethodCalloutLabel (ViewModel.DeliveryIsAvailable ? "Click & Collect within 2 business hours*" : "Click & Collect only*", ViewModel.WhenAnyValue (x => x.IsClickCollectAvailable))
									),
									new ChoiceWithContent ("Delivery", ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery, () => CollectionMethodCalloutLabel ((ViewModel.Order?.DeliveryFeeFreeThreshold ?? ViewModel.Order?.DeliveryFees?.StandardDeliveryFreeThreshold) is {} threshold ? $"Orders over {threshold.ToDollarCurrencyStringWithoutCentsIfWhole ()} eligible for FREE standard delivery*" : ""), false, ViewModel.WhenAnyValue (x => x.DeliveryIsAvailable))
								) {
									// The callout area beneath the choices is styled here; both
									// choices' callout labels toggle its visibility.
									DisplayedContentArea = { BackgroundColor = Styles.AppColours.SELREFENGrassLight, HasShadow = false, CornerRadius = 10, Padding = new Thickness (20, 10) },
								}.Margins (bottom: IsAndroid ? 0 : 20).Row (rower.Curr ()).Assign (out CollectionMethodSelectionView), 

								new Label { Text = "", FontSize = 16, FontFamily = "Semibold" }.Row (rower.Next ()).Assign (out CollectionMethodSourceAddressSectionLabel),
								new Label () { }.Margins (bottom: 20).Assign (out CollectionMethodSourceAddressValueLabel).Row (rower.Next ()),

								new AddressDetailsView (ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery, ViewModel.EditAddressCommand, x => ViewModel.OrderService.UpdateOrder (o => o.MyDeliveryAddressIsAlsoMyBillingAddress = x, false)).Row (rower.Next ()).Assign (out DeliveryDetailsView).Top ().Margins (bottom: 10),

								new AddressDetailsView (ShoppingApi.Shared.Enum.OrderConsignmentKind.Pickup, ViewModel.EditAddressCommand).Row (rower.Next ()).Assign (out BillingDetailsView).Top ().Margins (top: 10, bottom: 10),

								new Grid {
									RowDefinitions = Rows.Define (GridLength.Auto, GridLength.Auto),
									RowSpacing = 0,
									Children = {
										new CheckoutSectionHeading ("Delivery options").Margins (bottom: 10),
										new ActivityIndicator { IsRunning = true }.Margin (40).Row (1).Center ().Assign (out DeliveryOptionsLoadingIndicator),
										new BindableStackLayout {
											Spacing = 10,
											ItemsTemplate = new DataTemplate (() => {
												// A tap on an unavailable option shakes it but is
												// still passed to SelectDeliveryOption, which
												// decides how to handle it.
												return new DeliveryOptionView ().WithNativeTouchEffect(async x => {
													var item = (Selectable<DeliveryOption>) x.BindingContext;

													if (!item.Item.Available) {
														new ShakeAnimation { StartFactor = 7.5 }.Animate (x);
                                                    }

													// The scroll waits for the selection to finish, so
													// the options section is repositioned after the list
													// has updated.
													await ViewModel.SelectDeliveryOption (item);

													MainScrollView?.ScrollToAsync (DeliveryOptionsView, ScrollToPosition.Start, true);
												});
											})
										}.Assign (out DeliveryOptionsListView).Row (1),
									}
								}.Assign (out DeliveryOptionsView).Margins (bottom: 10).Row (rower.Next ()),

								new BindableStackLayout {
									Spacing = 10,
									ItemsTemplate = new DataTemplate (() => {
										// Each warning row binds its glyph to "Icon" and its
										// message to "Text" on the item.
										return new Grid {
											ColumnDefinitions = Columns.Define (GridLength.Auto, GridLength.Star),
											RowDefinitions = Rows.Define (GridLength.Auto),
											ColumnSpacing = 8,
											Children = {
												new Label {
													// The icon font is fa6-solid; TranslationY nudges
													// the glyph down to line up with the message text.
													TextColor = Styles.AppColours.SELREFENOrange,
													FontFamily = "fa6-solid",
													FontSize = 16,
													TranslationY = 3
												}.Bind ("Icon"),
												new Label {
													TextColor = Styles.AppColours.Primary,
													FontSize = 14
												}.Column (1).Bind ("Text"),
											}
										};
									})
								}.Row (rower.Next ()).Assign (out CheckoutWarningsView),

								new BoxView { }.Height (80).Row (rower.Next ()),
								new BoxView { }.Height (10).Row (rower.Next ()).Assign (out BottomSpacerView),
							}
						}.AutoStackRows ()
					}.FillExpand ().Assign (out MainScrollView).Row (CheckoutUpsellGridRow.Content, CheckoutUpsellGridRow.Summary),

				OrderTotalsView.GetExpandedBackgroundView ().RowSpan (2).Assign (out SummaryViewExpandedBackground),

				new OrderTotalsView (false, SummaryViewExpandedBackground, true) { BindingContext = ViewModel, Expander = { ExpandAnimationLength = 0 }, ActionButton = { Text = "Continue", Command = ViewModel.ContinueCommand } }.Row (CheckoutUpsellGridRow.Summary).Bottom().Assign (out SummaryView)
			}
		};

			// The scroll view spans the summary row, so its bottom margin follows the totals
			// view's height to keep the last content visible above that panel.
			MainScrollView.Bind (View.MarginProperty, "Height", BindingMode.OneWay, convert: (double h) => new Thickness (0, 0, 0, h), source: SummaryView);
		}

		/// <summary>
		/// Builds the content for one choice. CollectionMethodSelectionView is referenced inside,
		/// so this must only run after that field is assigned. With no observable, the label is
		/// always visible.
		/// </summary>
		Label CollectionMethodCalloutLabel (string text, IObservable<bool> valid = null)
		{
			var label = new Label { Text = text, TextColor = Styles.AppColours.Primary, FontSize = 14, LineBreakMode = LineBreakMode.WordWrap }.CenterVertical ().FillExpandHorizontal ().TextCenter ();

			valid?.Subscribe (isValid => {
				label.IsVisible = isValid;
				// Both choices' callouts may write this same area's visibility, so the most recent
				// emission decides it.
				CollectionMethodSelectionView.DisplayedContentArea.IsVisible = isValid;
			});

			return label;
		}
    }
}
