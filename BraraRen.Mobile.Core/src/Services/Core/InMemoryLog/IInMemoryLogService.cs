namespace BraraRen.Mobile.Core.Services.Core.InMemoryLog;

using System.Collections.ObjectModel;
using Serilog.Events;

/// <summary>
/// Describes a service that records logs in memory (can be disabled).
/// </summary>
public interface IInMemoryLogService
{
    /// <summary>
    /// Gets the logs recorded in memory.
    /// </summary>
    /// <value>recorded logs.</value>
    ObservableCollection<LogEvent> LogEvents { get; }
}
