/*
 * Outcome of a device detail submission; Submitted is the default value.
 */
namespace BraraRen.Mobile.Core.Services.User.Operations
{
	public enum SubmitDeviceDetailOutcomeKind
	{
		Submitted,
		NotSubmitted,
		Errored,
	}
}
