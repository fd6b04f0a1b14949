/*
 * Contract that records app suspend and resume events, one method for each.
 */
namespace BraraRen.Mobile.Core.Services.Core.LifecycleNotifier
{
    public interface ILifecycleRecorder
    {
        void RecordSuspend();
        void RecordResume();
    }
}
