/*
 * Keeps the notification list for the history page, filled from the cached or fetched response
 * that the base ScreenStateViewModel puts in Data. Each new Data value is filtered and then merged
 * into a SourceCache keyed by NotificationId. The cache is sorted newest first and bound to
 * Notifications. Merging applies a diff, so only changed entries are added, removed or updated.
 */
using System.Collections.ObjectModel;
using CustomerApi.Shared.DTO;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.NotificationHistory;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.NotificationHistory;
using Prism.Navigation;
using Serilog;
using static ReactiveUI.ObservableMixins;
using static ReactiveUI.WhenAnyMixin;
using static System.Reactive.Linq.Observable;
using static System.Reactive.Disposables.DisposableMixins;
using static System.Threading.SynchronizationContext;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory;

public class MyNotificationHistoryViewModel : ScreenStateViewModel<GetNotificationHistoryResponseDTO>,
    IRefreshOnSubsequentAppearances
{
    private readonly Lazy<INotificationHistoryService> _notificationHistoryService;
    private readonly ReadOnlyObservableCollection<NotificationDTO> _notifications;
    public INotificationHistoryService NotificationHistoryService => _notificationHistoryService.Value;
    public ReadOnlyObservableCollection<NotificationDTO> Notifications => _notifications;

    public MyNotificationHistoryViewModel(
	Lazy<ILogger> loggerFactory,
	Lazy<INavigationService> navigationServiceFactory,
	Lazy<INotificationHistoryService> notificationHistoryService) : base(loggerFactory, navigationServiceFactory)
    {
	_notificationHistoryService = notificationHistoryService;

	// Notifications is read-only and stays in sync with _sourceCache. It is sorted descending by
	// SubmittedAt.
	_sourceCache.Connect()
	    .Sort(SortExpressionComparer<NotificationDTO>.Descending(a => a.SubmittedAt!))
	    .Bind(out _notifications).ObserveOn(Current).Subscribe().DisposeWith(Disposables);

	// A Data with null Notifications is treated as an empty list, so the merge removes every
	// existing entry.
	this.WhenAnyValue(x => x.Data)
	    .WhereNotNull()
	    .Select(x => x?.Notifications ?? new List<NotificationDTO>())
	    .ObserveOn(Current)
	    .Subscribe(x =>
	    {
		var filtered = FilterNotifications(x);
		MergeResults(filtered);
	    })
	    .DisposeWith(Disposables);
    }

    /// <summary>
    /// Drops items whose Title exactly equals an entry in the list. The match is case-sensitive,
    /// and items with a null title are kept.
    /// </summary>
    private List<NotificationDTO> FilterNotifications(List<NotificationDTO> notifications)
    {
	var filteredTitles = new List<string>
	{
	    "Unread message from your pharmacy - Tap to view"
	};

	return notifications.Where(n => !filteredTitles.Contains(n.Title)).ToList();
    }

    /// <summary>
    /// Keyed by NotificationId. If two incoming items share an id, AddOrUpdate keeps the later one.
    /// </summary>
    private readonly SourceCache<NotificationDTO, string> _sourceCache = new(x => x.NotificationId);

    protected override async Task<GetNotificationHistoryResponseDTO> GetFromCache()
	=> await NotificationHistoryService.GetCachedNotificationHistory();

    protected override async Task<GetNotificationHistoryResponseDTO> Fetch(CancellationToken canceller)
	=> await NotificationHistoryService.FetchNotificationHistory(canceller);

    private void MergeResults(List<NotificationDTO> notifications)
    {
	try
	{
	    // The diff compares the shown list with the new one by NotificationId. Its callbacks turn
	    // additions and updates into AddOrUpdate and removals into Remove, all inside a single
	    // Edit batch.
	    var diff = Notifications.Diff(notifications, x => x.NotificationId, x => x.NotificationId);

	    _sourceCache.Edit(x => diff.Apply(Notifications, (ms, p) => x.AddOrUpdate(p), (ms, m) => x.Remove(m), (ms, old, nu) => x.AddOrUpdate(nu)));
	}
	catch (Exception ex)
	{
	    // The exception is logged and not rethrown, so the list keeps its previous contents and
	    // the subscription stays alive.
	    Logger.Error(ex, "Error merging results");
	}
	}
}
