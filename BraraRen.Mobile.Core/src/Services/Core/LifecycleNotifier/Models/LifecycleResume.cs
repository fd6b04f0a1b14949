/*
 * Holds one resume's suspend and resume times; TimeInBackground subtracts the first from the
 * second.
 */
namespace BraraRen.Mobile.Core.Services.Core.LifecycleNotifier.Models
{
    public class LifecycleResume
    {
        public DateTimeOffset SuspendedAt { get; set; }

        public DateTimeOffset ResumedAt { get; set; }

        public TimeSpan TimeInBackground => ResumedAt - SuspendedAt;
    }
}
