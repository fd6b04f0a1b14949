/*
 * Builds the notification history screen in code: a pull-to-refresh list of notification cards and
 * an error label, stacked in the same grid row. Refreshing runs the view model's FetchCommand, and
 * the list binds to the view model's sorted Notifications collection. Each card shows a timestamp,
 * an icon chosen from keywords in the title, the title itself and the body. The page hands its
 * refresh view, error label and busy indicator to a ScreenStateManager through the
 * IScreenStateView members.
 */
using CustomerApi.Shared.DTO;
using BraraRen.DTO.NotificationHistory;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory;

public class MyNotificationHistoryPage : SelrefenDetailPage<MyNotificationHistoryViewModel>, IScreenStateView<GetNotificationHistoryResponseDTO>
{
    /// <summary>
    /// Values shown in the icon-font label, chosen by getNotificationCategoryIcon.
    /// </summary>
    private static class NotificationCategoryIcon
    {
	public const string ScriptList = "list";
	public const string Health = "\uF499";
	public const string Order = "receipt";
    }

    public MyNotificationHistoryPage(MyNotificationHistoryViewModel viewModel, IStyles styles) : base(viewModel,
	styles)
    {
	// The manager receives this page as its IScreenStateView, so it reaches the views below
	// through the explicit interface properties. AlwaysShowMainContent is passed through without
	// further handling here.
	ScreenStateManager = new(this, viewModel, Disposables) {AlwaysShowMainContent = true};
	ShouldRemoveBottomPadding = false;
	SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Notification Centre");
	SetContent();
    }

    protected override bool ExpectedPresentationIsTabbedHint => true;
    protected override bool IncludeBottomPadding => false;

    /// <summary>
    /// These explicit implementations expose the fields that SetContent fills, so they read the
    /// current field value rather than a copy taken at construction.
    /// </summary>
    View IScreenStateView<GetNotificationHistoryResponseDTO>.MainContent => RefreshView;
    View IScreenStateView<GetNotificationHistoryResponseDTO>.ErrorContent => ErrorContent;
    ActivityIndicator IScreenStateView<GetNotificationHistoryResponseDTO>.LoadingContent => BusyIndicator;
    public ScreenStateManager<GetNotificationHistoryResponseDTO> ScreenStateManager { get; set; }

    public View ErrorContent;
    public View ItemsCollectionView;
    public RefreshView RefreshView;

    private void SetContent()
    {
	// Row 0 is Auto-sized and has no children. The refresh view and the error label both sit in
	// row 1 and overlap, and Assign stores each one in its field for the interface properties.
	Content = new Grid
	    {
		BackgroundColor = Styles.AppColours.BackgroundColour,
		RowSpacing = 0,
		RowDefinitions = Rows.Define(Auto, Star),
		Children =
		{
		    NotificationsList().Row(1).Assign(out RefreshView),
		    ErrorView().Row(1).Assign(out ErrorContent)
		}
	    }
	    .Fill();
    }

    private RefreshView NotificationsList()
    {
	// Pulling down runs FetchCommand directly.
	var refreshView = new RefreshView {Command = ViewModel.FetchCommand};

	// Each item is bound with "." as its context, so the converters below receive the whole
	// NotificationDTO.
	var collectionView = new CollectionView
		{
		    ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
		    ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
		    ItemTemplate = new DataTemplate(() =>
			new ContentView
			    {
				Content = new MaterialFrame()
				    {
					Margin = new(20, 10),
					CornerRadius = 6,
					BackgroundColor = Styles.AppColours.CardColour,
					Padding = 16,
					Content = new Grid
					    {
						RowDefinitions = Rows.Define(Auto, Auto, Auto),
						RowSpacing = 10,
						Children = {
						    new Label
							    {
								// The timestamp shows a lowercased time such as "3:05pm" when
								// SubmittedAt falls on today's local date, and otherwise a day,
								// short month and year. It is hidden when SubmittedAt is null.
								TextColor = Styles.AppColours.Primary,
								FontSize = 12,
								FontFamily = "Regular",
								LineBreakMode = LineBreakMode.NoWrap
							    }.Bind(Label.TextProperty, ".", convert: (NotificationDTO x) => (x?.SubmittedAt == null ? "" :
								((x.SubmittedAt.Value.ToLocalTime().Date == DateTime.Today) ? x.SubmittedAt.Value.ToLocalTime().ToString("h:mmtt").ToLower() : x.SubmittedAt.Value.ToLocalTime().ToString("d MMM yyyy"))))
							    .Bind(Label.IsVisibleProperty, ".", convert: (NotificationDTO x) => (x != null && x.SubmittedAt.HasValue))
							    .Row(0),
						    new Grid
							{
							    ColumnSpacing = 10,
							    ColumnDefinitions = Columns.Define(Auto, Star),
							    Children = {
								new Label
									{
									    // This label uses the icon font, so the converter turns
									    // the title into an icon value; an empty result leaves the
									    // column empty.
									    FontSize = 16,
									    TextColor = Styles.AppColours.Accent,
									    FontFamily = "fa6-regular",
									}.Bind(Label.TextProperty, "Title", convert: (string x) => getNotificationCategoryIcon(x))
								    
								    .CenterVertical()
								    .Column(0),
								new Label
									{
									    FontSize = 16,
									    TextColor = Styles.AppColours.Accent,
									    FontFamily = "Semibold",
									}
									.Bind(Label.TextProperty, "Title")
									.CenterVertical()
									.Column(1)
								    

							    }
						    }.Row(1),
						    new Label
						    {
							TextColor = Styles.AppColours.Primary,
							FontSize = 14,
							FontFamily = "Regular",
						    }.Bind(Label.TextProperty, "Body")
								    .Row(2)
                                                        
						}
					}
				}
			    }
			)
		};

	// Shown when the bound Notifications collection has no items.
	collectionView.EmptyView = new Label
	{
	    FontSize = 14,
	    Text = "EMPTY",
	}.Padding(34, 10);

	collectionView.Footer = new BoxView().Height(10);
	// Binds by property name against the page's binding context; the collection is kept in
	// ItemsCollectionView.
	refreshView.Content = collectionView.Bind(
	    ItemsView.ItemsSourceProperty, nameof(MyNotificationHistoryViewModel.Notifications)).Assign(out ItemsCollectionView);
	return refreshView;
    }

    private string getNotificationCategoryIcon(string title)
    {
	// Null becomes empty so the Contains checks below never throw, and lowercasing makes the
	// keywords case-insensitive.
	title = string.IsNullOrEmpty(title) ? string.Empty : title.ToLowerInvariant();

	// The order of the checks decides ties. "Health order update" contains both "health" and
	// "order", so it gets the Health icon. "Your order shipped" matches only "order".
	if (title.Contains("health"))
	    return NotificationCategoryIcon.Health;
	else if (title.Contains("script list"))
	    return NotificationCategoryIcon.ScriptList;
	else if (title.Contains("order"))
	    return NotificationCategoryIcon.Order;
	else
	    return String.Empty;

    }

    /// <summary>
    /// The error label is centred within row 1.
    /// </summary>
    private Label ErrorView() => FormHelpers.ErrorLabel("retrieve your notifications").Center();
}
