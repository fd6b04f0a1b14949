/*
 * Declares storing and reading the onboarding state, and building that state from an external
 * authentication response.
 */
using BraraRen.Mobile.Core.Services.Onboarding.Models;

namespace BraraRen.Mobile.Core.Services.Onboarding
{
	public interface IOnboardingService
	{
		Task SetOnboardingState(OnboardingState state);

		Task<OnboardingState> GetOnboardingState();

		Task<OnboardingState> PrepareOnboardingStateForAuthenticationResponse(
			ContinueExternalAuthenticationResponseDTO outcome
		);
	}
}
