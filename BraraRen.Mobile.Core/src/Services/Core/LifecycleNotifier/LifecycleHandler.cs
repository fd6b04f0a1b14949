using Serilog;
using BraraRen.Mobile.Core.Services.Core.LifecycleNotifier.Models;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BraraRen.Mobile.Core.Services.Core.LifecycleNotifier
{
    /// <summary>
    /// A service for notifying subscribers when the application is suspended and resumed.
    /// </summary>
    public class LifecycleHandler : ServiceBase<LifecycleHandler>, ILifecycleNotifier
    {
        /// <summary>
        /// Non-null only between a suspend and the next resume.
        /// </summary>
        private DateTimeOffset? _suspendedAt;

        /// <summary>
        /// The event that fires when the application is suspended by the operating system.
        /// </summary>
        public IObservable<Unit> Suspend { get; }

        /// <summary>
        /// The event that fires when the application is resumed by the operating system.
        /// </summary>
        public IObservable<LifecycleResume> Resume { get; }

        private readonly Subject<Unit> _suspendSubject = new();
        private readonly Subject<LifecycleResume> _resumeSubject = new();

        public LifecycleHandler(
            Lazy<ILogger> loggerFactory
        ) : base(loggerFactory)
        {
            Suspend = _suspendSubject.AsObservable();
            Resume = _resumeSubject.AsObservable();
        }

        /// <summary>
        /// Updates the internal state to record that the application is about to be suspended and notifies
        /// subscribers by dispatching an event..
        /// </summary>
        /// <remarks>
        /// This method must be called no more than <b>once per suspend event</b>, as a 'duplicate'
        /// is considered abnormal and will record a warning.
        /// </remarks>
        public void RecordSuspend()
        {
            Logger.Information("Recording app suspension");

            // A repeated suspend only warns under a debugger; otherwise the later timestamp
            // silently replaces the earlier one.
            if (_suspendedAt is not null && Debugger.IsAttached)
            {
                Logger.Warning(
                    "Request to record app suspension but app already had a pending suspension");
                Debugger.Break();
            }

            // Set before notifying, so subscribers that check state see the app as suspended.
            _suspendedAt = DateTimeOffset.Now;

            // Dispatch event indicating suspend so app can do local shutdown work.
            _suspendSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// Updates the internal state and notifies subscribers that the application was resumed by the operating
        /// system dispatching an event.
        /// </summary>
        /// <remarks>
        /// This method must be called no more than <b>once per resume event</b>, as a 'duplicate' is
        /// considered abnormal and will record a warning.
        /// </remarks>
        public void RecordResume()
        {
            var suspended = _suspendedAt;
            var now = DateTimeOffset.Now;

            // A resume without a suspend warns only under a debugger and reports zero time in the
            // background.
            if (suspended is null && Debugger.IsAttached)
            {
                Logger.Warning(
                    "Request to record app resumption but app did not have a pending suspension");
                Debugger.Break();
            }

            // Clear it because we're now active.
            _suspendedAt = null;

            var resume = new LifecycleResume
            {
                SuspendedAt = suspended ?? now,
                ResumedAt = now,
            };

            Logger.Information("Recording app resume: {@Resume}", resume);

            // Dispatch the notification.
            _resumeSubject.OnNext(resume);
        }
    }
}
