/*
 * Progress of one onboarding item; explicit values pin each member's integer.
 */
namespace BraraRen.Mobile.Core.Services.Onboarding.Models
{
	public enum OnboardingItemState
	{
		Incomplete = 0,
		Completed = 1,
		Skipped = 2,
	}
}
