/*
 * Builds the screen for adding or editing an address and ties it to AddOrEditMyAddressViewModel
 * through ReactiveUI. The constructor runs SetContent first, which builds the view tree and stores
 * key controls in fields. SetBindings then subscribes to view-model properties and changes those
 * controls' visibility, text and state. Text typed into the Address entry is bound to Query, and
 * SuggestionsResponse fills a result list. Tapping a result runs AddressSelectedCommand, and once
 * SelectedAddress is set a read-only card replaces the search entry; tapping that card clears the
 * selection. Mode and Context decide which footer buttons and switches remain.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BraraRen.DTO.Address;
using System.Threading;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Address;

[ReloadParameter("Context", AddOrEditAddressContext.MyAccount)]
public class AddOrEditMyAddressPage
	: SelrefenDetailPage<AddOrEditMyAddressViewModel>
{
	/// <summary>
	/// These fields are filled through Assign(out ...) in SetContent and read by SetBindings, so
	/// SetContent must have run before any subscription touches them.
	/// </summary>
	private SearchBar SearchBar;
	private ActivityIndicator ActivityIndicator;
	private CollectionView ResultsCollectionView;

	private View ResolvedAddressHeading;
	private View ResolvedAddressView;
	private View ResultsCollectionViewContainer;

	private View LabelEntry;
	private View CompanyNameEntry;
	private View ApartmentEntry;
	private FormEntry SearchAddressView;
	private Button SaveButton;
	private Button RemoveAddressButton;

	private View SetPrimaryAddressView;
	private View SaveAddressView;
	private StackLayout CommandStack;
	/// <summary>
	/// This is the view returned after AsyncWrapped and Margins, which is the object added to
	/// CommandStack, so removing it takes the Remove address button out of the footer.
	/// </summary>
	private View RemoveAddressButtonContainer;

	protected override bool ExpectedPresentationIsTabbedHint => true;
	protected override bool IncludeBottomPadding => false;

	public AddOrEditMyAddressPage( AddOrEditMyAddressViewModel viewModel, IStyles styles )
		: base( viewModel, styles )
	{
		SetHeaderStyle( SelrefenDetailPageHeaderStyle.More, "Address" );

		// Assign stores this indicator in the field, but SetContent later reassigns
		// ActivityIndicator to the one inside the Address entry, so the busy binding drives that
		// one.
		ActivityIndicator = new ActivityIndicator { IsRunning = true }.Right().Assign( out ActivityIndicator );
		ActivityIndicator.Color = Color.White;
		// The base page's busy indicator is hidden, so progress shows only through the page's own
		// indicator.
		BusyIndicator.IsVisible = false;

		// Order matters, because SetBindings dereferences controls that SetContent assigns.
		SetContent();
		SetBindings();
	}

	private void SetBindings()
	{
		// WhenAnyValue emits the current value first, so the header is corrected immediately:
		// MyAccount keeps the full "Address" header, and any other context gets the compact "Add
		// Address" one.
		this.WhenAnyValue( x => x.ViewModel.Context )
			.Subscribe(
				x =>
				{
					if ( x == AddOrEditAddressContext.MyAccount )
					{
						SetHeaderStyle( SelrefenDetailPageHeaderStyle.More, "Address" );
					}
					else
					{
						SetHeaderStyle( SelrefenDetailPageHeaderStyle.Compact, "Add Address" );
					}
				} );

		// add handling
		this.WhenAnyValue( x => x.ViewModel.Mode )
			.Where( x => x == AddOrEdit.Add )
			.ThrottleToUI( _ => TimeSpan.FromSeconds( 0.1 ) )
			.Subscribe(
				x =>
				{
					// Children.Remove returns false when the child is already gone, so a repeated
					// Add emission does no harm. The search entry gets focus because a new address
					// starts empty.
					RemoveAddressButton.IsVisible = false;
					RemoveAddressButtonContainer.IsVisible = false;
					CommandStack.Children.Remove( RemoveAddressButtonContainer );
					SearchAddressView.Entry.Focus();
					SaveButton.Text = "Add address";
				} );

		// SynchronizationContext.Current is read once, while the constructor runs SetBindings, so
		// the update is posted back to that context.
		this.WhenAnyValue( x => x.ViewModel.Mode )
			.Where( x => x == AddOrEdit.Edit )
			.ObserveOn( SynchronizationContext.Current )
			.Subscribe( x => SaveAddressView.IsVisible = false );

		// edit handling
		this.WhenAnyValue( x => x.ViewModel.Mode )
			.Where( x => x == AddOrEdit.EditNotDelete )
			.ThrottleToUI( _ => TimeSpan.FromSeconds( 0.1 ) )
			.Subscribe(
				x =>
				{
					// EditNotDelete hides both the save-address switch and removal, which leaves
					// only the save button in the footer.
					SaveAddressView.IsVisible = false;
					RemoveAddressButton.IsVisible = false;
					RemoveAddressButtonContainer.IsVisible = false;
					CommandStack.Children.Remove( RemoveAddressButtonContainer );
				} );

		// Busy is true while either command executes. A true value passes with no delay, while
		// false waits 50 ms, so a quick false-then-true flip does not hide the spinner between a
		// suggestion lookup and a selection.
		this.WhenAnyObservable( x => x.ViewModel.GetSuggestionsCommand.IsExecuting, x => x.ViewModel.AddressSelectedCommand.IsExecuting,
				( a, b ) => a || b )
			.ThrottleToUI(
				x => TimeSpan.FromSeconds( x ? 0 : .05 ) )
			.Subscribe(
				x =>
				{
					ActivityIndicator.IsRunning = x;
					// Dimming the list to 0.7 and making it input-transparent stops another
					// suggestion from being tapped while a command is still running.
					ResultsCollectionView.Opacity = x ? .7 : 1;
					ResultsCollectionView.InputTransparent = x;
				} )
			.DisposeWith( ViewModel.Disposables );

		this.WhenAnyValue( x => x.ViewModel.SelectedAddress )
			.Select( x => x != null )
			.Subscribe(
				x =>
				{
					// A selected address swaps the search entry for the heading and card. A null
					// selection swaps them back.
					ResolvedAddressHeading.IsVisible = x;
					ResolvedAddressView.IsVisible = x;
					SearchAddressView.IsVisible = !x;

				} );

		this.WhenAnyValue( x => x.ViewModel.SuggestionsResponse )
			.ObserveOn( SynchronizationContext.Current )
			.Select( x => x != null && x.Any() )
			.Subscribe(
				x =>
				{
					ResultsCollectionViewContainer.IsVisible = x;
				} );

		// Skip counts only null values, so the first null ever seen is ignored, whether it is the
		// initial value or a later clear from tapping the card; later nulls refocus the search
		// entry.
		this.WhenAnyValue( x => x.ViewModel.SelectedAddress )
			.Where( x => x == null )
			.Skip( 1 )
			.ObserveOn( SynchronizationContext.Current )
			.Subscribe( x => SearchAddressView.Entry.Focus() );

		this.WhenAnyValue( x => x.ViewModel.CanSave )
			.Subscribe(
				x =>
				{
					// Mode is read when CanSave changes, not observed. For example, CanSave true
					// in Edit gives a Primary "Update address" button, and CanSave false in Add
					// gives a Disabled "Add address" one.
					SaveButton.SetState(
						new SelrefenButtonState( x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled,
							ViewModel.Mode == AddOrEdit.Add ? "Add address" : "Update address" ) );
				} );

		// The Subject turns the entry's Focused and Unfocused events into a stream of true and
		// false values.
		var focuses = new Subject<bool>();

		SearchAddressView.Entry.Focused += ( sender, args ) => focuses.OnNext( true );
		SearchAddressView.Entry.Unfocused += ( sender, args ) => focuses.OnNext( false );

		focuses
			.Subscribe(
				isFocused =>
				{
					// While the search entry has focus, every other input is hidden. On unfocus,
					// the text entries return, Set as Primary returns only in MyAccount context,
					// and Save Address returns only in Checkout context.
					LabelEntry.IsVisible = !isFocused;
					CompanyNameEntry.IsVisible = !isFocused;
					ApartmentEntry.IsVisible = !isFocused;
					SetPrimaryAddressView.IsVisible = !isFocused && ViewModel.Context == AddOrEditAddressContext.MyAccount;
					SaveAddressView.IsVisible = !isFocused && ViewModel.Context == AddOrEditAddressContext.Checkout;
				} );
	}

	private void SetContent()
	{
		// Each child takes its grid row from rower through Curr() or Next(), so reordering
		// children or these calls changes which views share a row.
		var rower = new Rower();

		// The star row holds the scrolling form, and the auto row keeps the buttons pinned below
		// it on a white background.
		Content = new Grid
		{
			RowDefinitions = Rows.Define( Star, Auto ),
			Children =
			{
				new ScrollView
				{
					// RowSpacing is zero, so vertical gaps come only from each child's margins.
					Content = new Grid
					{
						RowSpacing = 0,

						Children =
						{
							new FormEntry( "Location Name", null )
								.Margins( left: 20, top: 10, right: 20, bottom: 0 )
								.Row( rower.Curr() )
								.Assign( out LabelEntry )
								.Bind( FormEntry.TextProperty, nameof( ViewModel.Label ) ),

							new FormEntry( "Company", null )
								.Margins( left: 20, top: 10, right: 20, bottom: 0 )
								.Row( rower.Next() )
								.Assign( out CompanyNameEntry )
								.Bind( FormEntry.TextProperty, nameof( ViewModel.Line3 ) ),

							new FormEntry( "Unit/Apartment #", null )
								{
									Entry =
									{
										ReturnType = ReturnType.Done
									}
								}
								.Margins( left: 20, top: 10, right: 20, bottom: 0 )
								.Row( rower.Next() )
								.Assign( out ApartmentEntry )
								.Bind( FormEntry.TextProperty, nameof( ViewModel.UnitApartment ) ),

							new ContentView
								{
									Padding = new Thickness( 20, 0 ),
									TranslationY = 0,

									Content = new CollectionView
										{
											ItemTemplate = new DataTemplate(
												() =>
												new Label
													{
														FontSize = 16,

														Padding = new Thickness( 10, 10 )
													}
													.BackgroundColor( Color.White )
													.Bind<Label, AddressSuggestionComponent, string>( "MainText", convert: x => x.Text )
													.BindTapGesture( nameof( ViewModel.AddressSelectedCommand ), ViewModel, "." ) ),

											ItemsLayout = new LinearItemsLayout( ItemsLayoutOrientation.Vertical ) { ItemSpacing = 1 }
										}
										.Top()
										.Bind( ItemsView.ItemsSourceProperty, nameof( ViewModel.SuggestionsResponse ) )
										.Assign( out ResultsCollectionView )
								}.Top()
								.Row( rower.Curr() + 2 )
								.Assign( out ResultsCollectionViewContainer ),

							new FormEntry( "Address", null )
									{
										Placeholder = "Type to search",

										RightEntryContentView =
										{
											IsVisible = true,

											Content = new ActivityIndicator { IsRunning = true }
												.Margins( right: 15 )
												.Assign( out ActivityIndicator )
										},
										Entry =
										{
											ReturnType = ReturnType.Done
										}
									}
									.Margins( left: 20, top: 10, right: 20, bottom: 0 )
									.Row( rower.Next() )
									.Bind( FormEntry.TextProperty, nameof( ViewModel.Query ) )
									.Assign( out SearchAddressView ),

							new Label
								{
									FontSize = 14,
									Text = "Address"

								}.Margins( left: 20, top: 10, right: 20, bottom: -4 )
								.Row( rower.Curr() )
								.Assign( out ResolvedAddressHeading ),

							new GridCardView( 20 )
								{
									Content =
									{
										Padding = new Thickness( 10, 15 ),
										ColumnDefinitions = Columns.Define( Star, Auto ),
										Children =
										{
											new Label { Text = "", FontSize = Device.GetNamedSize( NamedSize.Medium, typeof( Entry ) ) }
												.Bind<Label, GetPlaceDetailsResponseDTO, string>( nameof( ViewModel.SelectedAddress ), convert: place => place?.Address.FormattedDescriptionWithoutLine2AndLine3 ),

											new Label { Text = "edit", FontFamily = "fa6-regular", FontSize = 16, Margin = new Thickness( 10, 0 ) }
												.Column( 1 )
												.CenterHorizontal()
												.TextCenterVertical()
										}
									}
								}
								.Margins( left: 20, top: 10, right: 20, bottom: 0 )
								.Row( rower.Next() )
								.Top()
								.Assign( out ResolvedAddressView )
								.WithNativeTouchEffect( () => ViewModel.SelectedAddress = null ),

							new StackLayout
								{
									Orientation = StackOrientation.Horizontal,
									Children =
									{
										new Label
											{
												// This switch, bound to SetAsPrimary, is shown only
												// in MyAccount context whenever the search entry
												// loses focus.
												FontSize = 14,
												Text = "Set as Primary Address"
											}.Margins( left: 20, top: 20, right: 20, bottom: -4 )
											.LeftExpand()
											.CenterVertical(),

										new Switch()
											.Margins( left: 20, top: 25, right: 20, bottom: -4 )
											.Row( rower.Next() )
											.Right()
											.CenterVertical()
											.Bind( nameof( ViewModel.SetAsPrimary ) )
									}
								}
								.Row( rower.Next() + 1 )
								.Assign( out SetPrimaryAddressView ),

							new StackLayout
								{
									Orientation = StackOrientation.Horizontal,
									Children =
									{
										new Label
											{
												// This switch, bound to SaveAddress, is hidden by
												// Edit and EditNotDelete modes. On unfocus of the
												// search entry it is shown only in Checkout context.
												FontSize = 14,
												Text = "Save Address"

											}.Margins( left: 20, top: 20, right: 20, bottom: -4 )
											.LeftExpand()
											.CenterVertical(),

										new Switch()
											.Margins( left: 20, top: 25, right: 20, bottom: -4 )
											.Row( rower.Next() )
											.Right()
											.CenterVertical()
											.Bind( nameof( ViewModel.SaveAddress ) )
									}
								}
								.Row( rower.Next() + 1 )
								.Assign( out SaveAddressView ),
						}
					}
					.AutoStackRows()
				}
				.Row( 0 ),

				new ContentView
				{
					BackgroundColor = Color.White,

					Content = new StackLayout()
					{
						Spacing = 0,

						Children =
						{
							new Button { Text = "Add address", Command = ViewModel.SaveCommand }
								.Assign( out SaveButton )
								.AsyncWrapped()
								.Margins( left: 20, top: 10, right: 20, bottom: 0 ),

							new Button { Text = "Remove address", Command = ViewModel.DeleteCommand }
								.SetStyle( SelrefenButtonStyle.Destructive )
								.Assign( out RemoveAddressButton )
								.AsyncWrapped()
								.Margins( left: 20, top: 10, right: 20, bottom: 0 )
								.Assign( out RemoveAddressButtonContainer )
						}
					}
					.Assign( out CommandStack )
					.Margins( left: 0, top: 0, right: 0, bottom: 10 )
				}
				.Row( 1 )
			}
		};
	}

	/// <summary>
	/// The override adds nothing to the base behaviour, because all wiring is done once in the
	/// constructor.
	/// </summary>
	protected override void OnAppearing()
	{
		base.OnAppearing();
	}
}
