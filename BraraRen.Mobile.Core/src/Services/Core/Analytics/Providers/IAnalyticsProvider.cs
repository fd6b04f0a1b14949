namespace BraraRen.Mobile.Core.Services.Core.Analytics.Providers;

using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Describes an analytics provider.
/// </summary>
public interface IAnalyticsProvider
{
    /// <summary>
    /// Identifies the provider.
    /// </summary>
    /// <value>A key identifying the provider.</value>
    string ProviderIdentifier { get; }

    /// <summary>
    /// Logs an analytics event.
    /// </summary>
    /// <param name="name">The event name.</param>
    /// <param name="data">The analytics data.</param>
    /// <param name="canceller">A token that can cancel the task.</param>
    /// <returns>A task to log the event.</returns>
    ValueTask LogEvent(
        string name,
        ImmutableDictionary<string, object> data,
        CancellationToken canceller = default);

    /// <summary>
    /// Identifies the user; a provider without identify support ignores it.
    /// </summary>
    /// <param name="properties">The user's properties.</param>
    void Identify(ImmutableDictionary<string, object> properties)
    {
    }
}
