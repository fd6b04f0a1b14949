/*
 * Lays out the message lists as a pull-to-refresh CollectionView bound to the view model's
 * MessageLists. Its IsRefreshing is bound to IsBusy, so the spinner follows the view model's busy
 * state, and pulling runs RefreshIfNotAlreadyRefreshingCommand. Each row comes from StoreRow and
 * binds to one CustomerMessageListDTO. The row's time, its preview text and its unread badge all
 * come from that list's newest message, picked by LastMessage. The empty-view label shows when
 * there are no lists.
 */
using System.Linq;
using CustomerApi.Shared.DTO.Messaging;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Messaging.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Messaging
{
	/// <summary>
	/// One row per store the customer has a conversation with: store name, the latest message and
	/// the count of unread pharmacy messages. Tapping a row opens that store's conversation.
	/// </summary>
	public class MyMessagesPage : SelrefenDetailPage<MyMessagesViewModel>
	{
		public MyMessagesPage(MyMessagesViewModel viewModel, IStyles styles) : base(viewModel, styles)
		{
			SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "My messages");

			Content = new RefreshView
			{
				Command = ViewModel.RefreshIfNotAlreadyRefreshingCommand,
				Content = new CollectionView
				{
					BackgroundColor = Styles.AppColours.BackgroundColour,
					ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
					ItemTemplate = new DataTemplate(StoreRow),
					EmptyView = new Label
					{
						Text = "When you receive a message from your pharmacy, it will be available here.",
						FontSize = 14,
						TextColor = Styles.AppColours.GreyWeb
					}.Padding(34, 20).TextCenter()
				}.Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.MessageLists))
			}.Bind(RefreshView.IsRefreshingProperty, nameof(ViewModel.IsBusy));
		}

		/// <summary>
		/// Two rows by two columns: the store name and the time on top, the preview and the unread
		/// badge below. The time is compared and formatted in local time; a message from today
		/// shows as a lowercase time such as "2:05pm", and older ones in the "d MMM yyyy" form. The
		/// badge is hidden when the unread count is zero. The divider's negative margins cancel the
		/// 16 padding, so it spans the full row width along the bottom edge.
		/// </summary>
		private View StoreRow() => new Grid
		{
			BackgroundColor = Styles.AppColours.CardColour,
			Padding = 16,
			RowSpacing = 4,
			ColumnSpacing = 8,
			RowDefinitions = Rows.Define(Auto, Auto),
			ColumnDefinitions = Columns.Define(Star, Auto),
			Children =
			{
				new Label { FontSize = 16, FontFamily = Fonts.Semibold, TextColor = Styles.AppColours.Accent }
					.Bind(Label.TextProperty, nameof(CustomerMessageListDTO.StoreName)),

				new Label { FontSize = 12, FontFamily = Fonts.Regular, TextColor = Styles.AppColours.GreyWeb }
					.Column(1)
					.CenterVertical()
					.Bind(Label.TextProperty, ".", convert: (CustomerMessageListDTO x) => LastMessage(x) is { } m
						? m.CreatedAt.ToLocalTime().Date == System.DateTime.Today
							? m.CreatedAt.ToLocalTime().ToString("h:mmtt").ToLower()
							: m.CreatedAt.ToLocalTime().ToString("d MMM yyyy")
						: ""),

				new Label { FontSize = 14, FontFamily = Fonts.Regular, TextColor = Styles.AppColours.Primary, LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 2 }
					.Row(1)
					.Bind(Label.TextProperty, ".", convert: (CustomerMessageListDTO x) => LastMessage(x) is { } m ? m.OriginLabel() + m.Content : ""),

				new Label { FontSize = 12, FontFamily = Fonts.Semibold, TextColor = Color.White, BackgroundColor = Styles.AppColours.Accent }
					.Padding(8, 2)
					.Row(1).Column(1)
					.CenterVertical()
					.Bind(Label.TextProperty, ".", convert: (CustomerMessageListDTO x) => x.UnreadCount().ToString())
					.Bind(IsVisibleProperty, ".", convert: (CustomerMessageListDTO x) => x.UnreadCount() > 0),

				new BoxView { BackgroundColor = Color.FromHex("#D7DAD7"), HeightRequest = 1, VerticalOptions = LayoutOptions.End }
					.Row(1).ColumnSpan(2)
					.Margins(-16, 0, -16, -16)
			}
		}.WithNativeTouchEffect(ViewModel.ShowStoreMessagesCommand);

		/// <summary>
		/// Skips null messages and returns the one with the latest CreatedAt. It returns null for a
		/// null list, null messages or an empty list, and the bindings then show an empty string.
		/// </summary>
		private static CustomerMessageDTO LastMessage(CustomerMessageListDTO list) =>
			list?.Messages?.Where(m => m != null).OrderByDescending(m => m.CreatedAt).FirstOrDefault();
	}
}
