/*
 * Outcome kinds of a device detail submission, telling "not submitted" apart from "errored".
 */
namespace BraraRen.Mobile.Core.Services.Core.Handlers.DeviceDetails
{
    public enum SubmitDeviceDetailOutcomeKind
    {
        Submitted,
        NotSubmitted,
        Errored,
    }
}
