/*
 * Builds a chat-style screen for messages with one store, entirely in code, and binds it to the
 * view model. The layout has a store-hours row, a day-grouped message list with pull-to-refresh,
 * and an editor with a send button. Reactive subscriptions on the view model fade the list out
 * while busy, scroll to the newest message after each reload, and switch the send button style.
 * Changes to the KeyboardView's Elevated state adjust the page margin and re-scroll. On Android,
 * OnAppearing and OnDisappearing switch the soft-input mode and attach or detach the SizeChanged
 * re-scroll.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Messaging;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Button = Xamarin.Forms.Button;
using ListView = Xamarin.Forms.ListView;
using ViewCell = Xamarin.Forms.ViewCell;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Messaging
{
	public class StoreMessagesPage : SelrefenDetailPage<StoreMessagesViewModel>
	{
		/// <summary>
		/// These fields are set by Assign(out ...) while the layout tree below is built, so they
		/// hold views before any subscription or event handler reads them.
		/// </summary>
		ListView _messagesListView = null!;
		ActivityIndicator _messageLoadingIndicator = null!;
		View _storeInfoView = null!;
		Button _sendMessageButton = null!;
		public StoreMessagesPage(StoreMessagesViewModel viewModel, Style.IStyles styles) : base(viewModel, styles)
		{
			OuterContent.BackgroundColor = Color.White;

			// The three rows are store info (Auto), the message list (Star) and the composer
			// (Auto). The loading indicator shares row 1 with the list and sits centred over it.
			Content = new ContentView
			{
				Content = new KeyboardView
				{
					RowSpacing = 0,
					RowDefinitions = Rows.Define(Auto, Star, Auto),
					BackgroundColor = styles.AppColours.BackgroundColour,
					Padding = 0,
					Children =
					{
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							Padding = 16,
							Spacing = 8,
							Children =
							{
								new Label
								{
									Text = "\uE345",
									FontSize = 18,
									FontFamily = "fa6-regular",
									TextColor = styles.AppColours.Accent
								}.CenterVertical(),
								new Label
								{
									FontSize = 14,
									FontFamily = "Regular",
									TextColor = styles.AppColours.TextColour
								}.CenterVertical()
								.Bind(Label.TextProperty, nameof(ViewModel.StoreHoursDisplay)),
							}
						}
						.Bind(Xamarin.Forms.VisualElement.IsVisibleProperty, nameof(ViewModel.StoreHoursDisplay), converter: new IsNotNullOrEmptyConverter())
						.Assign(out _storeInfoView),

						new ActivityIndicator
						{
							IsVisible = false,
							IsRunning = true,
						}.Row(1).Center().Assign(out _messageLoadingIndicator),

						new ListView
						{
							VerticalScrollBarVisibility = ScrollBarVisibility.Always,
							BackgroundColor = styles.AppColours.BackgroundColour,
							HasUnevenRows = true,
							IsGroupingEnabled = true,
							SeparatorVisibility = SeparatorVisibility.None,
							RefreshCommand = ViewModel.RefreshIfNotAlreadyRefreshingCommand,
							IsPullToRefreshEnabled = true,
							GroupHeaderTemplate = new DataTemplate(() =>
							{
								// The group key is compared with DateTime.Today by exact equality,
								// so only date-only keys can match. Today's key shows "Today", the
								// previous day's shows "Yesterday", and any other shows day, short
								// month name and year.
								return new ViewCell
								{
									View = new ContentView
									{
										BackgroundColor = styles.AppColours.BackgroundColour,
										Padding = new Thickness(16, 16, 16, 8),
										Content = new Label
										{
											TextColor = styles.AppColours.TextColour,
										}
										.CenterVertical()
										.FontSize(12)
										.Font("Semibold")
										.Bind<Label, DateTime, string>(Label.TextProperty,
											nameof(IGrouping<DateTime, CustomerMessageDTO>.Key),
											convert: (date) => date == DateTime.Today
												? "Today"
												: date == DateTime.Today.AddDays(-1)
													? "Yesterday"
													: date.ToString("d MMM yyyy")),
									}
								};
							}),
							ItemTemplate = new DataTemplate(() =>
							{
								// Each cell shows the sender and time on the first row and the
								// content across both columns below. The time is converted to
								// local time and lowercased, so 14:05 shows as "2:05pm", and a
								// null context shows an empty string. The separator's -16 margin
								// cancels the grid padding so the line spans the full cell.
								return new ViewCell
								{
									View = new Grid
									{
										BackgroundColor = Styles.AppColours.CardColour,
										Padding = 16,
										RowDefinitions = Rows.Define(Auto, Auto),
										RowSpacing = 8,
										ColumnDefinitions = Columns.Define(Star, Auto),
										Children =
										{
											new Label
											{
												// An Origin of exactly "customer" shows "You" in the
												// text colour. Any other value shows the page title
												// in the accent colour.
												FontSize = 14,
												FontFamily = "Semibold"
											}.CenterVertical()
											.Bind<Label, string, Color>(Label.TextColorProperty, nameof(CustomerMessageDTO.Origin),
												convert: (origin) => origin == "customer" ? Styles.AppColours.TextColour : Styles
													.AppColours.Accent)
											.Bind<Label, string, string>(Label.TextProperty, nameof(CustomerMessageDTO.Origin),
												convert: (origin) => origin == "customer" ? "You" : ViewModel.Title),

											new Label
											{
												TextColor = Styles.AppColours.GreyWeb,
												FontSize = 12,
												FontFamily = "Regular",
												LineBreakMode = LineBreakMode.TailTruncation
											}.Column(1)
											.CenterVertical()
											.Bind<Label, CustomerMessageDTO, string>(Label.TextProperty, ".",
												convert: x => x?.CreatedAt.ToLocalTime().ToString("h:mmtt").ToLower() ?? ""),

											new Label
											{
												TextColor = Styles.AppColours.Primary,
												FontSize = 14,
												FontFamily = "Regular"
											}.ColumnSpan(2)
											.Row(1)
											.Bind(Label.TextProperty, nameof(CustomerMessageDTO.Content)),

											new BoxView
											{
												BackgroundColor = Color.FromHex("#D7DAD7"),
												HeightRequest = 1,
												HorizontalOptions = LayoutOptions.Fill,
												VerticalOptions = LayoutOptions.End
											}.Row(1)
											.ColumnSpan(2)
											.Margin(-16)
										}
									}
									.Invoke(x =>
									{
										// The whole cell is tappable. If its binding context is
										// not a CustomerMessageDTO, the `as` cast passes null to
										// SelectMessage.
										x.WithNativeTouchEffect(() =>
										{
											return ViewModel.SelectMessage(x.BindingContext as CustomerMessageDTO);
										});
									})
								};
							}),
						}.Row(1)
						.Bind(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModel.GroupedStoreMessages))
						.Bind(ListView.IsRefreshingProperty, nameof(ViewModel.IsBusy))
						.Assign(out _messagesListView),

						new Grid
						{
							BackgroundColor = Styles.AppColours.CardColour,
							RowDefinitions = Rows.Define(Auto, Auto),
							Padding = 16,
							RowSpacing = 16,
							Children =
							{
								new Editor
								{
									// The editor's text flows into NewMessageContent, which the
									// subscription further down watches to restyle the send
									// button.
									BackgroundColor = Styles.AppColours.BackgroundColour,
									HeightRequest = 90,
									FontFamily = "Regular",
									FontSize = 16,
									TextColor = styles.AppColours.TextColour,
									Placeholder = "Type your message..."
								}
								.Bind(Editor.TextProperty, nameof(ViewModel.NewMessageContent)),
								
								new Button
								{
									Text = "Send"
								}.Bind(Button.CommandProperty, nameof(ViewModel.SendNewMessageCommand))
								.Assign(out _sendMessageButton)
								.InShadow(out _)
								.Row(1),
							}
						}.Row(2),

						new BoxView
						{
							BackgroundColor = styles.AppColours.BackgroundColour,
							HeightRequest = 2,
							HorizontalOptions = LayoutOptions.Fill,
							VerticalOptions = LayoutOptions.Start
						}.Row(2),
					}
				}.Invoke(x =>
				{
					// Only changes to Elevated are handled; every other property change on the
					// KeyboardView is ignored.
					x.PropertyChanged += async (a, args) =>
					{
						if (args.PropertyName == nameof(x.Elevated))
						{
							// The margin is pulled in at once for the elevated layout. It is reset
							// to zero in the closed branch.
							OuterContent.Margin = new Thickness(0, -20, 0, -40);
							// The store-hours row is hidden while elevated, which gives the list
							// more room.
							_storeInfoView.IsVisible = !x.Elevated;
							// The half-second wait lets the layout settle before scrolling, so the
							// scroll is measured against the new size.
							await Task.Delay(500);

							if (x.Elevated)
							{
								var message = ViewModel?.GroupedStoreMessages?.LastOrDefault();

								if (message is not null)
								{
									// Scrolls, without animation, to the last message of the last
									// day group so the newest message sits at the bottom.
									_messagesListView.ScrollTo(message.LastOrDefault(), message, ScrollToPosition.End, false);
								}
							}
							else
							{
								// Restores the zero margin that the elevated branch replaced.
								OuterContent.Margin = new Thickness(0, 0, 0, 0);
								var message = ViewModel?.GroupedStoreMessages?.LastOrDefault();
								if (message is not null)
								{
									_messagesListView.ScrollTo(message.LastOrDefault(), message, ScrollToPosition.End, false);
								}
							}
						}
					};
				})
			};

			// Each time the title changes, the header style is reapplied and the info button is
			// rebuilt. That button runs ShowStoreInfoCommand when touched.
			this.WhenAnyValue(x => x.ViewModel.Title)
			.Subscribe(x =>
			{
				SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContent, x);
				RightContentView = new Button
				{
					Padding = 0,
					Text = "\uF05A",
					Scale = 1.2,
					FontFamily = "fa6-solid",
					CornerRadius = 10
				}.Size(20)
					.CenterVertical()
					.WithNativeTouchEffect(ViewModel.ShowStoreInfoCommand!);
			}).DisposeWith(Disposables);

			// Only true values pass, so the list fades out over 100 ms when loading starts. Fading
			// back in is left to the GroupedStoreMessages subscription.
			this.WhenAnyValue(x => x.ViewModel.IsBusy)
				.Where(x => x)
				.ObserveOn(SynchronizationContext.Current!)
				.Subscribe(a =>
				{
					_messagesListView.FadeTo(0, 100);
				}).DisposeWith(Disposables);

			// Runs on the constructor's synchronization context because it touches views. Null
			// collections are filtered out.
			this.WhenAnyValue(x => x.ViewModel.GroupedStoreMessages)
				.WhereNotNull()
				.ObserveOn(SynchronizationContext.Current!)
				.Subscribe(async x =>
				{
					// An empty collection has no last group, so the hide, scroll and fade steps
					// are all skipped.
					var lastGroup = x?.LastOrDefault();
					if (lastGroup is not null)
					{
						// The list is hidden and the spinner shown so the jump to the bottom is
						// not visible.
						_messagesListView.Opacity = 0;
						_messageLoadingIndicator.IsVisible = true;

						// Waits one second so the list can lay out the new items before ScrollTo
						// runs.
						await Task.Delay(TimeSpan.FromSeconds(1));
						_messagesListView.ScrollTo(lastGroup.LastOrDefault(), lastGroup, ScrollToPosition.End, false);

						// The spinner is hidden only after the fade-in animation completes.
						await _messagesListView.FadeTo(1);

						_messageLoadingIndicator.IsVisible = false;
					}

				}).DisposeWith(Disposables);

			// Null or whitespace-only text counts as empty: "   " gives the Secondary style and
			// "hi" gives Primary. This only changes appearance, not whether the command runs.
			this.WhenAnyValue(x => x.ViewModel.NewMessageContent)
				.Select(x => string.IsNullOrWhiteSpace(x))
				.ObserveOn(SynchronizationContext.Current!)
				.Subscribe(isMessageEmpty => _sendMessageButton.SetStyle(isMessageEmpty ? SelrefenButtonStyle.Secondary : SelrefenButtonStyle.Primary)
				).DisposeWith(Disposables);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// With Resize, the Android window shrinks when the keyboard opens, which keeps the
			// composer visible and raises SizeChanged.
			if (IsAndroid)
			{
				Prism.PrismApplicationBase.Current.On<Android>()
					.UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

				if (IsAndroid)
				{
					// Attached on each appearance and detached in OnDisappearing, so paired calls
					// leave at most one handler attached.
					SizeChanged += OnSizeChanged;
				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (IsAndroid)
			{
				// Returns the soft-input mode to Unspecified so other pages are not left in Resize
				// mode.
				Prism.PrismApplicationBase.Current.On<Android>()
					.UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Unspecified);

				SizeChanged -= OnSizeChanged;
			}
		}

		/// <summary>
		/// Being async void, an exception escaping here would have no caller to observe it. The
		/// try/catch therefore discards any failure in the delay or scroll.
		/// </summary>
		async void OnSizeChanged(object sender, EventArgs e)
		{
			try
			{
				// Waits for the keyboard-driven resize to finish before scrolling back to the
				// newest message.
				await Task.Delay(TimeSpan.FromMilliseconds(500));
				var message = ViewModel?.GroupedStoreMessages?.LastOrDefault();
				if (message is not null)
				{
					_messagesListView.ScrollTo(message.LastOrDefault(), message, ScrollToPosition.End, false);
				}
			}
			catch (Exception) { }
		}
	}
}
