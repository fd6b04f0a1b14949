namespace BraraRen.Mobile.Core.Services.Core.Analytics;

using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Describes the mobile-side analytics service.
/// </summary>
public interface IAnalyticsService
{
    /// <summary>
    /// Logs an analytics event.
    /// </summary>
    /// <param name="name">The event name.</param>
    /// <param name="data">The analytics data.</param>
    /// <param name="canceller">A token that can cancel the task.</param>
    /// <returns>A task to log the event.</returns>
    ValueTask LogEvent(string name, ImmutableDictionary<string, object>? data = null, CancellationToken canceller = default);

    /// <summary>
    /// Identifies the user with the given properties.
    /// </summary>
    /// <param name="properties">The user's properties.</param>
    /// <returns>A task to identify the user.</returns>
    ValueTask Identify(ImmutableDictionary<string, object> properties);
}
