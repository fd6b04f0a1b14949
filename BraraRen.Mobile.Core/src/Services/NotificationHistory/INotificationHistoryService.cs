namespace BraraRen.Mobile.Core.Services.NotificationHistory
{
	public interface INotificationHistoryService
	{
		/// <summary>
		/// Retrieves the notification history that was previously saved to the cache, without consulting the network.
		/// </summary>
		Task<GetNotificationHistoryResponseDTO> GetCachedNotificationHistory();

		/// <summary>
		/// For the logged-in user, retrieves the list of notifications and their details from the server. Persisting the
		/// fetched notifications into the local cache.
		/// </summary>
		Task<GetNotificationHistoryResponseDTO> FetchNotificationHistory(CancellationToken canceller);
	}
}
