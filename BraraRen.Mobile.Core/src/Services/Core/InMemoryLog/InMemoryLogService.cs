/*
 * Receives Serilog events through Emit and stores them, newest first, in a public collection that
 * observers can watch. Each event is rendered with a fixed text template before the insert, which
 * runs under a private lock.
 */
using System.Collections.ObjectModel;
using System.IO;
using BraraRen.Mobile.Core.Container.Markers;
using Prism.Ioc;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace BraraRen.Mobile.Core.Services.Core.InMemoryLog
{
    /// <summary>
    /// Serilog sink that keeps every emitted event in an observable collection.
    /// </summary>
    public class InMemoryLogService : ISingleton,
        Serilog.Core.ILogEventSink,
        IInMemoryLogService
    {
        private readonly MessageTemplateTextFormatter _formatter;
        /// <summary>
        /// Taken around each insert so that concurrent Emit calls change the collection one at a
        /// time.
        /// </summary>
        private readonly object _logEventsLock = new object();
        public ObservableCollection<LogEvent> LogEvents { get; set; } = new();

        public InMemoryLogService()
        {
            // Renders the time, the source context, the level as three upper-case letters, the
            // message, and then any exception on a new line.
            _formatter = new MessageTemplateTextFormatter(
                "[{Timestamp:HH:mm:ss} {SourceContext}::{Level:u3} ] {Message:lj} {NewLine}{Exception}",
                null);
        }

        public void Emit(LogEvent logEvent)
        {
            using (var renderSpace = new StringWriter())
            {
                _formatter.Format(logEvent, renderSpace);
            }

            // Inserting at index 0 keeps the newest event first.
            lock (_logEventsLock)
            {
                LogEvents.Insert(0, logEvent);
            }
        }
    }
}
